/*
 * Starts Bugly crash reporting on request and defines a singleton Bugly callback. The awake system
 * does nothing, so InitBuglySDK must be called explicitly. It runs only for the Dist app type and
 * initialises with the Android app ID.
 */
using UnityEngine;

namespace ETModel
{
	public class BuglyEntitySystem : AwakeSystem<BuglyEntity>
	{
		public override void Awake(BuglyEntity self)
		{
			return;
		}
	}
	
	public class BuglyEntity : Entity
    {
        private const string BuglyAppIDForiOS = "YOUR_BUGLY_IOS_APP_ID";
        private const string BuglyAppIDForAndroid = "YOUR_BUGLY_ANDROID_APP_ID";

        public void InitBuglySDK()
        {
            if (GlobalConfigComponent.Instance.appType != APPType.Dist)
            {
                return;
            }
            
            BuglyAgent.PrintLog(LogSeverity.LogInfo, "Bugly Start()");
            BuglyAgent.SetScene(3450);
            BuglyAgent.InitWithAppId(BuglyAppIDForAndroid);
            BuglyAgent.PrintLog(LogSeverity.LogWarning, "Init bugly sdk done");
        }
    }

    public class CallbackDelegate : BuglyCallback
    {
        /// <summary>
        /// The static constructor builds the only instance, the private constructor stops other
        /// code from creating more, and Instance returns it.
        /// </summary>
        static CallbackDelegate()
        {
            _instance = new CallbackDelegate();
        }

        private static readonly CallbackDelegate _instance;

        private CallbackDelegate()
        {
        }

        public static CallbackDelegate Instance => _instance;

        public override void OnApplicationLogCallbackHandler(string condition, string stackTrace, LogType type)
        {
        }
    }
    
    
}
