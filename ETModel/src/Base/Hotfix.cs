/*
 * Loads the hotfix assembly and hands control to it. EDllConfig names where the assembly lies:
 * a file beside the program. GotoHotfix calls the static
 * ETHotfix.Init.Start of that assembly, which may set the Update, LateUpdate and OnApplicationQuit
 * delegates.
 */
using System;
using System.IO;
using System.Reflection;

namespace ETModel
{
    public sealed class Hotfix
    {
        public enum EDllConfig
        {
            File = 0,
        }

        public const string DllName = "Unity.Hotfix";

        private Assembly assembly;

        public Action Update;
        public Action LateUpdate;
        public Action OnApplicationQuit;
        public Action OnSROptionsInit;

        public async ETTask LoadHotfixAssembly(EDllConfig dllConfig)
        {
            await System.Threading.Tasks.Task.Yield();
            byte[] bytes = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, DllName + ".dll"));
            this.assembly = Assembly.Load(bytes);
            Game.EventSystem.Add(DLLType.Hotfix, this.assembly);
        }

        public void GotoHotfix()
        {
            this.assembly.GetType("ETHotfix.Init").GetMethod("Start").Invoke(null, null);
        }

        public void SROptionsInit()
        {
            this.OnSROptionsInit?.Invoke();
        }
    }
}
