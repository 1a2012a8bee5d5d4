/*
 * The phone's clipboard, reached through Android's ClipboardManager on the current activity.
 */
using UnityEngine;

namespace ETModel
{
    class AndroidBoard : IBoard
    {
        private static AndroidJavaObject GetActivity()
        {
            // Only the class handle is disposed here; the activity object that GetStatic returns
            // is a separate reference and stays usable.
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                return unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            }
        }

        private static AndroidJavaObject GetClipboardManager(AndroidJavaObject activity)
        {
            // "clipboard" is the value of Android's Context.CLIPBOARD_SERVICE, so the returned
            // object is the ClipboardManager.
            return activity.Call<AndroidJavaObject>("getSystemService", "clipboard");
        }

        public void SetText(string str)
        {
            using (AndroidJavaClass clipData = new AndroidJavaClass("android.content.ClipData"))
            {
                // newPlainText builds a ClipData labelled "text" with the string as its only item,
                // and setPrimaryClip replaces whatever clip was there.
                GetClipboardManager(GetActivity()).Call("setPrimaryClip", clipData.CallStatic<AndroidJavaObject>("newPlainText", "text", str));
            }
        }

        public string GetText()
        {
            // ClipData.Item.coerceToText takes a Context and gives a CharSequence.
            AndroidJavaObject activity = GetActivity();
            AndroidJavaObject clip = GetClipboardManager(activity).Call<AndroidJavaObject>("getPrimaryClip");
            // When the clipboard is empty, getPrimaryClip gives null, the whole ?. chain stops and
            // the method returns null. Otherwise only the first item is read.
            return clip?.Call<AndroidJavaObject>("getItemAt", 0).Call<AndroidJavaObject>("coerceToText", activity).Call<string>("toString");
        }
    }
}
