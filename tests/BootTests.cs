using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Boot;
using ETModel;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Boots as the example does, against a copy of the example server's files.</summary>
    public sealed class Booted : IDisposable
    {
        public readonly SceneData Scene = JsonUtility.FromJson<SceneData>(File.ReadAllText(ExampleHost.ScenePath));
        public readonly string ServerRoot = Directory.CreateTempSubdirectory("server").FullName;
        public readonly GameServer.HttpFileServer Server;
        public GameObject GameObject;
        public Assembly Hotfix;

        public Booted(string forceUpdateVersion = "1.0.0", Action<string> prepareServer = null)
        {
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "server"), "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(this.ServerRoot, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "server"), file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.WriteAllText(target, File.ReadAllText(file).Replace("\"force_update_ver\":\"1.0.0\"", $"\"force_update_ver\":\"{forceUpdateVersion}\""));
            }
            prepareServer?.Invoke(this.ServerRoot);
            this.Server = new GameServer.HttpFileServer(this.Scene.globalProtos[(int)this.Scene.appType].ManagerUrl, this.ServerRoot);
            DeleteDownloads();
        }

        private static void DeleteDownloads()
        {
            if (Directory.Exists(PathHelper.AppHotfixResPath))
            {
                Directory.Delete(PathHelper.AppHotfixResPath, true);
            }
        }

        public string ResPath(string file) => Path.Combine(this.ServerRoot, "res/Android/StreamingAssets", file);

        public bool Boot(int maxFrames = 2000)
        {
            this.GameObject = ExampleHost.CreateScene(this.Scene);
            bool started = ExampleHost.RunFrames(this.GameObject, maxFrames);
            this.Hotfix = started ? Game.EventSystem.Get(DLLType.Hotfix) : null;
            return started;
        }

        public object HotfixStatic(string type, string member) => this.Hotfix.GetType(type).GetField(member).GetValue(null);

        public void Dispose()
        {
            this.GameObject?.SendMessage("OnApplicationQuit");
            FairyGUI.GRoot.inst.RemoveChildren();
            DeleteDownloads();
            this.Server.Dispose();
        }
    }

    /// <summary>Runs frames as Init does, for parts started without the boot.</summary>
    public static class Frames
    {
        public static bool RunUntil(Func<bool> condition, int maxFrames = 500)
        {
            for (int frame = 0; frame < maxFrames && !condition(); frame++)
            {
                OneThreadSynchronizationContext.Instance.Update();
                Game.EventSystem.Update();
                Game.EventSystem.LateUpdate();
                System.Threading.Thread.Sleep(5);
            }
            return condition();
        }

        public static T Wait<T>(ETTask<T> task)
        {
            Assert.True(RunUntil(() => task.IsCompleted));
            return task.GetAwaiter().GetResult();
        }

        public static void Wait(ETTask task) => Assert.True(RunUntil(() => task.IsCompleted));

        /// <summary>A scene with the model systems and a timer, as Init starts it, closed again on dispose.</summary>
        public static IDisposable Scene()
        {
            Game.Close();
            System.Threading.SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);
            Game.EventSystem.Add(DLLType.Model, typeof(Game).Assembly);
            Game.Scene.AddComponent<TimerComponent>();
            return new Closer();
        }

        private sealed class Closer : IDisposable
        {
            public void Dispose() => Game.Close();
        }
    }

    public class BootTests
    {
        [Fact]
        public void BootHandsControlToTheHotfixAndQuitClosesTheGame()
        {
            using Booted booted = new Booted();
            Assert.True(booted.Boot());
            Assert.Equal(1, booted.HotfixStatic("ETHotfix.Init", "StartCount"));
            Assert.Equal("TestHotfixSubscribMonoEvent", booted.HotfixStatic("ETHotfix.TestHotfixSubscribMonoEvent", "Received"));
            Assert.False(GlobalConfigComponent.Instance.IsReview);
            Assert.Equal("v1.0.0(1.0.0)", FairyGUI.GRoot.inst.GetChildren().OfType<FUIStartUp>().Single().ui_labVersion.text);

            string signedIn = "";
            new FacebookComponent(7).OnLoginCallback = account => signedIn += account.user_id;
            new GooglePlayCompnent(8).OnSignInSuccessCallback = account => signedIn += account.account_id;
            booted.GameObject.SendMessage("OnFacebookLoginSuccess", "{\"user_id\":\"f1\"}");
            booted.GameObject.SendMessage("OnGooglePlaySignInSuccess", "{\"account_id\":\"g1\"}");
            Assert.Equal("f1g1", signedIn);

            booted.GameObject.SendMessage("OnApplicationPause", false);
            Assert.Equal(false, booted.HotfixStatic("ETHotfix.OnApplicationPause", "Paused"));
            Assert.True(Game.OnApplicationResumeTick > 0);

            booted.GameObject.SendMessage("OnApplicationQuit");
            booted.GameObject = null;
            Assert.False(Game.IsStartComplete);
            Assert.Null(Game.Scene.GetComponent<AudioComponent>());
        }

        [Fact]
        public void DistChannelWithLowerForceVersionChoosesTheReviewEntry()
        {
            using Booted booted = new Booted("0.9.0");
            Assert.True(booted.Boot());
            Assert.True(GlobalConfigComponent.Instance.IsReview);
            Assert.Same(booted.Scene.globalProtos[(int)APPType.Review], GlobalConfigComponent.Instance.GlobalProto);
        }
    }
}
