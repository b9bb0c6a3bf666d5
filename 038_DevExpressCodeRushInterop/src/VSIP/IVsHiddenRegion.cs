/*
 * Declares a region of a text buffer whose type, behavior, state, banner, span and client integer
 * can be read, and in most cases changed. It also offers invalidation, a validity check and a link
 * back to the underlying buffer.
 */
namespace DevExpress.CodeRush.Interop.VSIP {
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[Guid("41E57382-63F9-48E6-9DBD-163D2B14D41B"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsHiddenRegion {
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetType(out HIDDEN_REGION_TYPE piHiddenRegionType);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetBehavior(out HIDDEN_REGION_BEHAVIOR pdwBehavior);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetState(out HIDDEN_REGION_STATE dwState);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SetState([In]HIDDEN_REGION_STATE dwState, [In]CHANGE_HIDDEN_REGION_FLAGS dwUpdate);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetBanner([MarshalAs(UnmanagedType.BStr)]out string pbstrBanner);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SetBanner([In, MarshalAs(UnmanagedType.LPWStr)]string pszBanner);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetSpan(out TextSpan pSpan);
		/// <summary>
		/// The span is passed by pointer, but it is marked In only, so edits made by the callee are
		/// not copied back.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SetSpan([In]ref TextSpan pSpan);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetClientData(out int pdwData);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SetClientData(int dwData);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int Invalidate(CHANGE_HIDDEN_REGION_FLAGS dwUpdate);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int IsValid();
		/// <summary>
		/// The buffer comes back typed, wrapped as IVsTextLines.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetBaseBuffer([MarshalAs(UnmanagedType.Interface)]out IVsTextLines ppBuffer);
	}
}
