/*
 * Shows a full-screen confirm dialog whose answer comes back as a task. ShowView sets the text,
 * the cancel-button controller and the button handlers. It then adds the view to GRoot and plays
 * the open transition with touch disabled until that finishes. SetResult resolves the task once,
 * plays the close transition and disposes the view. A backdrop click answers only when isPopup is
 * set.
 */
using FairyGUI;

namespace ETModel
{
	public class FUIMConfirmView: GComponent
	{
		public struct ConfirmData
		{
			public string Content;
			public bool isShowCancel;
			public bool isPopup;
		}

		ConfirmData _data;

		public Controller ui_showCancel;
		public FUIMPopupCom ui_Popup;
		public GImage ui_header;
		public GTextField ui_labContent;
		public GButton ui_btnCancel;
		public GButton ui_btnOK;
		public Transition ui_openEffect;
		public Transition ui_closeView;
		ETTaskCompletionSource<bool> tcs;

		bool isDisposing;

		public const string URL = "ui://s7jlvkgzmd821a1";

		protected override void AfterConstructFromXML()
		{
			base.MakeFullScreen();

			ui_Popup.OnClickCallbackAsync = async () =>
			{
				if (_data.isPopup)
				{
					// With no cancel button the backdrop acts as OK and gives true; with one
					// shown, it acts as cancel and gives false.
					SetResult(!_data.isShowCancel);
				}

				await ETTask.CompletedTask;
			};
		}

		public ETTask<bool> ShowView(ConfirmData confirmData)
		{
			tcs = new ETTaskCompletionSource<bool>();

			// Input stays off until PlayOpenEffect finishes and turns it back on.
			GComponentHelper.EnableTouch(this, false, true);

			_data = confirmData;
			// Controller page 1 shows the cancel button, page 0 hides it.
			ui_showCancel.SetSelectedIndex(confirmData.isShowCancel ? 1 : 0);
			ui_labContent.text = confirmData.Content;
			// Set replaces any earlier handler, so a reused view does not stack callbacks.
			ui_btnOK.onClick.Set(() =>
			{
				SetResult(true);
			});

			ui_btnCancel.onClick.Set(() =>
			{
				SetResult(false);
			});

			GRoot.inst.AddChild(this);
			PlayOpenEffect().Coroutine();
			return tcs.Task;
		}

		private async ETVoid PlayOpenEffect()
		{
			await GTransitionHelper.PlayAsync(ui_openEffect);

			GComponentHelper.EnableTouch(this, true, true);
		}

		/// <summary>
		/// isDisposing makes only the first answer count, even while the close transition is still
		/// playing.
		/// </summary>
		private async void SetResult(bool result)
		{
			if (isDisposing || this.isDisposed)
			{
				return;
			}

			isDisposing = true;

			if (tcs != null)
			{
				tcs.SetResult(result);
				tcs = null;
			}

			await GTransitionHelper.PlayAsync(ui_closeView);

			this.Dispose();
		}

		public static FUIMConfirmView CreateInstance()
		{
			return (FUIMConfirmView)UIPackage.CreateObject( "ETModel", "MConfirmView" );
		}

		protected override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			// The bindings depend on child order in the package; children 1 and 2 are not bound.
			ui_showCancel = this.GetControllerAt(0);
			ui_Popup = (FUIMPopupCom)this.GetChildAt(0);
			ui_header = (GImage)this.GetChildAt(3);
			ui_labContent = (GTextField)this.GetChildAt(4);
			ui_btnCancel = (GButton)this.GetChildAt(5);
			ui_btnOK = (GButton)this.GetChildAt(6);
			ui_openEffect = this.GetTransitionAt(0);
			ui_closeView = this.GetTransitionAt(1);
		}
	}
}
