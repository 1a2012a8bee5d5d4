/*
 * Cdecl delegate that native code invokes when text-to-speech finishes, passing isCos and fileID.
 */
using System.Runtime.InteropServices;

namespace GME
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void QAVTextToSpeechCallback(int code, bool isCos, string fileID);
}
