/*
 * Gives static clipboard access through an IBoard implementation. The board property creates an
 * AndroidBoard on first use and reuses it after that. StandardBoard reaches Unity's
 * GUIUtility.systemCopyBuffer through reflection and caches the property it finds.
 */
using System;

namespace ETModel
{
    public class Clipboard
    {
        private static IBoard _board = null;

        /// <summary>
        /// The instance is created lazily without a lock, on the first SetText or GetText call.
        /// </summary>
        private static IBoard board
        {
            get
            {
                if (_board == null)
                {
                    _board = new AndroidBoard();
                }
                return _board;
            }
        }

        public static void SetText(string str)
        {
            board.SetText(str);
        }
        public static string GetText()
        {
            return board.GetText();
        }
    }

    class StandardBoard : IBoard
    {
        static System.Reflection.PropertyInfo m_systemCopyBufferProperty = null;
        private static System.Reflection.PropertyInfo GetSystemCopyBufferProperty()
        {
            // The lookup runs once, and later calls reuse the cached PropertyInfo.
            if (m_systemCopyBufferProperty == null)
            {
                var T = typeof(UnityEngine.GUIUtility);

                m_systemCopyBufferProperty = T.GetProperty("systemCopyBuffer",
                    System.Reflection.BindingFlags.Static |
                    System.Reflection.BindingFlags.Public);

                // When no public static property is found, this falls back to a non-public lookup.
                // If both lookups fail, the method throws instead of returning null.
                if (m_systemCopyBufferProperty == null)
                {
                    m_systemCopyBufferProperty = T.GetProperty("systemCopyBuffer",
                        System.Reflection.BindingFlags.Static |
                        System.Reflection.BindingFlags.NonPublic);
                }

                if (m_systemCopyBufferProperty == null)
                    throw new Exception("Can't access internal member 'GUIUtility.systemCopyBuffer' it may have been removed / renamed");
            }

            return m_systemCopyBufferProperty;
        }

        /// <summary>
        /// The target is null because systemCopyBuffer is a static property, and the result of
        /// GetValue is cast to string.
        /// </summary>
        public void SetText(string str) { GetSystemCopyBufferProperty().SetValue(null, str, null); }
        public string GetText() { return (string)GetSystemCopyBufferProperty().GetValue(null, null); }
    }
}
