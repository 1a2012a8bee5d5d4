/*
 * Tests for messaging: a session round trip against a local TCP echo server, delivery of a pushed
 * message to its handler, and PacketParser's framing of a byte stream. TestMessage writes the
 * Protobuf encoding by hand, so the test messages need no generated code; the Message attributes
 * give their opcodes, and the handler type is found once this assembly is registered with the
 * event system.
 */
using System;
using ETModel;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Xunit;

namespace Tests
{
    /// <summary>A hand-written Protobuf message with the fields ET messages carry (RpcId 90, Error 91, Message 92) and a text.</summary>
    public abstract class TestMessage : Google.Protobuf.IMessage
    {
        public string Text { get; set; } = "";
        public int RpcId { get; set; }
        public int Error { get; set; }
        public string Message { get; set; } = "";

        public MessageDescriptor Descriptor => null;

        public void MergeFrom(CodedInputStream input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    // Each tag is the field number times 8 plus the wire type: 10 is field 1 as a
                    // string, 720 and 728 are fields 90 and 91 as varints, and 738 is field 92 as
                    // a string.
                    case 10: this.Text = input.ReadString(); break;
                    case 720: this.RpcId = input.ReadInt32(); break;
                    case 728: this.Error = input.ReadInt32(); break;
                    case 738: this.Message = input.ReadString(); break;
                    // Unknown fields are skipped, so extra data from the sender does not stop
                    // parsing.
                    default: input.SkipLastField(); break;
                }
            }
        }

        public void WriteTo(CodedOutputStream output)
        {
            output.WriteTag(10); output.WriteString(this.Text);
            output.WriteTag(720); output.WriteInt32(this.RpcId);
            output.WriteTag(728); output.WriteInt32(this.Error);
            output.WriteTag(738); output.WriteString(this.Message);
        }

        /// <summary>
        /// Tag 10 fits in one byte, while each of the three larger tags takes two varint bytes,
        /// hence 2 * 3.
        /// </summary>
        public int CalculateSize() => 1 + CodedOutputStream.ComputeStringSize(this.Text) + 2 * 3 + CodedOutputStream.ComputeInt32Size(this.RpcId) + CodedOutputStream.ComputeInt32Size(this.Error) + CodedOutputStream.ComputeStringSize(this.Message);
    }

    [Message(101)] public class C2R_Ping : TestMessage, IRequest { }
    [Message(102)] public class R2C_Ping : TestMessage, IResponse { }
    [Message(103)] public class C2R_Notice : TestMessage, ETModel.IMessage { }
    [Message(104)] public class R2C_Notice : TestMessage, ETModel.IMessage { }

    [MessageHandler]
    public class R2C_NoticeHandler : IMHandler
    {
        public static string Received;

        public async ETVoid Handle(Session session, object message)
        {
            Received = ((R2C_Notice)message).Text;
            await ETTask.CompletedTask;
        }

        public Type GetMessageType() => typeof(R2C_Notice);
    }

    public class NetworkTests
    {
        [Fact]
        public void SessionCallRoundTripsAndPushesReachTheirHandler()
        {
            using IDisposable scene = Frames.Scene();
            // Registered before the opcode and dispatcher components are added, so they see this
            // assembly's message and handler types.
            Game.EventSystem.Add(DLLType.Hotfix, typeof(NetworkTests).Assembly);
            Game.Scene.AddComponent<OpcodeTypeComponent>();
            Game.Scene.AddComponent<MessageDispatcherComponent>();
            using GameServer.TcpEchoServer server = new GameServer.TcpEchoServer("localhost");
            Session session = Game.Scene.AddComponent<NetOuterComponent>().Create(server.Address);

            R2C_Ping response = (R2C_Ping)Frames.Wait(session.Call(new C2R_Ping { Text = "ping" }));
            Assert.Equal("ping", response.Text);
            // Call stamps a positive RpcId, which comes back in the response.
            Assert.True(response.RpcId > 0);

            R2C_NoticeHandler.Received = null;
            session.Send(new C2R_Notice { Text = "night falls" });
            Assert.True(Frames.RunUntil(() => R2C_NoticeHandler.Received != null));
            Assert.Equal("night falls", R2C_NoticeHandler.Received);
        }

        [Fact]
        public void ParserJoinsSplitPacketsAndRejectsOversizedOnes()
        {
            // Two frames, each a four-byte little-endian length and then the body: length 4 with
            // four bytes, then length 3 with three bytes.
            byte[] stream = { 4, 0, 0, 0, 101, 0, 7, 8, 3, 0, 0, 0, 102, 0, 9 };
            PacketParser parser = new PacketParser(Packet.PacketSizeLength4);
            parser.Write(stream, 0, 6);
            // The first six bytes hold the header and only half of the first body, so nothing can
            // be parsed yet.
            Assert.Null(parser.Parse());
            parser.Write(stream, 6, 9);
            Assert.Equal(new byte[] { 101, 0, 7, 8 }, parser.Parse());
            Assert.Equal(new byte[] { 102, 0, 9 }, parser.Parse());
            Assert.Null(parser.Parse());

            PacketParser oversized = new PacketParser(Packet.PacketSizeLength4);
            // Read as a length this is 2147483647, which Parse rejects with an exception instead
            // of waiting for that many bytes.
            oversized.Write(new byte[] { 255, 255, 255, 127 }, 0, 4);
            Assert.ThrowsAny<Exception>(() => oversized.Parse());
        }
    }
}
