/*
 * Message packing and routing: the message marker, the opcode and handler attributes, the
 * Protobuf packer, the opcode-to-type table, the handler table and the outer dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Google.Protobuf;

namespace ETModel
{
    /// <summary>Marks a network message; the concrete classes are Protobuf messages too.</summary>
    public interface IMessage
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class MessageAttribute : BaseAttribute
    {
        /// <summary>
        /// The opcode written before each message of the attributed class on the wire.
        /// OpcodeTypeComponent reads it to map the class to the opcode and back.
        /// </summary>
        public ushort Opcode { get; }

        public MessageAttribute(ushort opcode)
        {
            this.Opcode = opcode;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class MessageHandlerAttribute : BaseAttribute
    {
    }

    public class ProtobufPacker : IMessagePacker
    {
        /// <summary>
        /// obj must implement Google.Protobuf.IMessage, or the cast throws InvalidCastException.
        /// </summary>
        public byte[] SerializeTo(object obj) => ((Google.Protobuf.IMessage)obj).ToByteArray();

        public void SerializeTo(object obj, MemoryStream stream) => ((Google.Protobuf.IMessage)obj).WriteTo(stream);

        /// <summary>
        /// The type needs a parameterless constructor, because Activator.CreateInstance builds the
        /// empty message that the bytes are merged into.
        /// </summary>
        public object DeserializeFrom(Type type, byte[] bytes, int index, int count) => this.DeserializeFrom(Activator.CreateInstance(type), bytes, index, count);

        /// <summary>
        /// MergeFrom adds to whatever fields the instance already holds, so a reused instance is
        /// merged into rather than replaced.
        /// </summary>
        public object DeserializeFrom(object instance, byte[] bytes, int index, int count)
        {
            ((Google.Protobuf.IMessage)instance).MergeFrom(bytes, index, count);
            return instance;
        }

        public object DeserializeFrom(Type type, MemoryStream stream) => this.DeserializeFrom(Activator.CreateInstance(type), stream);

        public object DeserializeFrom(object instance, MemoryStream stream)
        {
            // Parses the bytes from the stream's current Position up to its Length, read directly
            // from the underlying buffer, so the stream must expose that buffer.
            return this.DeserializeFrom(instance, stream.GetBuffer(), (int)stream.Position, (int)(stream.Length - stream.Position));
        }
    }

    [ObjectSystem]
    public class OpcodeTypeComponentAwakeSystem : AwakeSystem<OpcodeTypeComponent>
    {
        public override void Awake(OpcodeTypeComponent self)
        {
            // Awake and Load both rebuild the tables, so a reload refreshes the mapping from the
            // currently loaded types.
            self.Load();
        }
    }

    [ObjectSystem]
    public class OpcodeTypeComponentLoadSystem : LoadSystem<OpcodeTypeComponent>
    {
        public override void Load(OpcodeTypeComponent self)
        {
            self.Load();
        }
    }

    /// <summary>Maps each [Message] class of the loaded assemblies to its opcode and back.</summary>
    public class OpcodeTypeComponent : Component
    {
        private readonly Dictionary<ushort, Type> opcodeTypes = new Dictionary<ushort, Type>();
        private readonly Dictionary<Type, ushort> typeOpcodes = new Dictionary<Type, ushort>();

        public void Load()
        {
            // Clearing first means types that are gone after a reload leave no stale entries
            // behind.
            this.opcodeTypes.Clear();
            this.typeOpcodes.Clear();
            foreach (Type type in Game.EventSystem.GetTypes(typeof(MessageAttribute)))
            {
                foreach (MessageAttribute attribute in type.GetCustomAttributes(typeof(MessageAttribute), false))
                {
                    // When two types claim one opcode, the later one wins in opcodeTypes, while
                    // both keep their entry in typeOpcodes.
                    this.opcodeTypes[attribute.Opcode] = type;
                    this.typeOpcodes[type] = attribute.Opcode;
                }
            }
        }

        public ushort GetOpcode(Type type) => this.typeOpcodes.TryGetValue(type, out ushort opcode) ? opcode : throw new Exception($"no opcode for message type {type.Name}");

        public Type GetType(ushort opcode) => this.opcodeTypes.TryGetValue(opcode, out Type type) ? type : throw new Exception($"no message type for opcode {opcode}");
    }

    [ObjectSystem]
    public class MessageDispatcherComponentAwakeSystem : AwakeSystem<MessageDispatcherComponent>
    {
        public override void Awake(MessageDispatcherComponent self)
        {
            self.Load();
        }
    }

    [ObjectSystem]
    public class MessageDispatcherComponentLoadSystem : LoadSystem<MessageDispatcherComponent>
    {
        public override void Load(MessageDispatcherComponent self)
        {
            self.Load();
        }
    }

    /// <summary>Routes a message by opcode to every [MessageHandler] IMHandler for its type.</summary>
    public class MessageDispatcherComponent : Component
    {
        private readonly Dictionary<ushort, List<IMHandler>> handlers = new Dictionary<ushort, List<IMHandler>>();

        public void Load()
        {
            this.handlers.Clear();
            // OpcodeTypeComponent must already be on the scene and loaded. Every handler's message
            // type is looked up, and an unknown type throws and stops this load partway through.
            OpcodeTypeComponent opcodeTypeComponent = Game.Scene.GetComponent<OpcodeTypeComponent>();
            foreach (Type type in Game.EventSystem.GetTypes(typeof(MessageHandlerAttribute)))
            {
                // Creates one instance of each handler class per Load, so each handler class needs
                // a parameterless constructor.
                IMHandler handler = (IMHandler)Activator.CreateInstance(type);
                ushort opcode = opcodeTypeComponent.GetOpcode(handler.GetMessageType());
                if (!this.handlers.TryGetValue(opcode, out List<IMHandler> list))
                {
                    this.handlers[opcode] = list = new List<IMHandler>();
                }
                list.Add(handler);
            }
        }

        public void Handle(Session session, ushort opcode, object message)
        {
            // A message whose opcode has no handler is logged and dropped, not thrown.
            if (!this.handlers.TryGetValue(opcode, out List<IMHandler> list))
            {
                Log.Error($"message has no handler: opcode {opcode} {message.GetType().Name}");
                return;
            }
            foreach (IMHandler handler in list)
            {
                // Coroutine starts each handler without awaiting it. The handlers therefore begin
                // in list order, but each one runs on its own after its first await.
                handler.Handle(session, message).Coroutine();
            }
        }
    }

    public class OuterMessageDispatcher : IMessageDispatcher
    {
        public void Dispatch(Session session, ushort opcode, object message)
        {
            // The dispatcher is looked up for every message, so it must be on Game.Scene whenever
            // packets arrive.
            Game.Scene.GetComponent<MessageDispatcherComponent>().Handle(session, opcode, message);
        }
    }
}
