namespace DevExpress.CodeRush.Win32 {
	using System;
	using System.Drawing;
	using System.Runtime.InteropServices;

	/// <summary>
	/// OLE pictures (IPictureDisp) made from bitmaps, as command-bar buttons take their faces.
	/// </summary>
	public static partial class NativeMethods {
		[StructLayout(LayoutKind.Sequential)]
		class PICTDESCbitmap {
			public int cbSizeOfStruct = Marshal.SizeOf(typeof(PICTDESCbitmap));
			public int picType = 1; // PICTYPE_BITMAP
			public IntPtr hbitmap;
			public IntPtr hpal;
			public int unused;
		}

		[DllImport("oleaut32.dll", EntryPoint = "OleCreatePictureIndirect", PreserveSig = false)]
		static extern void OleCreatePictureIndirectCore(PICTDESCbitmap pictdesc, ref Guid iid, bool fOwn, [MarshalAs(UnmanagedType.Interface)] out object picture);

		/// <summary>
		/// An OLE picture of the bitmap that owns a copy of its handle.
		/// </summary>
		public static object OleCreatePictureIndirect(Bitmap bitmap) {
			if (bitmap == null)
				throw new ArgumentNullException("bitmap");
			PICTDESCbitmap description = new PICTDESCbitmap();
			description.hbitmap = bitmap.GetHbitmap();
			Guid iidPictureDisp = new Guid("7BF80981-BF32-101A-8BBB-00AA00300CAB");
			object picture;
			OleCreatePictureIndirectCore(description, ref iidPictureDisp, true, out picture);
			return picture;
		}
	}
}
