/*
 * The phone's clipboard, reached through Android's ClipboardManager on the current activity.
 */
using UnityEngine;

namespace ETModel
{
    class AndroidBoard : IBoard
    {
        private static AndroidJavaObject GetClipboardManager()
        {
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                return activity.Call<AndroidJavaObject>("getSystemService", "clipboard");
            }
        }

        public void SetText(string str)
        {
            using (AndroidJavaClass clipData = new AndroidJavaClass("android.content.ClipData"))
            {
                GetClipboardManager().Call("setPrimaryClip", clipData.CallStatic<AndroidJavaObject>("newPlainText", "text", str));
            }
        }

        public string GetText()
        {
            AndroidJavaObject clip = GetClipboardManager().Call<AndroidJavaObject>("getPrimaryClip");
            return clip?.Call<AndroidJavaObject>("getItemAt", 0).Call<string>("coerceToText");
        }
    }
}
