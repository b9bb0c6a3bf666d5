/*
 * Lets a marker type report its default visual style, colors, line style, font flags, behavior and
 * priority through out parameters, and draw its own glyph.
 */
namespace DevExpress.CodeRush.Interop.VSIP {

	using System;
	using System.Runtime;
	using System.Runtime.InteropServices;

	/// <summary>
	/// IVsPackageDefinedTextMarkerType
	/// </summary>
	[ComVisible(true), Guid("C70F1528-1A66-403F-AD42-F60F9D413E05"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsPackageDefinedTextMarkerType {
		[PreserveSig()]
		int GetVisualStyle(out MARKERVISUAL pdwVisualFlags);
		[PreserveSig()]
		int GetDefaultColors(out COLORINDEX piForeground, out COLORINDEX piBackground);
		[PreserveSig()]
		int GetDefaultLineStyle(out COLORINDEX piLineColor, out LINESTYLE piLineIndex);
		[PreserveSig()]
		int GetDefaultFontFlags(out FONTFLAGS pdwFontFlags);
		/// <summary>
		/// hdc and pRect are raw IntPtr values that the marshaler passes through unchanged, and
		/// iLineHeight travels beside them.
		/// </summary>
		[PreserveSig()]
		int DrawGlyphWithColors([In] IntPtr hdc, [In] IntPtr pRect, [In] int iMarkerType, [In, MarshalAs(UnmanagedType.Interface)] IVsTextMarkerColorSet pMarkerColors, [In] GLYPHDRAWFLAGS dwGlyphDrawFlags, [In] int iLineHeight);
		[PreserveSig()]
		int GetBehaviorFlags(out MARKERBEHAVIORFLAGS pdwFlags);
		[PreserveSig()]
		int GetPriorityIndex(out int piPriorityIndex);
	}
}
