/*
 * ET event systems for NetOuterComponent. Both Awake variants initialise the component with its
 * Protocol and a 4-byte size prefix, one of them also with an address, and then install a Protobuf
 * packer and the outer message dispatcher. Load installs fresh instances of both again, and Update
 * forwards the per-frame tick.
 */
using ETModel;

namespace ETHotfix
{
    public class NetOuterComponentAwakeSystem : AwakeSystem<NetOuterComponent>
    {
        public override void Awake(NetOuterComponent self)
        {
            self.Awake(self.Protocol, Packet.PacketSizeLength4);
            self.MessagePacker = new ProtobufPacker();
            self.MessageDispatcher = new OuterMessageDispatcher();
        }
    }

    public class NetOuterComponentAwake1System: AwakeSystem<NetOuterComponent, string>
    {
        public override void Awake(NetOuterComponent self, string address)
        {
            self.Awake(self.Protocol, address, Packet.PacketSizeLength4);
            self.MessagePacker = new ProtobufPacker();
            self.MessageDispatcher = new OuterMessageDispatcher();
        }
    }
    
    public class NetOuterComponentLoadSystem : LoadSystem<NetOuterComponent>
    {
        public override void Load(NetOuterComponent self)
        {
            // Replaces the packer and dispatcher with newly created ones without re-running Awake,
            // so connection state is left alone.
            self.MessagePacker = new ProtobufPacker();
            self.MessageDispatcher = new OuterMessageDispatcher();
        }
    }
    
    public class NetOuterComponentUpdateSystem : UpdateSystem<NetOuterComponent>
    {
        public override void Update(NetOuterComponent self)
        {
            self.Update();
        }
    }
}
