using System;
using System.Runtime.InteropServices;

namespace DevExpress.XamlTools.Common {
	/// <summary>
	/// The Win32 GDI calls the metafile reader makes (gdi32), and the enhanced metafile (EMF) records and
	/// constants it reads, laid out as the file format stores them: every record starts with its type and
	/// its size in bytes, and the reader marshals each one from the record's address.
	/// </summary>
	internal static class GdiWrapper {
		public delegate Int32 EnhMetaFileProc(IntPtr hDC, IntPtr lpHTable, IntPtr lpEMFR, Int32 nObj, IntPtr lpData);

		[DllImport("gdi32")]
		public static extern Int32 EnumEnhMetaFile(IntPtr hdc, IntPtr hemf, EnhMetaFileProc lpEnhMetaFunc, ref byte[] lpData, ref RECT lpRect);
		[DllImport("gdi32")]
		public static extern UInt32 GetEnhMetaFileHeader(IntPtr hemf, UInt32 cbBuffer, IntPtr lpemh);
		[DllImport("gdi32")]
		public static extern bool DeleteEnhMetaFile(IntPtr hemf);
		[DllImport("gdi32", CharSet = CharSet.Unicode)]
		public static extern IntPtr CopyEnhMetaFile(IntPtr hemfSrc, string lpszFile);
		[DllImport("gdi32")]
		public static extern Int32 GetDeviceCaps(IntPtr hdc, DeviceCapIndex nIndex);
		[DllImport("gdi32")]
		public static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, Int32 nWidth, Int32 nHeight);
		[DllImport("gdi32")]
		public static extern Int32 SetDIBits(IntPtr hdc, IntPtr hbmp, UInt32 uStartScan, UInt32 cScanLines, IntPtr lpvBits, IntPtr lpbmi, DibColorTableType fuColorUse);
		[DllImport("gdi32")]
		public static extern bool DeleteObject(IntPtr hObject);

		/// <summary>
		/// EMR_STRETCHDIBITS carries the same source bitmap as EMR_STRETCHBLT: the blit record that draws it.
		/// </summary>
		public static EMRSTRETCHBLT CreateStretchBlt(EMRSTRETCHDIBITS record) {
			return new EMRSTRETCHBLT {
				emr = record.emr, rclBounds = record.rclBounds,
				xDest = record.xDest, yDest = record.yDest, cxDest = record.cxDest, cyDest = record.cyDest,
				dwRop = record.dwRop, xSrc = record.xSrc, ySrc = record.ySrc, cxSrc = record.cxSrc, cySrc = record.cySrc,
				xformSrc = new XFORM { eM11 = 1, eM22 = 1 }, iUsageSrc = record.iUsageSrc,
				offBmiSrc = record.offBmiSrc, cbBmiSrc = record.cbBmiSrc, offBitsSrc = record.offBitsSrc, cbBitsSrc = record.cbBitsSrc
			};
		}

