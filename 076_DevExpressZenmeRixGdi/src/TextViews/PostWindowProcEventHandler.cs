/*
 * Signatures for handlers that run before and after a window procedure. Both receive the message
 * arguments and can change the result through `lresult`.
 */
#region Using Directives

using System;
using DevExpress.CodeRush.Win32;

using Microsoft.VisualStudio.Shell.Interop;

#endregion

namespace DevExpress.ZenmeRix.Gdi.TextViews
{
    internal delegate void PostWindowProcEventHandler(IntPtr handle, WindowMessage message, IntPtr wparam, IntPtr lparam, ref IntPtr lresult);
    /// <summary>
    /// The extra `cancelDefault` reference lets a pre-handler ask that default handling be
    /// cancelled.
    /// </summary>
    internal delegate void PreWindowProcEventHandler(IntPtr handle, WindowMessage message, IntPtr wparam, IntPtr lparam, ref IntPtr lresult, ref bool cancelDefault);
}
