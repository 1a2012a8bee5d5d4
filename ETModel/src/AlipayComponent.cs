/*
 * Starts Alipay payments through the current Android activity and reports each outcome as a bool.
 * Awake must run before Pay, because it fetches the activity object on which Pay calls the Java
 * method AliPay. The result comes back through AlipayCallbackComponent into OnPay.
 */
using UnityEngine;

namespace ETModel
{
    public class AlipayComponentAwakeSystem : AwakeSystem<AlipayComponent>
    {
        public override void Awake(AlipayComponent self)
        {
            self.Awake();
        }
    }

    public class AlipayComponent : Component
    {
        public delegate void PayCallback(bool state);

        public PayCallback onPayCallback;

        private AndroidJavaClass javaClass;
        private AndroidJavaObject javaObject;

        public void Awake()
        {
            this.javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            this.javaObject = this.javaClass.GetStatic<AndroidJavaObject>("currentActivity");
        }

        public void Pay(string orderInfo)
        {
            this.javaObject.Call("AliPay", orderInfo);
        }

        public void OnPay(string resultStatus, string result, string memo)
        {
            // Only the exact status string 9000 counts as success; any other value, including
            // null, is logged and reported as false.
            bool state = resultStatus == "9000";
            if (!state)
            {
                Log.Error($"Ali pay failed, resultStatus={resultStatus}, result={result}, memo={memo}");
            }

            this.onPayCallback?.Invoke(state);
        }
    }
}
