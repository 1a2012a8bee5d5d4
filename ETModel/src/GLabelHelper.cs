/*
 * Lets a label clear all of its text when Backspace is pressed; removing the handler before adding
 * it means repeated calls register it only once.
 */
using FairyGUI;
using UnityEngine;

namespace ETModel
{
    public static class GLabelHelper
    {
        public static void CleanupWhenPressKeyback(this GLabel label)
        {
            label.onKeyDown.Remove(OnKeyDownCleanupListener);
            label.onKeyDown.Add(OnKeyDownCleanupListener);
        }

        private static void OnKeyDownCleanupListener(EventContext ev)
        {
            if (ev.inputEvent.keyCode == KeyCode.Backspace)
            {
                GLabel label = (GLabel)ev.sender;
                label.text = "";
            }
        }
    }
}
