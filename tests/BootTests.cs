using System;
using System.IO;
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

        public Booted(string forceUpdateVersion = "1.0.0")
        {
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "server"), "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(this.ServerRoot, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "server"), file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.WriteAllText(target, File.ReadAllText(file).Replace("\"force_update_ver\":\"1.0.0\"", $"\"force_update_ver\":\"{forceUpdateVersion}\""));
            }
            this.Server = new GameServer.HttpFileServer(this.Scene.globalProtos[(int)this.Scene.appType].ManagerUrl, this.ServerRoot);
            if (Directory.Exists(PathHelper.AppHotfixResPath))
            {
                Directory.Delete(PathHelper.AppHotfixResPath, true);
            }
        }

        public bool Boot()
        {
            this.GameObject = ExampleHost.CreateScene(this.Scene);
            bool started = ExampleHost.RunFrames(this.GameObject, 2000);
            this.Hotfix = started ? Game.EventSystem.Get(DLLType.Hotfix) : null;
            return started;
        }

        public object HotfixStatic(string type, string member) => this.Hotfix.GetType(type).GetField(member).GetValue(null);

        public void Dispose()
        {
            this.GameObject?.SendMessage("OnApplicationQuit");
            this.Server.Dispose();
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
