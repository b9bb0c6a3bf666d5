namespace DevExpress.CodeRush.Interop.EnvDTE {
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The IDE's automation object, declared so that its calls return their HRESULT instead of
	/// throwing. Only the slots the core calls are named; _VtblGap keeps the others' places.
	/// </summary>
	[ComImport, Guid("04A72314-32E9-48E2-9B87-A63603454F3E"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface DTE {
		void _VtblGap1_5();
		[PreserveSig]
		int Events([MarshalAs(UnmanagedType.Interface)] out Events events);
	}

	/// <summary>
	/// The IDE's event sources; GetObject fails for a name no installed package provides.
	/// </summary>
	[ComImport, Guid("134170F8-93B1-42DD-9F89-A2AC7010BA07"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface Events {
		void _VtblGap1_15();
		[PreserveSig]
		int GetObject([MarshalAs(UnmanagedType.BStr)] string name, [MarshalAs(UnmanagedType.IDispatch)] out object obj);
	}
}
