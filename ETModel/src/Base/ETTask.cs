/*
 * Awaitable tasks of the framework. An ETTaskCompletionSource is the awaiter; ETTask and ETTask<T>
 * wrap one, and the async builders let methods return ETTask, ETTask<T> or ETVoid. Continuations
 * run where the result is set; Coroutine starts a task without awaiting it and logs its failure.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace ETModel
{
    /// <summary>
    /// The only awaiter behind ETTask. It moves once from Pending to Succeeded, Faulted or
    /// Canceled, then runs the queued continuations on whatever thread completed it.
    /// </summary>
    public class ETTaskCompletionSource : IAwaiter
    {
        private Action continuation;
        private ExceptionDispatchInfo exception;
        public AwaiterStatus Status { get; private set; }
        public bool IsCompleted => this.Status != AwaiterStatus.Pending;
        public ETTask Task => new ETTask(this);

        public void GetResult()
        {
            // Rethrows a stored exception with its original stack trace, for both Faulted and
            // Canceled. On success it does nothing.
            this.exception?.Throw();
        }

        public void SetResult()
        {
            // Calling SetResult on an already completed source throws, whereas TrySetResult only
            // returns false.
            if (!this.TrySetResult()) throw new InvalidOperationException("TaskT_TransitionToFinal_AlreadyCompleted");
        }

        public bool TrySetResult()
        {
            if (this.IsCompleted) return false;
            this.Status = AwaiterStatus.Succeeded;
            this.Fire();
            return true;
        }

        public void SetException(Exception e)
        {
            if (this.IsCompleted) throw new InvalidOperationException("TaskT_TransitionToFinal_AlreadyCompleted");
            this.exception = ExceptionDispatchInfo.Capture(e);
            // An OperationCanceledException, or any subclass of it, marks the source Canceled. Any
            // other exception marks it Faulted. In both cases GetResult rethrows it.
            this.Status = e is OperationCanceledException ? AwaiterStatus.Canceled : AwaiterStatus.Faulted;
            this.Fire();
        }

        private void Fire()
        {
            // The field is cleared before invoking, so each queued continuation runs exactly once
            // and is not held afterwards.
            Action c = this.continuation;
            this.continuation = null;
            c?.Invoke();
        }

        public void OnCompleted(Action action)
        {
            // A continuation added after completion runs at once, inline. Continuations added
            // earlier are combined into one delegate and run in the order they were added.
            if (this.IsCompleted) action(); else this.continuation += action;
        }

        public void UnsafeOnCompleted(Action action) => this.OnCompleted(action);
    }

    public class ETTaskCompletionSource<T> : ETTaskCompletionSource, IAwaiter<T>
    {
        private T value;
        public new ETTask<T> Task => new ETTask<T>(this);

        public new T GetResult()
        {
            base.GetResult();
            return this.value;
        }

        public void SetResult(T result)
        {
            // The value is stored before base.SetResult fires the continuations, so they read the
            // new result.
            this.value = result;
            base.SetResult();
        }

        public bool TrySetResult(T result)
        {
            // Completion is checked first, so a late call leaves the existing value untouched.
            if (this.IsCompleted) return false;
            this.value = result;
            return base.TrySetResult();
        }
    }

    [AsyncMethodBuilder(typeof(ETAsyncTaskMethodBuilder))]
    public readonly struct ETTask
    {
        private readonly ETTaskCompletionSource source;

        public ETTask(ETTaskCompletionSource source)
        {
            this.source = source;
        }

        /// <summary>
        /// The default struct has a null source. Status, IsCompleted and GetAwaiter treat that as
        /// already succeeded.
        /// </summary>
        public static ETTask CompletedTask => default;

        public static ETTask<T> FromResult<T>(T result)
        {
            ETTaskCompletionSource<T> tcs = new ETTaskCompletionSource<T>();
            tcs.SetResult(result);
            return tcs.Task;
        }
        public AwaiterStatus Status => this.source?.Status ?? AwaiterStatus.Succeeded;
        public bool IsCompleted => this.source?.IsCompleted ?? true;
        public IAwaiter GetAwaiter() => this.source ?? Done;

        /// <summary>
        /// A shared, already completed source handed out as the awaiter for default tasks, so
        /// awaiting CompletedTask never suspends.
        /// </summary>
        private static readonly ETTaskCompletionSource Done = NewDone();

        private static ETTaskCompletionSource NewDone()
        {
            ETTaskCompletionSource tcs = new ETTaskCompletionSource();
            tcs.SetResult();
            return tcs;
        }

        public void Coroutine()
        {
            IAwaiter awaiter = this.GetAwaiter();
            // If the task has already finished, the lambda runs right here. A failure is logged
            // and never rethrown, so the caller of Coroutine never sees it.
            awaiter.OnCompleted(() =>
            {
                try { awaiter.GetResult(); }
                catch (Exception e) { Log.Error(e); }
            });
        }
    }

    [AsyncMethodBuilder(typeof(ETAsyncTaskMethodBuilder<>))]
    public readonly struct ETTask<T>
    {
        private readonly ETTaskCompletionSource<T> source;

        public ETTask(ETTaskCompletionSource<T> source)
        {
            this.source = source;
        }

        /// <summary>
        /// These members need a task built from a source: unlike ETTask, there is no fallback for a
        /// null source.
        /// </summary>
        public AwaiterStatus Status => this.source.Status;
        public bool IsCompleted => this.source.IsCompleted;
        public IAwaiter<T> GetAwaiter() => this.source;
        /// <summary>
        /// Goes through GetResult, so a faulted task rethrows. A pending task returns default(T)
        /// without waiting.
        /// </summary>
        public T Result => this.source.GetResult();

        public void Coroutine()
        {
            new ETTask(this.source).Coroutine();
        }

        /// <summary>
        /// The converted task shares the same source, so awaiting it waits on the same completion.
        /// </summary>
        public static implicit operator ETTask(ETTask<T> task) => new ETTask(task.source);
    }

    [AsyncMethodBuilder(typeof(AsyncETVoidMethodBuilder))]
    public struct ETVoid
    {
        /// <summary>
        /// Empty because AsyncETVoidMethodBuilder already logs any failure itself.
        /// </summary>
        public void Coroutine()
        {
        }
    }

    public struct ETAsyncTaskMethodBuilder
    {
        private ETTaskCompletionSource tcs;
        /// <summary>
        /// Each call of an async ETTask method gets its own fresh source.
        /// </summary>
        public static ETAsyncTaskMethodBuilder Create() => new ETAsyncTaskMethodBuilder { tcs = new ETTaskCompletionSource() };
        public ETTask Task => this.tcs.Task;
        public void SetException(Exception e) => this.tcs.SetException(e);
        public void SetResult() => this.tcs.SetResult();
        /// <summary>
        /// The continuation is the state machine's MoveNext itself, so the method resumes wherever
        /// the awaited task is completed.
        /// </summary>
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine) where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => awaiter.OnCompleted(stateMachine.MoveNext);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine) where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => awaiter.UnsafeOnCompleted(stateMachine.MoveNext);
        /// <summary>
        /// Runs the method body synchronously up to its first await that is not yet complete.
        /// </summary>
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }
    }

    public struct ETAsyncTaskMethodBuilder<T>
    {
        private ETTaskCompletionSource<T> tcs;
        public static ETAsyncTaskMethodBuilder<T> Create() => new ETAsyncTaskMethodBuilder<T> { tcs = new ETTaskCompletionSource<T>() };
        public ETTask<T> Task => this.tcs.Task;
        public void SetException(Exception e) => this.tcs.SetException(e);
        public void SetResult(T result) => this.tcs.SetResult(result);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine) where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => awaiter.OnCompleted(stateMachine.MoveNext);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine) where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => awaiter.UnsafeOnCompleted(stateMachine.MoveNext);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }
    }

    public struct AsyncETVoidMethodBuilder
    {
        public static AsyncETVoidMethodBuilder Create() => default;
        public ETVoid Task => default;
        /// <summary>
        /// Exceptions from an async ETVoid method end here and are only logged, since nothing can
        /// await such a method.
        /// </summary>
        public void SetException(Exception e) => Log.Error(e);
        public void SetResult() { }
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine) where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => awaiter.OnCompleted(stateMachine.MoveNext);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine) where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => awaiter.UnsafeOnCompleted(stateMachine.MoveNext);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }
    }
}
