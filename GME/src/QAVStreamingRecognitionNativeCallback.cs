/*
 * Cdecl delegate that native code invokes with recognition text and an isComplete flag.
 */
using System.Runtime.InteropServices;

namespace GME
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void QAVStreamingRecognitionNativeCallback(int code, string fileid, string filepath, string result, bool isComplete);
}