		public enum DeviceCapIndex { HorzSize = 4, VertSize = 6, HorzRes = 8, VertRes = 10 }
		public enum DibColorTableType : uint { DIB_RGB_COLORS = 0, DIB_PAL_COLORS = 1 }
		public enum BackModes { TRANSPARENT = 1, OPAQUE = 2 }
		public enum DrawModes { R2_BLACK = 1, R2_NOT = 6, R2_XORPEN = 7, R2_NOP = 11, R2_COPYPEN = 13, R2_WHITE = 16 }
		public enum PolyFillMode { Alternate = 1, Winding = 2 }
		public enum MapModes { MM_TEXT = 1, MM_LOMETRIC = 2, MM_HIMETRIC = 3, MM_LOENGLISH = 4, MM_HIENGLISH = 5, MM_TWIPS = 6, MM_ISOTROPIC = 7, MM_ANISOTROPIC = 8 }
		public enum WorldTransformModes { MWT_IDENTITY = 1, MWT_LEFTMULTIPLY = 2, MWT_RIGHTMULTIPLY = 3, MWT_SETXFORM = 4 }
		public enum RegionCombineModes { RGN_AND = 1, RGN_OR = 2, RGN_XOR = 3, RGN_DIFF = 4, RGN_COPY = 5 }
		/// <summary>Stock objects, selected by these indexes with the high bit set.</summary>
		public enum StockObject {
			WHITE_BRUSH = 0, LTGRAY_BRUSH = 1, GRAY_BRUSH = 2, DKGRAY_BRUSH = 3, BLACK_BRUSH = 4, NULL_BRUSH = 5,
			WHITE_PEN = 6, BLACK_PEN = 7, NULL_PEN = 8, OEM_FIXED_FONT = 10, ANSI_FIXED_FONT = 11, ANSI_VAR_FONT = 12,
			SYSTEM_FONT = 13, DEVICE_DEFAULT_FONT = 14, DEFAULT_PALETTE = 15, SYSTEM_FIXED_FONT = 16, DEFAULT_GUI_FONT = 17,
			DC_BRUSH = 18, DC_PEN = 19
		}
		public enum RasterOperationCode : uint {
			BLACKNESS = 0x00000042, SRCAND = 0x008800C6, SRCCOPY = 0x00CC0020, PATINVERT = 0x005A0049,
			PATCOPY = 0x00F00021, WHITENESS = 0x00FF0062
		}
		public enum METAPEN_STYLE : uint {
			PS_SOLID = 0, PS_DASH = 1, PS_DOT = 2, PS_DASHDOT = 3, PS_DASHDOTDOT = 4, PS_NULL = 5, PS_INSIDEFRAME = 6,
			PS_ENDCAP_SQUARE = 0x100, PS_ENDCAP_FLAT = 0x200, PS_JOIN_BEVEL = 0x1000, PS_JOIN_MITER = 0x2000
		}
		/// <summary>The line style, the low bits of a pen's style.</summary>
		public static class PenStyle {
			public const uint Solid = 0, Null = 5, PS_NULL = 5, InsideFrame = 6;
		}
		public static class TextAlignWinGdi {
			public const int TA_LEFT = 0, TA_TOP = 0, TA_RIGHT = 2, TA_CENTER = 6, TA_BOTTOM = 8, TA_BASELINE = 24;
		}
		public static class MixModeWinGdi {
			public const int TRANSPARENT = 1, OPAQUE = 2;
		}
		public static class ExtTextOutWinGdi {
			public const uint ETO_GRAYED = 1, ETO_OPAQUE = 2, ETO_CLIPPED = 4;
		}
		public enum RecordType : uint {
			EMR_HEADER = 1, EMR_POLYBEZIER = 2, EMR_POLYGON = 3, EMR_POLYLINE = 4, EMR_POLYBEZIERTO = 5, EMR_POLYLINETO = 6,
			EMR_POLYPOLYLINE = 7, EMR_POLYPOLYGON = 8, EMR_SETWINDOWEXTEX = 9, EMR_SETWINDOWORGEX = 10,
			EMR_SETVIEWPORTEXTEX = 11, EMR_SETVIEWPORTORGEX = 12, EMR_SETBRUSHORGEX = 13, EMR_EOF = 14, EMR_SETPIXELV = 15,
			EMR_SETMAPPERFLAGS = 16, EMR_SETMAPMODE = 17, EMR_SETBKMODE = 18, EMR_SETPOLYFILLMODE = 19, EMR_SETROP2 = 20,
			EMR_SETSTRETCHBLTMODE = 21, EMR_SETTEXTALIGN = 22, EMR_SETCOLORADJUSTMENT = 23, EMR_SETTEXTCOLOR = 24,
			EMR_SETBKCOLOR = 25, EMR_OFFSETCLIPRGN = 26, EMR_MOVETOEX = 27, EMR_SETMETARGN = 28, EMR_EXCLUDECLIPRECT = 29,
			EMR_INTERSECTCLIPRECT = 30, EMR_SCALEVIEWPORTEXTEX = 31, EMR_SCALEWINDOWEXTEX = 32, EMR_SAVEDC = 33,
			EMR_RESTOREDC = 34, EMR_SETWORLDTRANSFORM = 35, EMR_MODIFYWORLDTRANSFORM = 36, EMR_SELECTOBJECT = 37,
			EMR_CREATEPEN = 38, EMR_CREATEBRUSHINDIRECT = 39, EMR_DELETEOBJECT = 40, EMR_ANGLEARC = 41, EMR_ELLIPSE = 42,
			EMR_RECTANGLE = 43, EMR_ROUNDRECT = 44, EMR_ARC = 45, EMR_CHORD = 46, EMR_PIE = 47, EMR_SELECTPALETTE = 48,
			EMR_CREATEPALETTE = 49, EMR_SETPALETTEENTRIES = 50, EMR_RESIZEPALETTE = 51, EMR_REALIZEPALETTE = 52,
			EMR_EXTFLOODFILL = 53, EMR_LINETO = 54, EMR_ARCTO = 55, EMR_POLYDRAW = 56, EMR_SETARCDIRECTION = 57,
			EMR_SETMITERLIMIT = 58, EMR_BEGINPATH = 59, EMR_ENDPATH = 60, EMR_CLOSEFIGURE = 61, EMR_FILLPATH = 62,
			EMR_STROKEANDFILLPATH = 63, EMR_STROKEPATH = 64, EMR_FLATTENPATH = 65, EMR_WIDENPATH = 66,
			EMR_SELECTCLIPPATH = 67, EMR_ABORTPATH = 68, EMR_GDICOMMENT = 70, EMR_FILLRGN = 71, EMR_FRAMERGN = 72,
			EMR_INVERTRGN = 73, EMR_PAINTRGN = 74, EMR_EXTSELECTCLIPRGN = 75, EMR_BITBLT = 76, EMR_STRETCHBLT = 77,
			EMR_MASKBLT = 78, EMR_PLGBLT = 79, EMR_SETDIBITSTODEVICE = 80, EMR_STRETCHDIBITS = 81,
			EMR_EXTCREATEFONTINDIRECTW = 82, EMR_EXTTEXTOUTA = 83, EMR_EXTTEXTOUTW = 84, EMR_POLYBEZIER16 = 85,
			EMR_POLYGON16 = 86, EMR_POLYLINE16 = 87, EMR_POLYBEZIERTO16 = 88, EMR_POLYLINETO16 = 89,
			EMR_POLYPOLYLINE16 = 90, EMR_POLYPOLYGON16 = 91, EMR_POLYDRAW16 = 92, EMR_CREATEMONOBRUSH = 93,
			EMR_CREATEDIBPATTERNBRUSHPT = 94, EMR_EXTCREATEPEN = 95, EMR_POLYTEXTOUTA = 96, EMR_POLYTEXTOUTW = 97,
			EMR_SETICMMODE = 98, EMR_CREATECOLORSPACE = 99, EMR_SETCOLORSPACE = 100, EMR_DELETECOLORSPACE = 101,
			EMR_ALPHABLEND = 114, EMR_TRANSPARENTBLT = 116, EMR_GRADIENTFILL = 118
		}

