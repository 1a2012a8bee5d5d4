/*
 * Defines the animated loading background component. During construction it binds a controller,
 * two background images, three GLoader3D slots and a transition by index. The cast in
 * CreateInstance needs ETModelBinder registration first.
 */
using FairyGUI;
using UnityEngine;

namespace ETModel
{
    public class FUILoadingSpine : GComponent
    {
        public Controller ui_c1;
        public GImage ui_bg;
        public GLoader3D ui_wolf;
        public GLoader3D ui_man1;
        public GLoader3D ui_man2;
        public GImage ui_bg2;
        public Transition ui_t0;
        public const string URL = "ui://s7jlvkgzc21rt3k51w";

        public static FUILoadingSpine CreateInstance()
        {
            return (FUILoadingSpine)UIPackage.CreateObject("ETModel", "LoadingSpine");
        }

        protected override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            ui_c1 = GetControllerAt(0);
            ui_bg = (GImage)GetChildAt(0);
            ui_wolf = (GLoader3D)GetChildAt(1);
            ui_man1 = (GLoader3D)GetChildAt(2);
            ui_man2 = (GLoader3D)GetChildAt(3);
            // Child 4 is skipped, so the second background image comes from index 5.
            ui_bg2 = (GImage)GetChildAt(5);
            ui_t0 = GetTransitionAt(0);
        }
    }
}
