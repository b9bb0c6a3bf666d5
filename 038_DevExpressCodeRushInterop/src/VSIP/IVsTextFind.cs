/*
 * Declares a COM text search over a range given by start and end line/index pairs and controlled
 * by TextFindMode flags. The match position comes back as an out line and column.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
namespace DevExpress.CodeRush.Interop.VSIP {
	[Guid("0BF16544-9CEC-40E1-80B1-E467E21B97FE"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
	public interface IVsTextFind {
		[PreserveSig]
		int Find([In, MarshalAs(UnmanagedType.LPWStr)] string pszText, [In] int iStartLine, [In] int iStartIndex, [In] int iEndLine, [In] int iEndIndex, [In] TextFindMode iFlags, out int piLine, out int piCol);
	}
}
