/*
 * Shows a full-screen dialog in one of two modes, chosen by page 0 or 1 of controller c1:
 * confirming a download of a given size, or reporting an error with a retry button. Each static
 * Show method creates the view, sets it up, adds it to GRoot and awaits a completion source. The
 * button handlers dispose the view and then complete that source.
 */
using System;
using FairyGUI;
using UnityEngine;

namespace ETModel
{
    public class FUIDownloadView : GComponent
    {
        public Controller ui_c1;
        public GGraph ui_Popup;
        public GTextField ui_labDesc;
        public GButton ui_btnRetry;
        public GButton ui_btnConfirm;
        public GButton ui_btnCancel;
        public GTextField ui_downloadtips;
        public const string URL = "ui://s7jlvkgzw12l1ag";

        /// <summary>
        /// This is assigned in ConfirmAsync, which the Show methods call right after AddChild, so
        /// it exists before any button can be clicked.
        /// </summary>
        private ETTaskCompletionSource<bool> _tcs;

        public static FUIDownloadView CreateInstance()
        {
            return (FUIDownloadView)UIPackage.CreateObject("ETModel", "DownloadView");
        }

        protected override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            // The child indices follow the package layout, and children 1 and 4 are not bound.
            ui_c1 = GetControllerAt(0);
            ui_Popup = (GGraph)GetChildAt(0);
            ui_labDesc = (GTextField)GetChildAt(2);
            ui_btnRetry = (GButton)GetChildAt(3);
            ui_btnConfirm = (GButton)GetChildAt(5);
            ui_btnCancel = (GButton)GetChildAt(6);
            ui_downloadtips = (GTextField)GetChildAt(7);
        }

        public static async ETTask<bool> ShowConfirmAsync(long size)
        {
            var view = CreateInstance();
            view.InitForDownload(size);
            GRoot.inst.AddChild(view);
            return await view.ConfirmAsync();
        }

        public static async ETTask<bool> ShowRetryAsync(string reason, string message)
        {
            var view = CreateInstance();
            view.InitForRetry(reason, message);
            GRoot.inst.AddChild(view);
            return await view.ConfirmAsync();
        }

        private void Init()
        {
            this.MakeFullScreen();
            ui_Popup.MakeFullScreen(false);
        }

        private void InitForDownload(long size)
        {
            this.Init();

            ui_c1.SetSelectedIndex(0);

            // Cancelling returns false to the awaiting caller and then quits the game.
            ui_btnCancel.onClick.Set(() =>
            {
                this.Dispose();
                _tcs.SetResult(false);

                ETModel.Game.QuitGame();
            });

            ui_btnConfirm.onClick.Set(() =>
            {
                this.Dispose();
                _tcs.SetResult(true);
            });

            // The byte count is formatted as readable text and placed in the label's {size}
            // template variable.
            string fileSizeString = FileHelper.TranslateFileSize(size);

            ui_labDesc.SetVar("size", fileSizeString).FlushVars();
        }

        private void InitForRetry(string reason, string message)
        {
            this.Init();

            ui_c1.SetSelectedIndex(1);
            ui_btnRetry.onClick.Set(() =>
            {
                this.Dispose();
                _tcs.SetResult(true);
            });

            // With no reason, the label keeps its designed text and the message is dropped,
            // because message is only appended after a reason.
            if (!string.IsNullOrEmpty(reason))
            {
                ui_labDesc.text = reason;
                if (!string.IsNullOrEmpty(message))
                {
                    ui_labDesc.text += "\n" + message;
                }
            }
        }

        private async ETTask<bool> ConfirmAsync()
        {
            this._tcs = new ETTaskCompletionSource<bool>();
            return await this._tcs.Task;
        }
    }
}
