/*
 * Declares a dual interface for driving a help viewer: showing the contents, index and search
 * panes; displaying topics by file and id, URL or keyword; stepping between topics; syncing;
 * filtering; and reaching session objects. Because the interface is dual, each member can be
 * reached through its vtable slot in declaration order, or late-bound through IDispatch by its
 * DispId. PreserveSig keeps every result as an int HRESULT.
 */
namespace DevExpress.CodeRush.Interop.VSIP {
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[Guid("4A791148-19E4-11d3-B86B-00C04F79F802"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IVsHelp {
		[DispId(1), MethodImpl(MethodImplOptions.PreserveSig)]
		int Contents();
		[DispId(2), MethodImpl(MethodImplOptions.PreserveSig)]
		int Index();
		[DispId(3), MethodImpl(MethodImplOptions.PreserveSig)]
		int Search();
		[DispId(4), MethodImpl(MethodImplOptions.PreserveSig)]
		int IndexResults();
		[DispId(5), MethodImpl(MethodImplOptions.PreserveSig)]
		int SearchResults();
		[DispId(6), MethodImpl(MethodImplOptions.PreserveSig)]
		int DisplayTopicFromId([In, MarshalAs(UnmanagedType.BStr)]string bstrFile, [In]int Id);
		[DispId(7), MethodImpl(MethodImplOptions.PreserveSig)]
		int DisplayTopicFromURL([In, MarshalAs(UnmanagedType.BStr)]string pszURL);
		[DispId(8), MethodImpl(MethodImplOptions.PreserveSig)]
		int DisplayTopicFromURLEx([In, MarshalAs(UnmanagedType.BStr)]string pszURL, [In, MarshalAs(UnmanagedType.Interface)]object pIVsHelpTopicShowEvents);
		[DispId(9), MethodImpl(MethodImplOptions.PreserveSig)]
		int DisplayTopicFromKeyword([In, MarshalAs(UnmanagedType.BStr)]string pszKeyword);
		[DispId(10), MethodImpl(MethodImplOptions.PreserveSig)]
		int DisplayTopicFromF1Keyword([In, MarshalAs(UnmanagedType.BStr)]string pszKeyword);
		[DispId(11), MethodImpl(MethodImplOptions.PreserveSig)]
		int DisplayTopicFrom_OLD_Help([In, MarshalAs(UnmanagedType.BStr)]string bstrFile, [In]int Id);
		[DispId(12), MethodImpl(MethodImplOptions.PreserveSig)]
		int SyncContents([In, MarshalAs(UnmanagedType.BStr)]string bstrURL);
		[DispId(13), MethodImpl(MethodImplOptions.PreserveSig)]
		int CanSyncContents([In, MarshalAs(UnmanagedType.BStr)]string bstrURL);
		[DispId(14), MethodImpl(MethodImplOptions.PreserveSig)]
		int GetNextTopic([In, MarshalAs(UnmanagedType.BStr)]string bstrURL, [Out, MarshalAs(UnmanagedType.BStr)]out string pbstrNext);
		[DispId(15), MethodImpl(MethodImplOptions.PreserveSig)]
		int GetPrevTopic([In, MarshalAs(UnmanagedType.BStr)]string bstrURL, [Out, MarshalAs(UnmanagedType.BStr)]out string pbstrPrev);
		[DispId(16), MethodImpl(MethodImplOptions.PreserveSig)]
		int FilterUI();
		[DispId(17), MethodImpl(MethodImplOptions.PreserveSig)]
		int CanShowFilterUI();
		[DispId(18), MethodImpl(MethodImplOptions.PreserveSig)]
		int Close();
		[DispId(19), MethodImpl(MethodImplOptions.PreserveSig)]
		int SyncIndex([In, MarshalAs(UnmanagedType.BStr)]string bstrKeyword, [In, MarshalAs(UnmanagedType.Bool)]bool fShow);
		[DispId(20), MethodImpl(MethodImplOptions.PreserveSig)]
		int SetCollection([In, MarshalAs(UnmanagedType.BStr)]string bstrCollection, [In, MarshalAs(UnmanagedType.BStr)]string bstrFilter);
		[DispId(21), MethodImpl(MethodImplOptions.PreserveSig)]
		int Collection([Out, MarshalAs(UnmanagedType.BStr)]out string pbstrCollection);
		/// <summary>
		/// This method and the next share DispId 22. Through IDispatch they act as the get and put
		/// halves of one property; through the vtable they fill two consecutive slots that must
		/// stay in this order.
		/// </summary>
		[DispId(22), MethodImpl(MethodImplOptions.PreserveSig)]
		int Filter([Out, MarshalAs(UnmanagedType.BStr)]out string pbstrFilter);
		[DispId(22), MethodImpl(MethodImplOptions.PreserveSig)]
		int Filter([In, MarshalAs(UnmanagedType.BStr)]string bstrFilter);
		[DispId(23), MethodImpl(MethodImplOptions.PreserveSig)]
		int FilterQuery([Out, MarshalAs(UnmanagedType.BStr)]out string pbstrFilterQuery);
		/// <summary>
		/// This pair shares DispId 24 in the same way: the out form reads the owner and the in form
		/// sets it.
		/// </summary>
		[DispId(24), MethodImpl(MethodImplOptions.PreserveSig)]
		int HelpOwner([Out, MarshalAs(UnmanagedType.Interface)]out object ppObj);
		[DispId(24), MethodImpl(MethodImplOptions.PreserveSig)]
		int HelpOwner([In, MarshalAs(UnmanagedType.Interface)]object pObj);
		/// <summary>
		/// HxSession, Help and GetObject each return an IDispatch pointer wrapped as object, so its
		/// members are reached late-bound unless the caller casts it to a known interface.
		/// </summary>
		[DispId(25), MethodImpl(MethodImplOptions.PreserveSig)]
		int HxSession([Out, MarshalAs(UnmanagedType.IDispatch)]out object ppObj);
		[DispId(26), MethodImpl(MethodImplOptions.PreserveSig)]
		int Help([Out, MarshalAs(UnmanagedType.IDispatch)]out object ppObj);
		[DispId(27), MethodImpl(MethodImplOptions.PreserveSig)]
		int GetObject([In, MarshalAs(UnmanagedType.BStr)]string bstrMoniker, [In, MarshalAs(UnmanagedType.BStr)]string bstrOptions, [Out, MarshalAs(UnmanagedType.IDispatch)]out object ppDisp);
	}
}
