/*
 * Defines the loading screen component for the ETModel package. When FairyGUI builds it, it binds
 * a controller, the animated background, the progress bar and three text fields by child index.
 * The cast in CreateInstance needs ETModelBinder registration first.
 */
using FairyGUI;
using UnityEngine;

namespace ETModel
{
    public class FUILoading : GComponent
    {
        public Controller ui_c1;
        public FUILoadingSpine ui_bgCom;
        public FUILoadingProgressBar ui_loadingBar;
        public GTextField ui_loadingText;
        public GTextField ui_downloadSize;
        public GTextField ui_labVersion;
        public const string URL = "ui://s7jlvkgz8ywb1";

        public static FUILoading CreateInstance()
        {
            return (FUILoading)UIPackage.CreateObject("ETModel", "Loading");
        }

        protected override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            ui_c1 = GetControllerAt(0);
            // These casts succeed only if the child items are also registered in ETModelBinder.
            ui_bgCom = (FUILoadingSpine)GetChildAt(0);
            ui_loadingBar = (FUILoadingProgressBar)GetChildAt(1);
            ui_loadingText = (GTextField)GetChildAt(2);
            ui_downloadSize = (GTextField)GetChildAt(3);
            ui_labVersion = (GTextField)GetChildAt(4);
        }
    }
}
