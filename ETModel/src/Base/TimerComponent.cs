/*
 * Frame-driven timers, the single-threaded synchronization context that Init pumps every frame,
 * and the coroutine lock component Init adds.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace ETModel
{
    [ObjectSystem]
    public class TimerComponentAwakeSystem : AwakeSystem<TimerComponent>
    {
        public override void Awake(TimerComponent self)
        {
            // Publishes the awoken timer component through the static inst, which Dispose clears
            // only while it still points to that instance.
            TimerComponent.inst = self;
        }
    }

    [ObjectSystem]
    public class TimerComponentUpdateSystem : UpdateSystem<TimerComponent>
    {
        public override void Update(TimerComponent self)
        {
            self.Update();
        }
    }

    public class TimerComponent : Component
    {
        public static TimerComponent inst;

        /// <summary>
        /// Holds absolute due times in TimeHelper.Now units, in no particular order, each with the
        /// task it completes.
        /// </summary>
        private readonly List<(long time, ETTaskCompletionSource tcs)> timers = new List<(long, ETTaskCompletionSource)>();

        /// <summary>Completes on the first Update at or after the given milliseconds from now.</summary>
        public ETTask WaitAsync(long time)
        {
            ETTaskCompletionSource tcs = new ETTaskCompletionSource();
            // Called at Now 1000 with 100, the timer is due at 1100: an Update at 1099 leaves it
            // pending, and one at 1116 completes it. A zero or negative time completes on the next
            // Update.
            this.timers.Add((TimeHelper.Now + time, tcs));
            return tcs.Task;
        }

        public void Update()
        {
            long now = TimeHelper.Now;
            List<(long time, ETTaskCompletionSource tcs)> due = this.timers.FindAll(t => t.time <= now);
            // Due timers are removed before any is completed. A continuation that calls
            // WaitAsync(0) then adds a timer that waits for the next Update instead of being swept
            // up in this one.
            this.timers.RemoveAll(t => t.time <= now);
            foreach (var timer in due)
            {
                timer.tcs.SetResult();
            }
        }

        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }
            base.Dispose();
            // Pending timers are dropped without being completed, so their awaiters never resume.
            this.timers.Clear();
            if (inst == this)
            {
                inst = null;
            }
        }
    }

    public class OneThreadSynchronizationContext : SynchronizationContext
    {
        public static OneThreadSynchronizationContext Instance { get; } = new OneThreadSynchronizationContext();

        private readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

        public override void Post(SendOrPostCallback callback, object state)
        {
            // Post only queues the callback; nothing runs until Update is called on the thread
            // that should own the work.
            this.queue.Enqueue(() => callback(state));
        }

        /// <summary>Runs everything posted so far, on the calling thread.</summary>
        public void Update()
        {
            // The count is taken first, so callbacks posted while these run wait for the next
            // Update. A continuation that keeps posting cannot keep this loop spinning.
            int count = this.queue.Count;
            while (count-- > 0 && this.queue.TryDequeue(out Action action))
            {
                action();
            }
        }
    }

    public class CoroutineLock : Component
    {
    }

    public class CoroutineLockComponent : Component
    {
    }
}
