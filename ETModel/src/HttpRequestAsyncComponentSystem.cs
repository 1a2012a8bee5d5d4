/*
 * Holds the global HTTP timeout in seconds and forwards per-frame updates to
 * HttpRequestAsyncComponent.
 */
using UnityEngine.Networking;
using UnityEngine;


namespace ETModel
{
    public class HttpConstConfig
    {
        //http 连接 超时 20s
        public static int HttpTimeOut = 20;
    }


    internal partial class HttpRequestAsyncComponent
    {
    }

    class HttpRequestAsyncComponentUpdateSystem : UpdateSystem<HttpRequestAsyncComponent>
    {
        public override void Update(HttpRequestAsyncComponent self)
        {
            self.Update();
        }
    }
}
