/*
 * Declares a COM interface that works on IVsTextImage objects: it computes replacement text for a
 * match, loads or saves a text image from a file or a memory block, and detects a text format.
 * Because of PreserveSig, every method returns its HRESULT as an int and gives its results through
 * out parameters. Each load, save or detect call takes a vsTextFileFormat in and reports one back
 * through formatOut.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Interop.VSIP
{
	// Provides basic replacement for a match in a string
	[ComVisible(true), 
	Guid("C5557BAA-B685-46dc-AF46-C16BFDE8FAB7"), 
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsTextImageUtilities
	{
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetReplaceText(vsFindOptions options, string replace,
			[MarshalAs(UnmanagedType.Interface)]IVsTextImage text, ref TextSpan match,
			[MarshalAs(UnmanagedType.Interface)]IVsTextSpanSet tags, out string computedText);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int LoadTextFile(string fileName, vsTextFileFormat formatIn, out vsTextFileFormat formatOut, out string text);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int LoadTextImageFromFile(string fileName,
			[MarshalAs(UnmanagedType.Interface)]IVsTextImage image, vsTextFileFormat formatIn, out vsTextFileFormat formatOut);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SaveTextImageToFile(string fileName,
			[MarshalAs(UnmanagedType.Interface)]IVsTextImage image, vsTextFileFormat formatIn, out vsTextFileFormat formatOut);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetTextFormat(vsTextFileFormat formatIn, int dataSize, nint data, out vsTextFileFormat formatOut);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int LoadTextImageFromMemory([MarshalAs(UnmanagedType.Interface)]IVsTextImage image,
			vsTextFileFormat formatIn, int dataSize, nint data, out vsTextFileFormat formatOut);
		/// <summary>
		/// data points to a caller-owned block whose size is dataSize, and written reports how much
		/// of that block the save used.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SaveTextImageToMemory([MarshalAs(UnmanagedType.Interface)]IVsTextImage image, vsTextFileFormat formatIn,
			int dataSize, nint data, out int written, out vsTextFileFormat formatOut);
	}
}
