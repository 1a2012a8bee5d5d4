/*
 * Message contracts layered by inheritance. Requests add RpcId, responses carry Error, Message and
 * RpcId, actor variants add a long ActorId, and client variants add an int ClientType.
 */
namespace ETModel
{
    public interface IRequest : IMessage
    {
        int RpcId { get; set; }
    }

    public interface IResponse : IMessage
    {
        int Error { get; set; }

        string Message { get; set; }

        int RpcId { get; set; }
    }

    public interface ICltRequest : IRequest
    {
        int ClientType { get; set; }
    }

    public interface IActorMessage : IMessage
    {
        long ActorId { get; set; }
    }

    public interface IActorRequest : IRequest
    {
        long ActorId { get; set; }
    }

    public interface ICltActorRequest : IActorRequest
    {
        int ClientType { get; set; }
    }
}