		[StructLayout(LayoutKind.Sequential)] public struct RECT { public Int32 left, top, right, bottom; }
		[StructLayout(LayoutKind.Sequential)] public struct RECTL { public Int32 left, top, right, bottom; }
		[StructLayout(LayoutKind.Sequential)] public struct POINT { public Int32 x, y; public POINT(POINTL point) { x = point.x; y = point.y; } }
		[StructLayout(LayoutKind.Sequential)] public struct POINTL { public Int32 x, y; public Int32 X { get { return x; } } public Int32 Y { get { return y; } } }
		[StructLayout(LayoutKind.Sequential)] public struct POINTS { public Int16 x, y; }
		[StructLayout(LayoutKind.Sequential)] public struct SIZEL { public Int32 cx, cy; }
		[StructLayout(LayoutKind.Sequential)] public struct XFORM { public float eM11, eM12, eM21, eM22, eDx, eDy; }
		[StructLayout(LayoutKind.Sequential)] public struct EMR { public UInt32 iType, nSize; }

		[StructLayout(LayoutKind.Sequential)]
		public class ENHMETAHEADER {
			public UInt32 iType, nSize;
			public RECTL rclBounds, rclFrame;
			public UInt32 dSignature, nVersion, nBytes, nRecords;
			public UInt16 nHandles, sReserved;
			public UInt32 nDescription, offDescription, nPalEntries;
			public SIZEL szlDevice, szlMillimeters;
			public UInt32 cbPixelFormat, offPixelFormat, bOpenGL;
			public SIZEL szlMicrometers;
		}
			[StructLayout(LayoutKind.Sequential)] public struct EMRSETVIEWPORTEXTEX { public EMR emr; public SIZEL szlExtent; }
		[StructLayout(LayoutKind.Sequential)] public struct EMRSETVIEWPORTORGEX { public EMR emr; public POINTL ptlOrigin; }
		[StructLayout(LayoutKind.Sequential)] public struct EMRMOVETOEX { public EMR emr; public POINTL ptl; }
		[StructLayout(LayoutKind.Sequential)] public struct EMRSETBKCOLOR { public EMR emr; public Int32 crColor; }
		[StructLayout(LayoutKind.Sequential)] public struct EMRSETBKMODE { public EMR emr; public Int32 iBkMode; }
		[StructLayout(LayoutKind.Sequential)] public struct EMRSETMAPMODE { public EMR emr; public Int32 iMapMode; }
		[StructLayout(LayoutKind.Sequential)] public struct EMRSETROP2 { public EMR emr; public Int32 iMode; }
		[StructLayout(LayoutKind.Sequential)] public struct EMRSETICMMODE { public EMR emr; public Int32 iMode; }
		[StructLayout(LayoutKind.Sequential)] public struct EMRSETSTRETCHBLTMODE { public EMR emr; public Int32 iMode; }
		[StructLayout(LayoutKind.Sequential)] public struct EMRSETTEXTALIGN { public EMR emr; public Int32 fMode; }
		[StructLayout(LayoutKind.Sequential)] public struct EMRSELECTCLIPPATH { public EMR emr; public UInt32 iMode; }
		[StructLayout(LayoutKind.Sequential)] public struct EMRSETMITERLIMIT { public EMR emr; public float eMiterLimit; }
		[StructLayout(LayoutKind.Sequential)] public struct EMRRESTOREDC { public EMR emr; public Int32 iRelative; }
		[StructLayout(LayoutKind.Sequential)] public struct EMRMODIFYWORLDTRANSFORM { public EMR emr; public XFORM xform; public UInt32 iMode; }
		[StructLayout(LayoutKind.Sequential)] public struct EMRSELECTOBJECT { public EMR emr; public UInt32 ihObject; }
		[StructLayout(LayoutKind.Sequential)] public struct EMRELLIPSE { public EMR emr; public RECTL rclBox; }
		[StructLayout(LayoutKind.Sequential)] public struct EMRROUNDRECT { public EMR emr; public RECTL rclBox; public SIZEL szlCorner; }
		[StructLayout(LayoutKind.Sequential)] public struct EMRARC { public EMR emr; public RECTL rclBox; public POINTL ptlStart; public POINTL ptlEnd; }
		[StructLayout(LayoutKind.Sequential)] public struct EMREXCLUDECLIPRECT { public EMR emr; public RECTL rclClip; }
		[StructLayout(LayoutKind.Sequential)] public struct EMRSETPIXELV { public EMR emr; public POINTL ptlPixel; public Int32 crColor; }
		[StructLayout(LayoutKind.Sequential)] public struct RGNDATAHEADER { public UInt32 dwSize, iType, nCount, nRgnSize; public RECTL rcBound; }
		[StructLayout(LayoutKind.Sequential)] public struct RGNDATA { public RGNDATAHEADER rdh; }
		[StructLayout(LayoutKind.Sequential)] public struct EMREXTSELECTCLIPRGN { public EMR emr; public UInt32 cbRgnData; public UInt32 iMode; public RGNDATA RgnData; }
		[StructLayout(LayoutKind.Sequential)] public struct EMRGDICOMMENT { public EMR emr; public UInt32 cbData; }

