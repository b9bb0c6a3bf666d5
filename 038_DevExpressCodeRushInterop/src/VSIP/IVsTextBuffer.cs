/*
 * Declares the core COM text buffer interface. It covers locking, loading content, read-only state
 * flags, conversion between line/index pairs and absolute positions, line and size queries, the
 * language service GUID and the undo manager. Because it derives from IUnknown only, each member
 * maps to a native vtable slot in declaration order. For that reason unused slots are filled with
 * reserved methods rather than left out.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;

namespace DevExpress.CodeRush.Interop.VSIP {
    [Guid("C08E5275-0D26-4DE9-8892-994024C23750"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IVsTextBuffer {
        [PreserveSig]
        int LockBuffer();
        [PreserveSig]
        int UnlockBuffer();
        [PreserveSig]
        int InitializeContent([In, MarshalAs(UnmanagedType.LPWStr)] string pszText, [In] int iLength);
        [PreserveSig]
        int GetStateFlags(out BUFFERSTATEFLAGS pdwReadOnlyFlags);
        [PreserveSig]
        int SetStateFlags([In] BUFFERSTATEFLAGS dwReadOnlyFlags);
        /// <summary>
        /// These three methods convert in both directions between a line/index pair and an absolute
        /// character position. ComAliasName tags the index as CharIndex in the type library.
        /// </summary>
        [PreserveSig]
        int GetPositionOfLine([In] int iLine, out int piPosition);
        [PreserveSig]
        int GetPositionOfLineIndex([In] int iLine, [In, ComAliasName("CharIndex")] int iIndex, out int piPosition);
        [PreserveSig]
        int GetLineIndexOfPosition([In] int iPosition, out int piLine, [ComAliasName("CharIndex")] out int piColumn);
        [PreserveSig]
        int GetLengthOfLine([In] int iLine, out int piLength);
        [PreserveSig]
        int GetLineCount(out int piLineCount);
        [PreserveSig]
        int GetSize(out int piLength);
        [PreserveSig]
        int GetLanguageServiceID(out Guid pguidLangService);
        [PreserveSig]
        int SetLanguageServiceID([In] ref Guid guidLangService);
        /// <summary>
        /// The undo manager is typed as this project's own IOleUndoManager, not the one in the
        /// imported Microsoft.VisualStudio.OLE.Interop namespace.
        /// </summary>
        [PreserveSig]
        int GetUndoManager([MarshalAs(UnmanagedType.Interface)] out DevExpress.CodeRush.Interop.OLE.IOleUndoManager ppUndoManager);

        // Reserved placeholders
        [PreserveSig]
        int Reserved1();
        [PreserveSig]
        int Reserved2();
        [PreserveSig]
        int Reserved3();
        [PreserveSig]
        int Reserved4();

        /// <summary>
        /// Reload comes after four reserved slots, so its vtable position depends on those
        /// declarations staying in place. Removing or reordering any of them would shift every
        /// later call onto the wrong native method.
        /// </summary>
        [PreserveSig]
        int Reload([In, MarshalAs(UnmanagedType.Bool)] bool fUndoable);

        [PreserveSig]
        int LockBufferEx([In] BufferLockFlags dwFlags);

        [PreserveSig]
        int UnlockBufferEx([In] BufferLockFlags dwFlags);
        
        [PreserveSig]
        int GetLastLineIndex(out int piLine, out int piIndex);
            
        // Reserved placeholders
        [PreserveSig]
        int Reserved5();
        [PreserveSig]
        int Reserved6();
        [PreserveSig]
        int Reserved7();
        [PreserveSig]
        int Reserved8();
        [PreserveSig]
        int Reserved9();
        [PreserveSig]
        int Reserved10();
    }
}
