/*
 * Declares the one-method COM interface that IVsStatusbar.IsCurrentUser takes as the user to test;
 * SetInfo returns its HRESULT as an int.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;

namespace DevExpress.CodeRush.Interop.VSIP {
    [Guid("D388BD3B-4D50-4356-B09A-8917E706D196"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IVsStatusbarUser {
        [PreserveSig]
        int SetInfo();
    }
}
