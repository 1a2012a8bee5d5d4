/*
 * Backdrop component whose click runs OnClickCallback if set, otherwise awaits
 * OnClickCallbackAsync, otherwise disposes a live parent. Both callbacks are cleared after
 * construction, so callers assign them afterwards.
 */
using System;
using FairyGUI;

namespace ETModel
{
	public class FUIMPopupCom: GComponent
	{
		public System.Action OnClickCallback;
		public System.Func<ETTask> OnClickCallbackAsync;
		public GGraph ui_bg;
		public const string URL = "ui://s7jlvkgzmd8219z";

		protected override void AfterConstructFromXML()
		{
			OnClickCallback = null;
			OnClickCallbackAsync = null;

			base.onClick.Add(async () =>
			{
				if (OnClickCallback != null)
				{
					OnClickCallback();
				}
				else if (OnClickCallbackAsync != null)
				{
					// Disabling blocks repeat clicks during the await; finally re-enables the
					// component even if the callback throws.
					enabled = false;
					try
					{
						await OnClickCallbackAsync();
					}
					finally
					{
						enabled = true;
					}
				}
				else if (parent?.isDisposed == false)
				{
					parent.Dispose();
				}
			});
		}

		public static FUIMPopupCom CreateInstance()
		{
			return (FUIMPopupCom)UIPackage.CreateObject( "ETModel", "MPopupCom" );
		}

		protected override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			ui_bg = (GGraph)this.GetChildAt(0);
		}
	}
}
