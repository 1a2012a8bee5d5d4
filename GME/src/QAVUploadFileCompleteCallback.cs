/*
 * Cdecl delegate that native code invokes after an upload, passing filepath and fileid.
 */
using System.Runtime.InteropServices;

namespace GME
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void QAVUploadFileCompleteCallback(int code, string filepath, string fileid);
}
