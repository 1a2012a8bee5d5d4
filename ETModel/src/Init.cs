/*
 * Boots the client from a scene object that persists across scene loads. Start fixes frame rate,
 * sleep, touch and font settings, then launches StartAsync without awaiting it. StartAsync scales
 * the UI, loads languages and global config, and adds service components with their callback
 * receivers. It then checks for and downloads bundle updates, and stops if the download fails.
 * Otherwise it loads the hotfix assembly, message types, languages and UI behind a progress panel,
 * then hands control to hotfix code, while Update and LateUpdate pump the one-thread context,
 * hotfix delegates and event system every frame.
 */
using System;
using FairyGUI;
using UnityEngine;

namespace ETModel
{
    public class Init : MonoBehaviour
    {
        public static FUIPackage FuiPackageModel;

        public Hotfix.EDllConfig dllConfig;

        private void Start()
        {
            SROptions.Init();
            Define.Log();
            // Awaited continuations are posted to this single-threaded context, which Update
            // drains each frame, so async code resumes on the main thread.
            System.Threading.SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);

            // vSync is turned off because Unity ignores targetFrameRate while vSync is on.
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 60;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Input.multiTouchEnabled = false;
            InitFont();
            // Runs without being awaited; its exceptions are caught and logged inside StartAsync
            // itself.
            StartAsync().Coroutine();
        }

