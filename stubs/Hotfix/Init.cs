/*
 * Stand-in for the game's hotfix assembly (not part of this project): its entry takes the hand-off
 * from the model layer and logs it, and it subscribes to the events Init raises.
 */
using ETModel;

namespace ETHotfix
{
    public static class Init
    {
        public static int StartCount;

        public static void Start()
        {
            StartCount++;
            Log.Info("hotfix: started");
        }
    }

    [Event("TestHotfixSubscribMonoEvent")]
    public class TestHotfixSubscribMonoEvent : AEvent<string>
    {
        public static string Received;

        protected override void Run(string a)
        {
            Received = a;
            Log.Info("hotfix: event " + a);
        }
    }

    [Event("OnApplicationPause")]
    public class OnApplicationPause : AEvent<bool>
    {
        public static bool? Paused;

        protected override void Run(bool a) => Paused = a;
    }
}