		[StructLayout(LayoutKind.Sequential)] public struct LOGPEN { public UInt32 lopnStyle; public POINT lopnWidth; public Int32 lopnColor; }
		[StructLayout(LayoutKind.Sequential)] public struct EMRCREATEPEN { public EMR emr; public UInt32 ihPen; public LOGPEN lopn; }
		[StructLayout(LayoutKind.Sequential)]
		public struct EXTLOGPEN32 { public UInt32 elpPenStyle, elpWidth, elpBrushStyle; public Int32 elpColor; public UInt32 elpHatch, elpNumEntries; }
		[StructLayout(LayoutKind.Sequential)]
		public struct EMREXTCREATEPEN { public EMR emr; public UInt32 ihPen, offBmi, cbBmi, offBits, cbBits; public EXTLOGPEN32 elp; }
		[StructLayout(LayoutKind.Sequential)] public struct LOGBRUSH32 { public Int32 lbStyle; public Int32 lbColor; public Int32 lbHatch; }
		[StructLayout(LayoutKind.Sequential)] public struct EMRCREATEBRUSHINDIRECT { public EMR emr; public UInt32 ihBrush; public LOGBRUSH32 lb; }
		[StructLayout(LayoutKind.Sequential)]
		public struct EMRCREATEMONOBRUSH { public EMR emr; public UInt32 ihBrush, iUsage, offBmi, cbBmi, offBits, cbBits; }
		[StructLayout(LayoutKind.Sequential)]
		public struct EMRCREATEDIBPATTERNBRUSHPT { public EMR emr; public UInt32 ihBrush, iUsage, offBmi, cbBmi, offBits, cbBits; }

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct LOGFONT {
			public Int32 lfHeight, lfWidth, lfEscapement, lfOrientation, lfWeight;
			public byte lfItalic, lfUnderline, lfStrikeOut, lfCharSet, lfOutPrecision, lfClipPrecision, lfQuality, lfPitchAndFamily;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string lfFaceName;
		}
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct EXTLOGFONTW {
			public LOGFONT elfLogFont;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string elfFullName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string elfStyle;
		}
		[StructLayout(LayoutKind.Sequential)] public struct EMREXTCREATEFONTINDIRECTW { public EMR emr; public UInt32 ihFont; public EXTLOGFONTW elfw; }
		[StructLayout(LayoutKind.Sequential)]
		public struct EMRTEXT { public POINTL ptlReference; public UInt32 nChars, offString, fOptions; public RECTL rcl; public UInt32 offDx; }
		[StructLayout(LayoutKind.Sequential)]
		public struct EMREXTTEXTOUTA { public EMR emr; public RECTL rclBounds; public UInt32 iGraphicsMode; public float exScale, eyScale; public EMRTEXT emrtext; }

