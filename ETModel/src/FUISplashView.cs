/*
 * Defines the splash screen, which binds its first transition as ui_fade during construction;
 * registration through ETModelBinder is needed first.
 */
using FairyGUI;
using UnityEngine;

namespace ETModel
{
    public class FUISplashView : GComponent
    {
        public Transition ui_fade;
        public const string URL = "ui://s7jlvkgzhguy1b2";

        public static FUISplashView CreateInstance()
        {
            return (FUISplashView)UIPackage.CreateObject("ETModel", "SplashView");
        }

        protected override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            ui_fade = GetTransitionAt(0);
        }
    }
}