        private async ETTask StartAsync()
        {
            try
            {
                DontDestroyOnLoad(gameObject);

                // Registers this assembly's systems with the event system before any component
                // below is added.
                Game.EventSystem.Add(DLLType.Model, typeof(Init).Assembly);

                Game.Scene.AddComponent<TimerComponent>();
                Game.Scene.AddComponent<DeviceComponent>();

                // The design size is 750x1334 matched by width, so on a 1500-pixel-wide screen the
                // scale factor is 2.
                FairyGUI.GRoot.inst.SetContentScaleFactor(DesignerConst.ScreenResolutionWidth, DesignerConst.ScreenResolutionHeight,
                    UIContentScaler.ScreenMatchMode.MatchWidth);

                // Dividing by the scale factor turns the status bar height into UI units: a height
                // of 88 at factor 2 gives a top gap of 44.
                UIConfig.fFullScreenGapTop = DeviceComponent.Instance.GetStatusBarHeight() / UIContentScaler.scaleFactor;
                // A screen taller than 2:1 in UI units, such as 750 by 1624 (ratio about 2.17),
                // reserves a 30-unit bottom gap; otherwise the default is kept.
                if (GRoot.inst.height / GRoot.inst.width > 2f)
                {
                    UIConfig.fFullScreenGapBot = 30f;
                }
                global::LogEx.LogInfo(this, $"content top height: {UIConfig.fFullScreenGapTop}, bottom：{UIConfig.fFullScreenGapBot}, scaleFactor:{UIContentScaler.scaleFactor}");

                GameLanguageComponet.Instance.InitModelGameLanguage();
                Game.Scene.AddComponent<LangModel>();

                FuiPackageModel = new FUIPackage("ETModel");
                ETModelBinder.BindAll();

                BundleDownloaderComponent bundleDownloader = Game.Scene.AddComponent<BundleDownloaderComponent>();
                Game.Scene.AddComponent<FUIDownloaderComponent>();

                await GlobalConfigComponent.Instance.LoadGlobalProto();

                Game.Scene.AddComponent<BuglyEntity>();
                Game.Scene.AddComponent<WeChatComponent>();
                Game.Scene.AddComponent<AssistantComponent>();
                Game.Scene.AddComponent<AlipayComponent>();
                Game.Scene.AddComponent<CoroutineLockComponent>();
                Game.Scene.AddComponent<GDownloadComponent>();
                Game.Scene.AddComponent<NetOuterComponent>();
                Game.Scene.AddComponent<ResourcesComponent>();
                Game.Scene.AddComponent<SpineMaterialComponent>();
                Game.Scene.AddComponent<IMComponent>();
                Game.Scene.AddComponent<ImageCropperComponent>();
                Game.Scene.AddComponent<PermissionComponent>();
                Game.Scene.AddComponent<GifComponent>();

                gameObject.AddComponent<DeviceCallbackComponent>();
                gameObject.AddComponent<WeChatCallbackComponent>();
                gameObject.AddComponent<AssistantCallbackComponent>();
                gameObject.AddComponent<AlipayCallbackComponent>();
                gameObject.AddComponent<CaptureScreenComponent>();
                gameObject.AddComponent<LightCtrlCallBackComponent>();
                gameObject.AddComponent<IMCallbackComponent>();
                gameObject.AddComponent<FacebookCallbackComponent>();
                gameObject.AddComponent<GooglePlayCallbackCompoent>();

                // Starts true so startup continues when no update is needed; only a failed
                // download makes it false.
                bool updated = true;
                if (await bundleDownloader.CheckUpdate())
                {
                    updated = await BundleHelper.DownloadBundle();
                }

                // The downloader components are removed whether or not the download succeeded,
                // before the early return below.
                Game.Scene.RemoveComponent<FUIDownloaderComponent>();
                Game.Scene.RemoveComponent<BundleDownloaderComponent>();

                if (!updated)
                {
                    return;
                }

                var fuiload = Game.Scene.AddComponent<FUIStartUpComponent>();
                fuiload.Visible = false;
                fuiload.Visible = true;
                fuiload.Setup(LangModel.Model["model_loading"], -1);

                Game.Scene.AddComponent<SilentDownloaderComponent>();
                await Game.Scene.AddComponent<AudioComponent>().InitFileInfo();

                await Game.Hotfix.LoadHotfixAssembly(dllConfig);

                // Progress rises from 10 to 20 to 40 as each later stage begins.
                fuiload.Setup(LangModel.Model["model_load_proto"], 10);
                Game.Scene.AddComponent<OpcodeTypeComponent>();
                Game.Scene.AddComponent<MessageDispatcherComponent>();

                fuiload.Setup(LangModel.Model["model_load_ui"], 20);
                await GameLanguageComponet.Instance.InitHotfixGameLanguage();

                Game.Scene.AddComponent<EUIPackageComponent>();
                await Game.Scene.AddComponent<EUIInitComponent>().Init();

                fuiload.Setup(LangModel.Model["model_init_config"], 40);
                Game.Hotfix.GotoHotfix();
                // Set only after control passes to hotfix code; an earlier exception leaves it
                // unset.
                Game.IsStartComplete = true;
                Game.EventSystem.Run<string>("TestHotfixSubscribMonoEvent", "TestHotfixSubscribMonoEvent");
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                global::LogEx.LogError(this, e, null);
            }
        }

        private void Update()
        {
            OneThreadSynchronizationContext.Instance.Update();
            // The hotfix delegates stay null until they are assigned, hence the null-conditional
            // calls.
            Game.Hotfix.Update?.Invoke();
            Game.EventSystem.Update();
        }

        private void LateUpdate()
        {
            Game.Hotfix.LateUpdate?.Invoke();
            Game.EventSystem.LateUpdate();
        }

        private void OnApplicationQuit()
        {
            Game.Hotfix.OnApplicationQuit?.Invoke();
            Game.Close();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // pauseStatus is false on resume, when sound effects are stopped and the resume time
            // recorded; the event below is raised on both pause and resume.
            if (!pauseStatus)
            {
                AudioComponent.inst?.StopAllEffect();

                Game.OnApplicationResumeTick = TimeHelper.Now;
                Log.Info($"OnApplicationPause >>> Tick = {Game.OnApplicationResumeTick}");
            }

            Game.EventSystem.Run<bool>("OnApplicationPause", pauseStatus);
        }

        private void InitFont()
        {
            UIConfig.defaultFont = "PingFang Medium";
        }
    }
}
