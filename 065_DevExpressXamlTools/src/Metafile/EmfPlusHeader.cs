using System;
using System.Runtime.InteropServices;

namespace DevExpress.XamlTools.Metafile {
	/// <summary>
	/// The EMF+ header record that the first EMR_GDICOMMENT of an EMF+ metafile holds after its "EMF+"
	/// identifier; Flags 1 marks a dual metafile (EMF+ records with their EMF equivalents).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct EmfPlusHeader {
		public EmfPlusParser.EmfPlusRecordType Type;
		public UInt16 Flags;
		public UInt32 Size;
		public UInt32 DataSize;
		public UInt32 Version;
		public UInt32 EmfPlusFlags;
		public UInt32 LogicalDpiX;
		public UInt32 LogicalDpiY;
	}

	internal static class EmfPlusParser {
		public enum EmfPlusRecordType : ushort { EmfPlusHeader = 0x4001, EmfPlusEndOfFile = 0x4002, EmfPlusObject = 0x4008 }
	}

	/// <summary>The kind of image an EMF+ image object holds.</summary>
	internal enum EmfPlusImageDataType : uint { ImageDataTypeUnknown = 0, ImageDataTypeBitmap = 1, ImageDataTypeMetafile = 2 }

	/// <summary>The ExtTextOut option of EMR_EXTTEXTOUT records whose text holds glyph indexes.</summary>
	internal enum TextOptions : uint { ETO_GLYPH_INDEX = 0x10 }
}
