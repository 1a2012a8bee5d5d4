using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ETModel;
using FairyGUI;
using Xunit;

namespace Tests
{
    public class DownloadTests
    {
        /// <summary>The server offers version 1.0.1 with bundles a and b changed and c as the player already has it.</summary>
        private static void NewVersion(string root, bool withB)
        {
            File.WriteAllText(Path.Combine(root, "client-server/config/force"), File.ReadAllText(Path.Combine(root, "client-server/config/force")).Replace("\"version\":\"1.0.0\"", "\"version\":\"1.0.1\""));
            VersionConfig config = new VersionConfig { Version = "1.0.1" };
            foreach ((string name, string content, string md5) in new[] { ("a.unity3d", "new a", null), ("b.unity3d", "new b", null), ("c.unity3d", "server c", MD5Helper.StringMD5("old c")) })
            {
                string path = Path.Combine(root, "res/Android/StreamingAssets", name);
                if (name != "b.unity3d" || withB)
                {
                    File.WriteAllText(path, content);
                }
                config.FileInfoDict[name] = new FileVersionInfo { File = name, MD5 = md5 ?? MD5Helper.StringMD5(content), Size = content.Length };
            }
            File.WriteAllText(Path.Combine(root, "res/Android/StreamingAssets/Version.txt"), JsonHelper.ToJson(config));
        }

        private static string Hotfix(string file) => Path.Combine(PathHelper.AppHotfixResPath, file);

        [Fact]
        public void BundleUpdateDownloadsOnlyChangedBundles()
        {
            using Booted booted = new Booted(prepareServer: root => NewVersion(root, true));
            Directory.CreateDirectory(PathHelper.AppHotfixResPath);
            File.WriteAllText(Hotfix("c.unity3d"), "old c");

            Assert.True(booted.Boot());
            Assert.Equal("new a", File.ReadAllText(Hotfix("a.unity3d")));
            Assert.Equal("new b", File.ReadAllText(Hotfix("b.unity3d")));
            Assert.Equal("old c", File.ReadAllText(Hotfix("c.unity3d")));
            Assert.Equal("1.0.1", BundleDownloaderComponent.hotfixstreamingVersionConfig.Version);
        }

        [Fact]
        public void FailedBundleDownloadOffersRetryAndResumes()
        {
            using Booted booted = new Booted(prepareServer: root => NewVersion(root, false));
            Assert.False(booted.Boot(150));
            Assert.True(Frames.RunUntil(() => GRoot.inst.GetChildren().OfType<FUIDownloadView>().Any(v => v.ui_c1.selectedIndex == 1)));
            FUIDownloadView view = GRoot.inst.GetChildren().OfType<FUIDownloadView>().Single();
            Assert.Equal(1, view.ui_c1.selectedIndex);

            File.WriteAllText(booted.ResPath("b.unity3d"), "new b");
            view.ui_btnRetry.FireClick();
            Assert.True(Frames.RunUntil(() => Game.IsStartComplete));
            Assert.Equal("new b", File.ReadAllText(Hotfix("b.unity3d")));
        }
    
        [Fact]
        public void SilentDownloadFetchesDownloadBundlesInTheBackground()
        {
            using Booted booted = new Booted(prepareServer: root => File.WriteAllText(Path.Combine(root, "res/Android/StreamingAssets/fui_dl_uispine_hero_skeletondata.unity3d"), "hero"));
            Assert.True(booted.Boot());
            bool done = false;
            Assert.True(UIPackage.AddDownload("DL_UISpine", "hero", () => done = true));
            Assert.False(UIPackage.AddDownload("ETHotfix", "click", null));
            Assert.True(Frames.RunUntil(() => done));
            string path = Hotfix("fui_dl_uispine_hero_skeletondata.unity3d");
            Assert.Equal("hero", File.ReadAllText(path));
            Assert.Equal(MD5Helper.StringMD5("hero"), File.ReadAllText(path + ".txt"));
        }

