namespace DevExpress.CodeRush.Interop.VSIP {
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The editor's font and colour preferences as the text manager fills them in. The GUIDs are
	/// passed by pointer: the caller allocates them and keeps them alive during the call.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct FONTCOLORPREFERENCES {
		public IntPtr pColorTable;
		public IntPtr hRegularViewFont;
		public IntPtr hBoldViewFont;
		public IntPtr pguidFontCategory;
		public IntPtr pguidColorService;

		/// <summary>Writes the colour service's GUID into the buffer pguidColorService points at.</summary>
		public void SetColorService(Guid colorService) {
			Marshal.StructureToPtr(colorService, pguidColorService, false);
		}
	}
}
