/*
 * Extension whose call resolves to GList's own AddChildAt, since C# prefers instance methods.
 */
using FairyGUI;
using UnityEngine;

namespace ETModel
{
    public static class GListHelper
    {
        public static GObject AddChildAt(this GList self, GObject child, int index)
        {
            return self.AddChildAt(child, index);
        }
    }
}
