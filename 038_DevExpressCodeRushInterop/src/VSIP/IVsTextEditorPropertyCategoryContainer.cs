/*
 * Declares a COM lookup from a category GUID, passed by reference, to the
 * IVsTextEditorPropertyContainer holding that category's properties.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace DevExpress.CodeRush.Interop.VSIP {
	[Guid("A6078038-D578-4F32-B9B2-C83E1726454D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
	public interface IVsTextEditorPropertyCategoryContainer {
		[PreserveSig]
		int GetPropertyCategory(ref Guid category, [MarshalAs(UnmanagedType.Interface)] out IVsTextEditorPropertyContainer properties);
	}
}
