/*
 * Interop view of an info bar action item, adding a read-only Text to the text span interface.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Shell.Interop
{
	[Guid("25482DB2-7BBA-49DF-841B-55A01D067679"), ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeIdentifier]
	public interface IVsInfoBarActionItem : IVsInfoBarTextSpan
	{
		[DispId(1610678272)]
        string Text
        {
            // The value arrives as a BSTR and is marshaled to a managed string.
            [return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

    }
}
