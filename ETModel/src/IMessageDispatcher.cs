/*
 * Contract that routes a message, with its ushort opcode, from a session.
 */
namespace ETModel
{
    public interface IMessageDispatcher
    {
        void Dispatch(Session session, ushort opcode, object message);
    }
}
