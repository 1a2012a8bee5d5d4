/*
 * Contract for a handler that takes a message object from a session and reports its message Type.
 */
using System;

namespace ETModel
{
    public interface IMHandler
    {
        ETVoid Handle(Session session, object message);
        
        Type GetMessageType();
    }
}
