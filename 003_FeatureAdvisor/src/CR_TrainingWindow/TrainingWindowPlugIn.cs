/*
 * Declares two COM interop interfaces, each derived from IUnknown and bound to a fixed interface
 * GUID: one passes a focus-change permission by reference, the other looks up services.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using System;
using DevExpress.CodeRush.PlugInCore;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DevExpress.CodeRush.UserControls;

namespace CR_TrainingWindow
{
    [ComVisibleAttribute(true), ComImport, Guid("D81F90A3-8156-44F7-AD28-5ABB87003274"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IProtectFocus
    {
        void AllowFocusChange([In, Out] ref bool pfAllow);
    }

    [ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleServiceProvider
    {
        /// <summary>
        /// PreserveSig returns the HRESULT as the int instead of throwing on failure, so callers
        /// must check it; ppvObject is a raw interface pointer the caller must release.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.I4)]
        int QueryService([In] ref Guid guidService, [In] ref Guid riid, out IntPtr ppvObject);
    }
}
