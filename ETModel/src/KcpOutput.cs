/*
 * Callback taking a buffer pointer, a length and two further pointers, returning an int.
 */
using System;

namespace ETModel
{
    public delegate int KcpOutput(IntPtr buf, int len, IntPtr kcp, IntPtr user);
}
