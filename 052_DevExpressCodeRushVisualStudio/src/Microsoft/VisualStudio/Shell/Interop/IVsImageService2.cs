/*
 * Interop declaration extending the image service with a lookup of an image moniker by file name.
 */
using Microsoft.VisualStudio.Imaging.Interop;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Shell.Interop
{
	[ComImport, Guid("676CE47B-7375-4D53-B0BC-EF9322A2AE62"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsImageService2 : IVsImageService
	{
        /// <summary>
        /// Without PreserveSig, a failing HRESULT from this call is thrown as an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        ImageMoniker GetImageMonikerForFile([In, MarshalAs(UnmanagedType.LPWStr)] string filename);

	}
}
