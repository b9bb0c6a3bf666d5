/*
 * Two 32-bit integers in sequential layout, matching the Win32 POINT structure.
 */
using System;
using System.Runtime.InteropServices;

namespace InstallerWPFUI {
    [StructLayout(LayoutKind.Sequential)]
    internal struct Win32Point {
        public Int32 X;
        public Int32 Y;
    };
}
