/*
 * Serializer contract. Objects go out to a byte array or into a stream, and come back either as a
 * new instance of a given type or filled into an existing instance, from a byte slice (index,
 * count) or from a stream.
 */
using System.IO;

namespace ETModel
{
    public interface IMessagePacker
    {
        byte[] SerializeTo(object obj);
        void SerializeTo(object obj, MemoryStream stream);

        object DeserializeFrom(System.Type type, byte[] bytes, int index, int count);

        object DeserializeFrom(object instance, byte[] bytes, int index, int count);
        
        object DeserializeFrom(System.Type type, MemoryStream stream);

        object DeserializeFrom(object instance, MemoryStream stream);
    }
}
