/*
 * Awaiter contract on ICriticalNotifyCompletion adding a status, a completion flag and GetResult;
 * the generic form hides GetResult with a typed one.
 */
using System.Runtime.CompilerServices;

namespace ETModel
{
    public interface IAwaiter : ICriticalNotifyCompletion
    {
        AwaiterStatus Status { get; }
        bool IsCompleted { get; }
        void GetResult();
    }

    public interface IAwaiter<out T> : IAwaiter
    {
        new T GetResult();
    }
}