        [Fact]
        public void RangedDownloadKeepsExistingFilesAndServesFinishedOnesFromItsList()
        {
            using IDisposable scene = Frames.Scene();
            File.Delete(UnityEngine.Application.persistentDataPath + "/download/downloadFileList");
            string root = Directory.CreateTempSubdirectory("files").FullName;
            File.WriteAllText(Path.Combine(root, "big.bin"), "0123456789");
            File.WriteAllText(Path.Combine(root, "empty.bin"), "");
            string savePath = Directory.CreateTempSubdirectory("save").FullName + "/";
            File.WriteAllText(savePath + "big.bin", "ABCD");
            string url;
            using (GameServer.HttpFileServer server = new GameServer.HttpFileServer("http://localhost:18474/", root))
            {
                url = server.Url + "big.bin";
                RemoteDonwloadItem item = new RemoteDonwloadItem();
                item.baseInfo.Url = url;
                item.baseInfo.SavePath = savePath;
                item.baseInfo.FileName = "big.bin";
                byte[] result = null;
                item.finishCallback = (ok, data) => result = data;
                Game.Scene.AddComponent<GDownloadComponent>().LoadItem(item);
                Assert.True(Frames.RunUntil(() => result != null));
                Assert.Equal("0123456789", File.ReadAllText(savePath + "big_1.bin"));
                Assert.Equal("ABCD", File.ReadAllText(savePath + "big.bin"));
                Assert.Null(Frames.Wait(Game.Scene.GetComponent<GDownloadComponent>().LoadAsync(server.Url + "missing.bin")));
                Assert.Null(Frames.Wait(Game.Scene.GetComponent<GDownloadComponent>().LoadAsync(server.Url + "empty.bin")));

                // With two loops allowed, a later top-priority request overtakes the waiting normal ones.
                List<string> order = new List<string>();
                Game.Scene.GetComponent<GDownloadComponent>().MaxDownloadItemNum = 2;
                foreach ((string name, DownloadPriority priority) in new[] { ("a", DownloadPriority.eNormal), ("b", DownloadPriority.eNormal), ("c", DownloadPriority.eNormal), ("top", DownloadPriority.eMostTop) })
                {
                    File.WriteAllText(Path.Combine(root, name), name);
                    Game.Scene.GetComponent<GDownloadComponent>().Load(server.Url + name, savePath, priority, (ok, data) => order.Add(name));
                }
                Assert.True(Frames.RunUntil(() => order.Count == 4));
                Assert.Equal(new[] { "a", "top", "b", "c" }, order);
            }

            Game.Scene.RemoveComponent<GDownloadComponent>();
            byte[] again = Frames.Wait(Game.Scene.AddComponent<GDownloadComponent>().LoadAsync(url));
            Assert.Equal("0123456789", System.Text.Encoding.UTF8.GetString(again));
        }

        public class Reply
        {
            public string name;
            public int count;
        }

        [Fact]
        public void HttpRequestsGetAndPostTypedJsonAndFailOnErrors()
        {
            using IDisposable scene = Frames.Scene();
            string root = Directory.CreateTempSubdirectory("http").FullName;
            File.WriteAllText(Path.Combine(root, "reply.json"), "{\"name\":\"wolf\",\"count\":3}");
            using GameServer.HttpFileServer server = new GameServer.HttpFileServer("http://localhost:18475/", root);
            using HttpRequestAsyncComponent http = ComponentFactory.Create<HttpRequestAsyncComponent>();
            http.AddRequestHeader("client", "64");

            Reply got = Frames.Wait(http.Get<Reply>(server.Url + "reply.json"));
            Assert.Equal(("wolf", 3), (got.name, got.count));

            Reply posted = Frames.Wait(http.PostJson<Reply>(server.Url + "echo", new Reply { name = "seer", count = 1 }));
            Assert.Equal(("seer", 1), (posted.name, posted.count));

            ETTask<string> missing = http.Get(server.Url + "missing");
            Frames.RunUntil(() => missing.IsCompleted);
            Assert.ThrowsAny<System.Exception>(() => missing.GetAwaiter().GetResult());
        }
    
        [Fact]
        public void ApkUpdateResumesItsTempFileAndRejectsAWrongMd5()
        {
            using Booted booted = new Booted("1.0.1", root =>
            {
                File.WriteAllText(Path.Combine(root, "app.apk"), "APKDATA-0123");
                string force = Path.Combine(root, "client-server/config/force");
                File.WriteAllText(force, File.ReadAllText(force).Replace("\"apk_url\":\"\"", "\"apk_url\":\"http://localhost:18473/app.apk\"").Replace("\"apk_md5\":\"\"", $"\"apk_md5\":\"{MD5Helper.StringMD5("APKDATA-0123")}\""));
            });
            Directory.CreateDirectory(PathHelper.AppHotfixResPath);
            File.WriteAllText(Hotfix("update_apk_1.0.0.apk.tmp"), "apkdata");
            Directory.CreateDirectory(Hotfix("update.apk"));
            List<string> errors = new List<string>();
            UnityEngine.Application.logMessageReceived += (message, stack, type) => errors.Add(message);

            Assert.False(booted.Boot(100));
            Assert.True(Frames.RunUntil(() => GRoot.inst.GetChildren().OfType<FUIDownloadView>().Any()));
            FUIDownloadView confirm = GRoot.inst.GetChildren().OfType<FUIDownloadView>().Single();
            Assert.Equal("发现新版本，需下载12B，是否更新？", confirm.ui_labDesc.text);
            confirm.ui_btnConfirm.FireClick();
            // A directory in the way of the finished package offers a retry.
            Assert.True(Frames.RunUntil(() => GRoot.inst.GetChildren().OfType<FUIDownloadView>().Any(v => v.ui_c1.selectedIndex == 1)));
            Directory.Delete(Hotfix("update.apk"));
            GRoot.inst.GetChildren().OfType<FUIDownloadView>().Single().ui_btnRetry.FireClick();
            Assert.True(Frames.RunUntil(() => GRoot.inst.GetChildren().OfType<FUIMConfirmView>().Any()));
            Assert.Equal("APKDATA-0123", File.ReadAllText(Hotfix("update.apk")));
            Assert.Single(errors, e => e.Contains("don't match md5") && e.Contains("fileMd5: " + MD5Helper.StringMD5("apkdata-0123")));
        }
    }
}
