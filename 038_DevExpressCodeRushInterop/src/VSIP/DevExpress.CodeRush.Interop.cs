/*
 * COM interface declarations for editor services: typed enumerators over strings, GUIDs, buffers,
 * views, regions and markers, plus file-change callbacks and the find/replace contract between a
 * find target and its helper. Each interface derives only from IUnknown, so the runtime lays out
 * vtable slots in declaration order and the native side must match that order exactly. Every
 * method carries PreserveSig, so an HRESULT comes back as a plain int instead of being turned into
 * an exception, and callers must check it themselves.
 */
using System;
using System.Runtime.InteropServices;

using DevExpress.CodeRush.Interop.VSIP;


namespace DevExpress.CodeRush.Interop.VSIP {
	/// <summary>
	/// The Guid is the IID the native side asks for in QueryInterface. ComVisible lets managed
	/// classes that implement the interface be handed to native callers.
	/// </summary>
	[Guid("e82466ca-cf0e-4653-9e76-4d4c6c548da2")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComVisible(true)]
	public interface IVsDynamicTabProvider {
		[PreserveSig]
		int GetTabStopElements([MarshalAs(UnmanagedType.Interface)] IVsTextBuffer buffer, int line, out int count);

		[PreserveSig]
		int GetTabStop([MarshalAs(UnmanagedType.Interface)] IVsTextBuffer buffer, int line, out TabStop tabStop);

	}

	/// <summary>
	/// The two methods have identical signatures, so only their slot order tells them apart;
	/// swapping their declarations would call the other one.
	/// </summary>
	[Guid("714fff37-5cdc-424a-bcb4-ca50800524f1")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComVisible(true)]
	public interface IVsEditorGoBackLocations {
		[PreserveSig]
		int SetNonMergeableGoBackLocation([MarshalAs(UnmanagedType.Bool)] bool curentCaretPos, int baseLine, int baseColumn);

		[PreserveSig]
		int SetMergeableGoBackLocation([MarshalAs(UnmanagedType.Bool)] bool curentCaretPos, int baseLine, int baseColumn);

	}

	[Guid("a0a9c2b0-95a3-4819-ada3-5bd9756bbd36")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComVisible(true)]
	public interface IVsEnumBSTR {
		/// <summary>
		/// The caller allocates rgelt with room for at least celt items, and SizeParamIndex = 0
		/// ties the marshalled length to celt. Under the usual COM enumerator rule, asking for 10
		/// strings when 3 remain fills 3, sets pceltFetched to 3 and returns S_FALSE (1), which
		/// PreserveSig passes back as the int 1.
		/// </summary>
		[PreserveSig]
		int Next([In] uint celt, [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.BStr, SizeParamIndex = 0)] string[] rgelt, out uint pceltFetched);

		[PreserveSig]
		int Skip([In] uint celt);

		[PreserveSig]
		int Reset();

		[PreserveSig]
		int Clone([MarshalAs(UnmanagedType.Interface)] out IVsEnumBSTR ppenum);

