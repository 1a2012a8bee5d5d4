/*
 * Wraps the "logo" item of the ETModel FairyGUI package and exposes its first transition as ui_t0
 * once the XML is built.
 */
using FairyGUI;

namespace ETModel
{
	public class FUIlogo : GComponent
	{
		public Transition ui_t0;
		public const string URL = "ui://s7jlvkgzkrfj1wz3zcu";

		public static FUIlogo CreateInstance()
		{
			return (FUIlogo)UIPackage.CreateObject("ETModel", "logo");
		}

		protected override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);
			
			ui_t0 = GetTransitionAt(0);
		}
	}
}
