using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Interop.VSIP
{
	// This interface is implemented by Visual Studio. The Visual Studio text editor
	// creates one instance of this interface for each standard text window. The
	// IVsTextLayer interface provides methods that deal directly with parts of 
	// the text buffer. It also provides methods that map between positions in 
	// different layers. Use the IVsTextImage interface to retrieve the text in a 
	// manner independent of the number of layers.

	// There are two layers of markers: there is always a non-removable layer and there
	// is often also a removable layer. The removable layers are:
	//   popular marker types	drawn in the margin(ex. bookmarks, breakpoints)
	//   popular annotations	drawn either in the margin, over the text, or on a line
	//   custom						does not interact with the editor's drawing code or margins
	//   application (undoable)		if read-only,  this is like like custom, else most like normal text 
	//
	// the non-removable layers are:
	//   hidden tags			these markers typically correlate with the removable 
	//							layers but are not removable themselves
	//   hidden color spans		not visible

	// Implements:  IVsTextLayer
	[ComVisible(true), 
	Guid("0E145D3F-BEFC-4FD9-8714-B01AE89F4396"), 
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsTextLayer
	{
		/// <summary>
		/// The output parameters are raw pointers rather than out ints, so the caller must supply
		/// writable memory for a line and a character index.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int LocalLineIndexToBase([In]int iLocalLine, [In, ComAliasName("CharIndex")] int iLocalIndex,
			[Out]nint piBaseLine, [Out, ComAliasName("CharIndex")] nint piBaseIndex);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int BaseLineIndexToLocal([In]int iBaseLine, [In, ComAliasName("CharIndex")] int iBaseIndex,
			[Out]nint piLocalLine, [Out, ComAliasName("CharIndex")] nint piLocalIndex);
		/// <summary>
		/// pTargetLayer must be a layer beneath this one; the position is mapped down through each
		/// layer in between.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int LocalLineIndexToDeeperLayer([In, MarshalAs(UnmanagedType.Interface)]IVsTextLayer pTargetLayer,
			[In]int iLocalLine, [In, ComAliasName("CharIndex")] int iLocalIndex,
			[Out]nint piTargetLine, [Out, ComAliasName("CharIndex")] nint piTargetIndex);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int DeeperLayerLineIndexToLocal([In]DeeperLayerLineIndexToLocalFlags dwFlags, [In, MarshalAs(UnmanagedType.Interface)]IVsTextLayer pTargetLayer,
			[In]int iLayerLine, [In, ComAliasName("CharIndex")] int iLayerIndex,
			[Out]nint piLocalLine, [Out, ComAliasName("CharIndex")] nint piLocalIndex);
		/// <summary>
		/// The base buffer is the innermost text buffer, under all layers.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetBaseBuffer([MarshalAs(UnmanagedType.Interface)]out IVsTextLines ppiBuf);
		/// <summary>
		/// Each LockBufferEx must be matched by an UnlockBufferEx with the same flags.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int LockBufferEx([In] BufferLockFlags dwFlags);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int UnlockBufferEx([In] BufferLockFlags dwFlags);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetLengthOfLine([In]int iLine, out int piLength);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetLineCount(out int piLineCount);
		/// <summary>
		/// Gives the line and character index just past the final character, which is the end
		/// position of the whole layer.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetLastLineIndex(out int piLine, out int piIndex);
		/// <summary>
		/// Marker data fetched here must be handed back through ReleaseMarkerData.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetMarkerData([In]int iTopLine, [In]int iBottomLine, [Out]nint pMarkerData);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int ReleaseMarkerData([In]nint pMarkerData);
		/// <summary>
		/// pMarkerData may come from GetMarkerData; the line data filled in must be freed with
		/// ReleaseLineDataEx.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetLineDataEx([In]GLDE_FLAGS dwFlags, [In]int iLine, [In]int iStartIndex, [In]int iEndIndex, [Out]nint pLineData, [In]
		nint pMarkerData);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int ReleaseLineDataEx([In]nint pLineData);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetLineText([In]int iStartLine, [In, ComAliasName("CharIndex")] int iStartIndex, [In]int iEndLine,
			[In, ComAliasName("CharIndex")] int iEndIndex, [MarshalAs(UnmanagedType.BStr)]out string pbstrBuf);
		/// <summary>
		/// pcchBuf is in and out: on entry it is the capacity of pszBuf in characters, and on
		/// return it is the count actually copied.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int CopyLineText([In]int iStartLine, [In, ComAliasName("CharIndex")] int iStartIndex,
			[In]int iEndLine, [In, ComAliasName("CharIndex")] int iEndIndex, [In, Out, MarshalAs(UnmanagedType.LPWStr)]System.Text.StringBuilder pszBuf,
			[In, Out]ref int pcchBuf);
		/// <summary>
		/// iNewLen is the character length of pszText; pChangedSpan receives the span of the
		/// inserted text.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int ReplaceLines([In]int iStartLine, [In, ComAliasName("CharIndex")] int iStartIndex,
			[In]int iEndLine, [In, ComAliasName("CharIndex")] int iEndIndex, [In, MarshalAs(UnmanagedType.LPWStr)]string pszText,
			[In]int iNewLen, out TextSpan pChangedSpan);
		/// <summary>
		/// Takes the same span and length as ReplaceLines, so it can be called first to ask whether
		/// the edit would be allowed.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int CanReplaceLines([In]int iStartLine, [In, ComAliasName("CharIndex")] int iStartIndex,
			[In]int iEndLine, [In, ComAliasName("CharIndex")] int iEndIndex, [In]int iNewLen);
		/// <summary>
		/// A tracking point keeps its place in the text as edits happen around it.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int CreateTrackingPoint([In]int iLine, [In, ComAliasName("CharIndex")] int iIndex, [MarshalAs(UnmanagedType.Interface)]out IVsTextTrackingPoint ppMarker);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int EnumLayerMarkers([In]int iStartLine, [In, ComAliasName("CharIndex")] int iStartIndex,
			[In]int iEndLine, [In, ComAliasName("CharIndex")] int iEndIndex, [In]int iMarkerType, [In]ENUMMARKERFLAGS dwFlags,
			[MarshalAs(UnmanagedType.Interface)]out IVsEnumLayerMarkers ppEnum);
		/// <summary>
		/// Like ReplaceLines, but dwFlags controls how the replacement is done.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int ReplaceLinesEx([In]REPLACE_TEXT_FLAGS dwFlags, [In]int iStartLine,
			[In, ComAliasName("CharIndex")] int iStartIndex, [In]int iEndLine, [In, ComAliasName("CharIndex")] int iEndIndex,
			[In, MarshalAs(UnmanagedType.LPWStr)]string pszText, [In]int iNewLen, out TextSpan pChangedSpan);
		/// <summary>
		/// Maps spans in this layer to the layer where their text originates; both that layer and
		/// the mapped spans are returned.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int MapLocalSpansToTextOriginatingLayer([In]MapLocalSpanFlags flags, 
			[In][MarshalAs(UnmanagedType.Interface)]IVsEnumTextSpans pLocalSpanEnum, 
			[MarshalAs(UnmanagedType.Interface)]out IVsTextLayer ppTargetLayer, 
			[MarshalAs(UnmanagedType.Interface)]out IVsEnumTextSpans ppTargetSpanEnum);
	}

	// This interface is implemented by Visual Studio. It tells clients of the layer
	// when and how the text is changed.
	[ComVisible(true), 
	Guid("CDE3413A-AD8E-495F-A74F-760547294A6F"), 
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsTextLayerEvents
	{
		/// <summary>
		/// A mapping change comes as a pair of calls: this one, then OnMappingChangeComplete once
		/// the change is finished.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		void OnMappingChange();
		[MethodImpl(MethodImplOptions.PreserveSig)]
		void OnMappingChangeComplete();
	}

	// Interface that must be implemented by clients of text markers. VsTextMarker will
	// call methods on this interface when it wants to query the client for information
	// or notify it of user actions. Markers are owned by both a VsTextLayerMarker object
	// and a client instance so their AddRef and Release methods are not implemented.
	[ComVisible(true), 
	Guid("28C149D2-8FCB-4AB3-8584-9A2747F3F8FC"), 
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsTextLayerMarker : IVsTextMarker
	{
		/// <summary>
		/// The name GetType hides object.GetType, so a call made through the interface reaches the
		/// marker method, not the reflection one.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetType(out int piMarkerType);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SetType([In]int iMarkerType);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetVisualStyle(out MARKERVISUAL pdwFlags);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SetVisualStyle([In]MARKERVISUAL dwFlags);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int Invalidate();
		/// <summary>
		/// hdc is a native device context and pRect points to the drawing rectangle; both remain
		/// owned by the caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int DrawGlyph([In]nint hdc, [In]nint pRect);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetTipText([MarshalAs(UnmanagedType.BStr)]out string pbstrText);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int UnadviseClient();
		/// <summary>
		/// iItem picks the command; pcmdf returns its command flags.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetMarkerCommandInfo([In]int iItem, [MarshalAs(UnmanagedType.BStr)]out string pbstrText, out int pcmdf);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int ExecMarkerCommand([In]int iItem);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetBehavior(out MARKERBEHAVIORFLAGS pdwBehavior);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SetBehavior([In]MARKERBEHAVIORFLAGS dwBehavior);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetPriorityIndex(out int piPriorityIndex);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetTextLayer([MarshalAs(UnmanagedType.Interface)]out IVsTextLayer ppLayer);
		/// <summary>
		/// Moves the marker to the given span; the end position comes after the start position.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int ResetSpan([In]int iStartLine, [In]int iStartIndex, [In]int iEndLine, [In]int iEndIndex);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetCurrentSpan(out TextSpan pSpan);
		/// <summary>
		/// The result is carried in the HRESULT itself rather than in an out parameter.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int IsInvalidated();
		/// <summary>
		/// ppClient is returned as a raw IUnknown so that iid can name any interface.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int QueryClientInterface([In]ref Guid iid, [MarshalAs(UnmanagedType.IUnknown)]out object ppClient);
		/// <summary>
		/// iLineHeight allows the glyph to be scaled to the current line height.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int DrawGlyphEx([In]GLYPHDRAWFLAGS dwFlags, [In]nint hdc, [In]nint pRect, [In]int iLineHeight);
	}

	// Interface that must be implemented by clients of text line markers. VsTextLineMarker
	// will call methods on this interface when it wants to query the client for information
	// or notify it of user actions. IVsTextLineMarker supports the optimization of storing
	// line markers in a layer.
	[ComVisible(true), 
	Guid("31E2DCA7-CCFF-4E09-B433-17C739CF69AD"), 
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsTextLineMarker : IVsTextMarker
	{
		/// <summary>
		/// Shares its layout with IVsTextLayerMarker up to GetPriorityIndex; after that, the buffer
		/// and span methods belong to the line-marker form.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetType(out int piMarkerType);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SetType([In]int iMarkerType);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetVisualStyle(out MARKERVISUAL pdwFlags);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SetVisualStyle([In]MARKERVISUAL dwFlags);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int Invalidate();
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int DrawGlyph([In]nint hdc, [In]nint pRect);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetTipText([MarshalAs(UnmanagedType.BStr)]out string pbstrText);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int UnadviseClient();
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetMarkerCommandInfo([In]int iItem, [MarshalAs(UnmanagedType.BStr)]out string pbstrText, out int pcmdf);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int ExecMarkerCommand([In]int iItem);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetBehavior(out MARKERBEHAVIORFLAGS pdwBehavior);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SetBehavior([In]MARKERBEHAVIORFLAGS dwBehavior);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetPriorityIndex(out int piPriorityIndex);
		/// <summary>
		/// Returns the line buffer the marker belongs to, rather than a layer.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetLineBuffer([MarshalAs(UnmanagedType.Interface)]out IVsTextLines ppBuffer);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int ResetSpan([In]int iStartLine, [In]int iStartIndex, [In]int iEndLine, [In]int iEndIndex);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetCurrentSpan(out TextSpan span);
	}
}
