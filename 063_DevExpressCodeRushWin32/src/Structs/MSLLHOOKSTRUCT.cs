/*
 * Mirrors the Win32 low-level mouse hook data, so the field order must match the native layout for
 * marshaling.
 */
using System;

namespace DevExpress.CodeRush.Win32.Structs
{
    public struct MSLLHOOKSTRUCT
    {
        public POINT pt;
        public uint mouseData;
        public uint flags;
        public uint time;
        public IntPtr dwExtraInfo;
    }
}
