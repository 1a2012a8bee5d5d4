/*
 * Starts an asynchronous scene load and exposes it as an awaitable task. The update system checks
 * the load each frame and completes the task once Unity reports it done, while Process reports
 * progress as a whole percentage.
 */
using UnityEngine.SceneManagement;

namespace ETModel
{
    public class SceneChangeComponentUpdateSystem : UpdateSystem<SceneChangeComponent>
    {
        public override void Update(SceneChangeComponent self)
        {
            if (self.loadMapOperation.isDone)
            {
                self.tcs.SetResult();
            }
        }
    }
    
    public class SceneChangeComponent: Component
    {
        public UnityEngine.AsyncOperation loadMapOperation;
        
        public ETTaskCompletionSource tcs;
        
        public float deltaTime;

        /// <summary>
        /// 记录加载的进度
        /// </summary>
        public int lastProgress = 0;

        /// <summary>
        /// 调用这个接口切换场景
        /// </summary>
        /// <param name="sceneName"></param>
        public ETTask ChangeSceneAsync(string sceneName)
        {
            tcs = new ETTaskCompletionSource();
            loadMapOperation = SceneManager.LoadSceneAsync(sceneName);
            return tcs.Task;
        }

        public int Process
        {
            get
            {
                if (this.loadMapOperation == null)
                {
                    return 0;
                }

                // Unity reports progress from 0 to 1, so 0.456 becomes 45 after truncation.
                return (int) (this.loadMapOperation.progress * 100);
            }
        }

        /// <summary>
        /// Completes the pending task directly, without waiting on the load operation.
        /// </summary>
        public void Finish()
        {
            this.tcs.SetResult();
        }

        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }

            // If the owning entity is already disposed, this returns without disposing or
            // detaching the component.
            if (this.Entity.IsDisposed)
            {
                return;
            }
            
            base.Dispose();
            
            this.Entity.RemoveComponent<SceneChangeComponent>();
        }
    }
}
