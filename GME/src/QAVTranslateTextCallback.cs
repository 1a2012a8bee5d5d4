/*
 * Cdecl delegate that native code invokes with a result code and the translated targetText.
 */
using System.Runtime.InteropServices;

namespace GME
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void QAVTranslateTextCallback(int code, string targetText);
}
