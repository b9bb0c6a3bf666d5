/*
 * Declares the COM interface that Executor queries to find out whether a debugger is attached.
 */
using System.Runtime.InteropServices;

namespace CR_VSTesting
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("BF24142D-A47D-4D24-A66D-8C2141944E44")]
    public interface IDebuggerInfo
    {
        void IsDebuggerAttached(out int pbAttached);
    }
}