		[PreserveSig]
		int GetCount(out uint pceltCount);

	}

	[Guid("9ad7ec03-4157-45b4-a999-403d6db94578")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComVisible(true)]
	public interface IVsEnumDebugName {
		[PreserveSig]
		int Next([In] uint celt, [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Interface, SizeParamIndex = 0)] IVsDebugName[] rgelt, out uint pceltFetched);

		[PreserveSig]
		int Skip([In] uint celt);

		[PreserveSig]
		int Reset();

		[PreserveSig]
		int Clone([MarshalAs(UnmanagedType.Interface)] out IVsEnumDebugName ppenum);

		[PreserveSig]
		int GetCount(out uint pceltCount);

	}

	[Guid("c7a919cc-79c5-43d7-9b1e-b22e459f6557")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComVisible(true)]
	public interface IVsEnumGUID {
		/// <summary>
		/// Guid is blittable, so no ArraySubType is needed here; only the element count comes from
		/// celt.
		/// </summary>
		[PreserveSig]
		int Next([In] uint celt, [Out] [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] Guid[] rgelt, out uint pceltFetched);

		[PreserveSig]
		int Skip([In] uint celt);

		[PreserveSig]
		int Reset();

		[PreserveSig]
		int Clone([MarshalAs(UnmanagedType.Interface)] out IVsEnumGUID ppenum);

		[PreserveSig]
		int GetCount(out uint pceltCount);

	}

	[Guid("681b0fff-30b4-4578-a911-b67fb049dafa")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComVisible(true)]
	public interface IVsEnumHiddenRegions {
		/// <summary>
		/// Reset is declared first here, unlike IVsEnumBSTR, so it occupies the first slot after
		/// the IUnknown methods; reordering these members would shift every call.
		/// </summary>
		[PreserveSig]
		int Reset();

		[PreserveSig]
		int Next([In] uint cEl, [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Interface, SizeParamIndex = 0)] IVsHiddenRegion[] ppOut, out uint pcElFetched);

		[PreserveSig]
		int GetCount(out uint pcRegions);

	}

	[Guid("b9040f95-dadb-443a-a3c3-1c442f1bda72")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComVisible(true)]
	public interface IVsEnumIndependentViews {
		/// <summary>
		/// Elements come back as raw IUnknown objects, so the caller must cast each one to the
		/// interface it needs.
		/// </summary>
		[PreserveSig]
		int Next([In] uint celt, [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.IUnknown, SizeParamIndex = 0)] object[] rgelt, out uint pceltFetched);

		[PreserveSig]
		int Reset();

		[PreserveSig]
		int GetCount(out uint pCount);
	}

	[Guid("8f591607-2a26-4a9d-a6c5-147c2e51e895")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComVisible(true)]
	public interface IVsEnumLayerMarkers {
		[PreserveSig]
		int Reset();

		/// <summary>
		/// Next yields one marker per call through an out parameter, with no batch size, so callers
		/// loop and test the returned code each time.
		/// </summary>
		[PreserveSig]
		int Next([MarshalAs(UnmanagedType.Interface)] out IVsTextLayerMarker ppRetval);

		[PreserveSig]
		int GetCount(out int pcMarkers);

	}

	[Guid("35e981f1-77ef-4343-aaa1-8741f38627a2")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComVisible(true)]
	public interface IVsEnumLineMarkers {
		[PreserveSig]
		int Reset();

		/// <summary>
		/// Unlike the layer and stream marker enumerators, the element arrives as a plain IUnknown
		/// object that the caller must cast.
		/// </summary>
		[PreserveSig]
		int Next([MarshalAs(UnmanagedType.IUnknown)] out object ppRetval);

		[PreserveSig]
		int GetCount(out int pcMarkers);

	}

	[Guid("06e27359-6fee-4ccc-9e8b-afc20c0f662a")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComVisible(true)]
	public interface IVsEnumStreamMarkers {
		[PreserveSig]
		int Reset();

		[PreserveSig]
		int Next([MarshalAs(UnmanagedType.Interface)] out IVsTextStreamMarker ppRetval);

		[PreserveSig]
		int GetCount(out int pcMarkers);

	}

	[Guid("67d9795e-cea4-45ff-a3da-055cf78f139a")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComVisible(true)]
	public interface IVsEnumSyntheticRegions {
		[PreserveSig]
		int Reset();

		[PreserveSig]
		int Next([In] uint cEl, [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Interface, SizeParamIndex = 0)] IVsSyntheticRegion[] ppOut, out uint pcElFetched);

		[PreserveSig]
		int GetCount(out uint pcRegions);

	}

	[Guid("74bbee88-ab6e-4276-9bd2-27f566b8bbaf")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComVisible(true)]
	public interface IVsEnumTextBuffers {
		[PreserveSig]
		int Next([In] uint celt, [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Interface, SizeParamIndex = 0)] IVsTextBuffer[] rgelt, out uint pceltFetched);

		[PreserveSig]
		int Skip([In] uint celt);

		[PreserveSig]
		int Reset();

		[PreserveSig]
		int Clone([MarshalAs(UnmanagedType.Interface)] out IVsEnumTextBuffers ppenum);
	}

	[Guid("db685578-e6d4-4d5e-b714-fa344a509abf")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComVisible(true)]
	public interface IVsEnumTextViews {
		[PreserveSig]
		int Next([In] uint celt, [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Interface, SizeParamIndex = 0)] IVsTextView[] rgelt, out uint pceltFetched);

		[PreserveSig]
		int Reset();
		
		[PreserveSig]
		int GetCount(out uint pCount);
	}

	[Guid("7B32BDF9-89D3-4574-B6AC-F2EEE9DEAB18")] // IID_IVsFileBackup
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComVisible(true)]
	public interface IVsFileBackup {
		/// <summary>
		/// With no MarshalAs attribute, a string parameter on a COM interface is marshalled as a
		/// BSTR.
		/// </summary>
		[PreserveSig]
		int BackupFile(string fileName);

		[PreserveSig]
		int IsBackupFileObsolete([MarshalAs(UnmanagedType.Bool)] out bool obsolete);
	}

	[Guid("f04c8816-7f77-450d-9527-14d0b93da159")]	// IID_IVsFileChangeEvents
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComVisible(true)]
	public interface IVsFileChangeEvents {
		/// <summary>
		/// Both arrays are sized by cChanges and are parallel, so rgpszFile[i] is the path and
		/// rggrfChange[i] holds its change flags. For example, cChanges = 2 marshals exactly two
		/// paths and two flag values.
		/// </summary>
		[PreserveSig]
		int FilesChanged([In] uint cChanges, 
			[In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 0)] string[] rgpszFile, 
			[In] [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] VSFILECHANGEFLAGS[] rggrfChange);

		/// <summary>
		/// The directory path travels as a null-terminated UTF-16 string rather than a BSTR.
		/// </summary>
		[PreserveSig]
		int DirectoryChanged([In] [MarshalAs(UnmanagedType.LPWStr)] string pszDirectory);
	}

	[Guid("ce62717c-797d-445f-bc89-1d02c54ccf96")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComVisible(true)]
	public interface IVsFinalTextChangeCommitEvents {
		/// <summary>
		/// PreserveSig on a void method means no HRESULT is returned to or checked by managed code.
		/// The span is passed as a pointer to the structure.
		/// </summary>
		[PreserveSig]
		void OnChangesCommitted(vsChangeCommitGestureFlags flags, ref TextSpan changed);
	}

	[Guid("bb02e777-ec3e-479f-980e-8e36b9617dca")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComVisible(true)]
	public interface IVsFindHelper {
		/// <summary>
		/// The helper runs one search over the given text. The unmarked strings travel as BSTRs,
		/// found is a 4-byte BOOL, and foundIndex and foundLength locate the match within text.
		/// </summary>
		[PreserveSig]
		int FindInText(string find, string replace, vsFindOptions findOptions, vsFindBufferFlags bufferFlags, int textSize, string text, out int foundIndex, out int foundLength, out string replaceText, [MarshalAs(UnmanagedType.Bool)] out bool found);
	}

	[Guid("0FE9496A-129C-40EE-99D8-7705A6283518")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComVisible(true)]
	public interface IVsFindScope {
		[PreserveSig]
		int GetUIName(out string name);

		[PreserveSig]
		int GetQuery(out string baseDirectory, out string query);

		/// <summary>
		/// IEnumString is named by its full namespace so that this OLE declaration is the one
		/// bound.
		/// </summary>
		[PreserveSig]
		int EnumFilenames([MarshalAs(UnmanagedType.Interface)] out DevExpress.CodeRush.Interop.OLE.IEnumString stringEnum);

		[PreserveSig]
		int EnumFindTargets([MarshalAs(UnmanagedType.Interface)] out IEnumFindTargets targetEnum);

	}

	[Guid("DE89D360-C06A-11d2-936C-D714766E8B50")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComVisible(true)]
	public interface IVsFindTarget {
		[PreserveSig]
		int GetCapabilities([MarshalAs(UnmanagedType.Bool)] out bool image, out vsFindOptions options);

		/// <summary>
		/// An out object with no MarshalAs attribute is marshalled as a VARIANT, so the caller
		/// receives whatever type the target stores for that property.
		/// </summary>
		[PreserveSig]
		int GetProperty(vsFindTargetPropId propId, out object value);

		[PreserveSig]
		int GetSearchImage(vsFindOptions options, [MarshalAs(UnmanagedType.Interface)] out IVsTextSpanSet spans, [MarshalAs(UnmanagedType.Interface)] out IVsTextImage textImage);

		/// <summary>
		/// The helper parameter lets the target hand text matching back to an IVsFindHelper
		/// implementation; the outcome comes back in result, separately from the HRESULT.
		/// </summary>
		[PreserveSig]
		int Find(string search, vsFindOptions options, [MarshalAs(UnmanagedType.Bool)] bool resetStartPoint, [MarshalAs(UnmanagedType.Interface)] IVsFindHelper helper, out vsFindResult result);

		[PreserveSig]
		int Replace(string search, string replace, vsFindOptions options, [MarshalAs(UnmanagedType.Bool)] bool resetStartPoint, [MarshalAs(UnmanagedType.Interface)] IVsFindHelper helper, out vsFindResult result);

		/// <summary>
		/// No SizeParamIndex is given, so the managed length of the caller's array sets how many
		/// RECT values are copied back.
		/// </summary>
		[PreserveSig]
		int GetMatchRect([Out] [MarshalAs(UnmanagedType.LPArray)] RECT[] prc);

		[PreserveSig]
		int NavigateTo(ref TextSpan span);

		[PreserveSig]
		int GetCurrentSpan(out TextSpan span);

		/// <summary>
		/// SetFindState and GetFindState move the same opaque state object. UnmanagedType.Interface
		/// on an object parameter behaves like UnmanagedType.IUnknown, so both directions use a
		/// bare IUnknown pointer.
		/// </summary>
		[PreserveSig]
		int SetFindState([MarshalAs(UnmanagedType.IUnknown)] object unk);

		[PreserveSig]
		int GetFindState([MarshalAs(UnmanagedType.Interface)] out object unk);

		[PreserveSig]
		int NotifyFindTarget(vsFindTargetNotify notification);

		[PreserveSig]
		int MarkSpan(ref TextSpan span);

	}
}
