/*
 * Binds the start-up screen, created from the "StartUp" item of the ETModel FairyGUI package, to
 * typed fields once its XML is built. The loading controller, spine background, progress bar,
 * texts and debug button are each looked up by position.
 */
using FairyGUI;

namespace ETModel
{
	public class FUIStartUp : GComponent
	{
		public Controller ui_show_loading;
		public FUILoadingSpine ui_bgCom;
		public FUILoadingProgressBar ui_loadingBar;
		public GTextField ui_loadingText;
		public GTextField ui_labVersion;
		public GTextField ui_apptype;
		public GButton ui_btn_SRDebug;
		public const string URL = "ui://s7jlvkgzxt4zkn";

		public static FUIStartUp CreateInstance()
		{
			return (FUIStartUp)UIPackage.CreateObject("ETModel", "StartUp");
		}

		protected override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);
			
			// Lookups go by index in the package's controller and child order. Reordering children
			// in the editor changes what these casts receive. Children 4 and 5 get no field.
			ui_show_loading = GetControllerAt(0);
			ui_bgCom = (FUILoadingSpine)GetChildAt(0);
			ui_loadingBar = (FUILoadingProgressBar)GetChildAt(1);
			ui_loadingText = (GTextField)GetChildAt(2);
			ui_labVersion = (GTextField)GetChildAt(3);
			ui_apptype = (GTextField)GetChildAt(6);
			ui_btn_SRDebug = (GButton)GetChildAt(7);
		}
	}
}
