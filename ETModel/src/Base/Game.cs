/*
 * The process-wide roots: the scene entity, the event system and the hotfix hand-off.
 */
namespace ETModel
{
    public static class Game
    {
        private static Scene scene;
        private static EventSystem eventSystem;
        private static Hotfix hotfix;

        /// <summary>
        /// Each root is created on first access, so after Close the next access builds a fresh one.
        /// </summary>
        public static Scene Scene => scene ??= new Scene();
        public static EventSystem EventSystem => eventSystem ??= new EventSystem();
        public static Hotfix Hotfix => hotfix ??= new Hotfix();

        public static bool IsStartComplete { get; set; }

        public static long OnApplicationResumeTick { get; set; }

        public static void QuitGame()
        {
            UnityEngine.Application.Quit();
        }

        public static void Close()
        {
            // The scene is disposed before the event system is dropped, because each component's
            // Dispose still goes through Game.EventSystem.
            scene?.Dispose();
            scene = null;
            eventSystem = null;
            hotfix = null;
            IsStartComplete = false;
        }
    }
}
