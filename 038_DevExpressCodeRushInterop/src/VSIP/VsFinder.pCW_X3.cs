/*
 * Declares a text search object that attaches to and detaches from a text image, takes a scope,
 * options, a pattern and a position, and runs Find. Results come back as the current match, sets
 * of matched and tagged spans, and an overall state.
 */
namespace DevExpress.CodeRush.Interop.VSIP {
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[Guid("D0C79C30-C06A-11d2-936C-D714766E8B50"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsFinder {
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int AttachTextImage([MarshalAs(UnmanagedType.IUnknown)]object textImage);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int Detach();
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SetScope([MarshalAs(UnmanagedType.Interface)]IVsTextSpanSet spanScope);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int Init(vsFindOptions options, string findPattern, [MarshalAs(UnmanagedType.Bool)]bool reInit, out vsFindError result);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SetPosition(vsFindPos fp, TextAddress ta);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int Find(vsFindHow how, ref TextSpan match, out vsFindState result);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetMatch(out TextSpan match);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetMatchedSpans([MarshalAs(UnmanagedType.Interface)]out IVsTextSpanSet spans);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetTaggedSpans([MarshalAs(UnmanagedType.Interface)]out IVsTextSpanSet tags);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetState(out int found, out vsFindError result, out vsFindState state);
	}
}