		[StructLayout(LayoutKind.Sequential)]
		public class BITMAPINFOHEADER {
			public UInt32 biSize; public Int32 biWidth, biHeight; public UInt16 biPlanes, biBitCount;
			public UInt32 biCompression; public Int32 biSizeImage, biXPelsPerMeter, biYPelsPerMeter; public UInt32 biClrUsed, biClrImportant;
		}
		[StructLayout(LayoutKind.Sequential)]
		public struct EMRBITBLT {
			public EMR emr; public RECTL rclBounds; public Int32 xDest, yDest, cxDest, cyDest; public UInt32 dwRop; public Int32 xSrc, ySrc;
			public XFORM xformSrc; public Int32 crBkColorSrc; public UInt32 iUsageSrc, offBmiSrc, cbBmiSrc, offBitsSrc, cbBitsSrc;
		}
		[StructLayout(LayoutKind.Sequential)]
		public struct EMRSTRETCHBLT {
			public EMR emr; public RECTL rclBounds; public Int32 xDest, yDest, cxDest, cyDest; public UInt32 dwRop; public Int32 xSrc, ySrc;
			public XFORM xformSrc; public Int32 crBkColorSrc; public UInt32 iUsageSrc, offBmiSrc, cbBmiSrc, offBitsSrc, cbBitsSrc; public Int32 cxSrc, cySrc;
		}
		[StructLayout(LayoutKind.Sequential)]
		public struct EMRALPHABLEND {
			public EMR emr; public RECTL rclBounds; public Int32 xDest, yDest, cxDest, cyDest; public UInt32 dwRop; public Int32 xSrc, ySrc;
			public XFORM xformSrc; public Int32 crBkColorSrc; public UInt32 iUsageSrc, offBmiSrc, cbBmiSrc, offBitsSrc, cbBitsSrc; public Int32 cxSrc, cySrc;
		}
		[StructLayout(LayoutKind.Sequential)]
		public struct EMRSTRETCHDIBITS {
			public EMR emr; public RECTL rclBounds; public Int32 xDest, yDest, xSrc, ySrc, cxSrc, cySrc;
			public UInt32 offBmiSrc, cbBmiSrc, offBitsSrc, cbBitsSrc, iUsageSrc, dwRop; public Int32 cxDest, cyDest;
		}

		// The point lists follow a record's fixed part; EMRRecordMarshaler reads the fixed part (_TEMP) and
		// then the points, into these managed forms.
		[StructLayout(LayoutKind.Sequential)] public struct EMRPOLYLINE16_TEMP { public EMR emr; public RECTL rclBounds; public UInt32 cpts; }
		public struct EMRPOLYLINE16 { public EMR emr; public RECTL rclBounds; public UInt32 cpts; public POINTS[] apts; }
		[StructLayout(LayoutKind.Sequential)] public struct EMRPOLYPOLYLINE16_TEMP { public EMR emr; public RECTL rclBounds; public UInt32 nPolys, cpts; }
		public struct EMRPOLYPOLYLINE16 { public EMR emr; public RECTL rclBounds; public UInt32 nPolys, cpts; public UInt32[] aPolyCounts; public POINTS[] apts; }
		[StructLayout(LayoutKind.Sequential)] public struct EMRPOLYDRAW16_TEMP { public EMR emr; public RECTL rclBounds; public UInt32 cpts; }
		public struct EMRPOLYDRAW16 { public EMR emr; public RECTL rclBounds; public UInt32 cpts; public POINTS[] apts; public byte[] abTypes; }
		[StructLayout(LayoutKind.Sequential)] public struct EMRPOLYLINE_TEMP { public EMR emr; public RECTL rclBounds; public UInt32 cptl; }
		public struct EMRPOLYLINE { public EMR emr; public RECTL rclBounds; public UInt32 cptl; public POINTL[] aptl; }
	}
}
