/*
 * Declares a COM event sink whose single callback receives, by reference, the GUID of a buffer's
 * new language service.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;

namespace DevExpress.CodeRush.Interop.VSIP {
    [Guid("44B0CAB3-6DF8-4931-9064-8FD18AFBC88E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IVsTextBufferEvents {
        [PreserveSig]
        void OnNewLanguageService([In] ref Guid sidLangServiceID);
    }
}
