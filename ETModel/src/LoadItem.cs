/*
 * Defines success and failure callbacks for image loads, and an internal record holding a url, a
 * second realUrl, and both callbacks.
 */
using UnityEngine;
using FairyGUI.Utils;

namespace ETModel
{
	public delegate void LoadCompleteCallback(FairyGUI.NTexture texture, UnityEngine.Texture original, string url);
	public delegate void LoadErrorCallback(string error);

	internal struct LoadItem
	{
		public string url;
		public string realUrl;
		public LoadCompleteCallback onSuccess;
		public LoadErrorCallback onFail;
	}
}
