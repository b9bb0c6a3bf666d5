/*
 * Describes method overloads and their parameters by index through COM; because of PreserveSig,
 * counts, indices and text come back as direct return values rather than through HRESULTs.
 */
namespace DevExpress.CodeRush.Interop.VSIP {

	using System;
	using System.Runtime;
	using System.Runtime.InteropServices;


	/// <summary>
	/// IVsMethodData
	/// </summary>
	[ComVisible(true), Guid("69D2811C-682C-4290-B92E-5DFB823DF24C"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsMethodData {
		[PreserveSig()]
		int GetOverloadCount();
		/// <summary>
		/// The string itself is the native return value, so no HRESULT is checked and no exception
		/// is raised here on failure.
		/// </summary>
		[PreserveSig()]
		string GetMethodText(int method, vsMethodTextType type);
		[PreserveSig()]
		int GetParameterCount(int method);
		[PreserveSig()]
		string GetParameterText(int method, int parameter, vsParameterTextType type);
		[PreserveSig()]
		int GetCurrentParameter(int method);
		[PreserveSig()]
		int GetContextStream(out int position, out int length);
		/// <summary>
		/// With PreserveSig on a void method, the native method is declared to return nothing at
		/// all.
		/// </summary>
		[PreserveSig()]
		void OnDismiss();
		[PreserveSig()]
		int GetCurMethod();
		[PreserveSig()]
		void UpdateView();
		[PreserveSig()]
		int NextMethod();
		[PreserveSig()]
		int PrevMethod();
	}
}
