/*
 * Builds the full-screen startup loading panel beneath everything else on the FairyGUI root and
 * keeps it in the static inst. Awake sets the progress bar range, the app type and version labels
 * and a hidden debug trigger, then shows the loading state. Setup updates the text and the bar
 * together from the stored percent, and Dispose releases the view and clears inst.
 */
using FairyGUI;
using SRF;

namespace ETModel
{
    public class FUIStartUpComponent : Entity
    {
        private FUIStartUp fuiStartUp;
        /// <summary>
        /// Last progress set through Setup; starts at 0 and keeps its value through calls that pass
        /// -1.
        /// </summary>
        private int fPercent;

        public int Percent => fPercent;
        public int MaxPercent => 100;

        public static FUIStartUpComponent inst { get; private set; }

        /// <summary> 设置UI根节点可见性</summary>
        public bool Visible
        {
            set => fuiStartUp.visible = value;
        }

        /// <summary> 设置面板提示语和进度
        /// </summary>
        /// <param name="desc">提示语</param>
        /// <param name="percent">进度(为-1表示不改动进度)</param>
        /// 当percent赋非-1值后，除非再次赋非-1值，否则进度值恒不变
        public void Setup(string desc, int percent = -1)
        {
            if (percent != -1)
            {
                fPercent = percent;
            }

            // Example: Setup("Loading", 40) shows "Loading 40%" with the bar at 40; a later
            // Setup("Unpacking") shows "Unpacking 40%".
            fuiStartUp.ui_loadingText.text = desc + " " + fPercent + "%";
            fuiStartUp.ui_loadingBar.value = fPercent;
        }

        public void Awake()
        {
            inst = this;

            fuiStartUp = FUIStartUp.CreateInstance();
            // Index 0 places the panel beneath every child already on the root.
            GRoot.inst.AddChildAt(fuiStartUp, 0);

            fuiStartUp.MakeFullScreen();
            fuiStartUp.ui_bgCom.ui_bg.MakeFullScreen(true);
            fuiStartUp.ui_bgCom.ui_bg2.MakeFullScreen(true);

            fuiStartUp.ui_loadingBar.min = 0;
            fuiStartUp.ui_loadingBar.max = MaxPercent;

            APPType appType = GlobalConfigComponent.Instance.appType;
            // The Dist app type shows an empty label; any other type shows its enum name.
            fuiStartUp.ui_apptype.text = appType == APPType.Dist ? string.Empty : appType.ToString();

            {
                string apkVer = BundleDownloaderComponent.appVersion;
                // Falls back to the app version when there is no hotfix config or it has no
                // Version.
                string resVer = BundleDownloaderComponent.hotfixstreamingVersionConfig?.Version ?? apkVer;
                fuiStartUp.ui_labVersion
                    .SetVar("ApkVer", apkVer)
                    .SetVar("ResVer", resVer)
                    .FlushVars();
            }

            // 启动加载界面负责处理面板
            fuiStartUp.ui_btn_SRDebug.GetChildAt(0).alpha = 0;
            fuiStartUp.ui_btn_SRDebug.GetChildAt(1).alpha = 0;
            fuiStartUp.ui_btn_SRDebug.GetChildAt(2).alpha = 0;

            // The button's three children are fully transparent, so it is invisible but still
            // takes clicks; this counter is captured by the handler and lasts as long as the
            // panel.
            int clickCount = 0;

            fuiStartUp.ui_btn_SRDebug.onClick.Add(()=>
            {
                // The first four clicks only count; the fifth and every later click runs all three
                // debug initialisations again.
                if (++clickCount < 5) return;

                SROptions.SRDebugInitInRelease();
                Game.Hotfix.SROptionsInit();
                SROptions.Init();
            });

            ShowLoading();
        }

        public override void Dispose()
        {
            // Stops a second Dispose from reaching the view, which is null by then.
            if (IsDisposed) return;
            base.Dispose();

            fuiStartUp.Dispose();
            fuiStartUp = null;
            inst = null;
        }

        public void ShowLoading(bool show = true)
        {
            // Controller page 0 shows the loading state and page 1 hides it.
            fuiStartUp.ui_show_loading.SetSelectedIndex(show ? 0 : 1);
        }
    }
}
