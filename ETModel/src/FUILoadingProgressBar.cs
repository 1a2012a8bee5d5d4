/*
 * Defines the loading progress bar, which binds its background image as child 0 during
 * construction; the cast in CreateInstance needs ETModelBinder registration first.
 */
using FairyGUI;
using UnityEngine;

namespace ETModel
{
    public class FUILoadingProgressBar : GProgressBar
    {
        public GImage ui_bg;
        public const string URL = "ui://s7jlvkgz8ywb0";

        public static FUILoadingProgressBar CreateInstance()
        {
            return (FUILoadingProgressBar)UIPackage.CreateObject("ETModel", "LoadingProgressBar");
        }

        protected override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            ui_bg = (GImage)GetChildAt(0);
        }
    }
}
