/*
 * Holds typeface attributes copied from an EMF extended font-creation record, or Arial defaults,
 * as settable properties for text conversion. Clone gives a shallow copy, so changing the copy's
 * properties leaves the source font as it was.
 */
#region Using Directives
using System;
using static DevExpress.XamlTools.Common.GdiWrapper;
#endregion // Using Directives

namespace DevExpress.XamlTools.Metafile
{
	internal class Font : ICloneable
	{
		private readonly EMREXTCREATEFONTINDIRECTW _fontRecord;
		public Font()
		{
			FontFamily = "Arial";
			FontWeight = 400;
			FontUnderline = false;
			FontItalic = false;
			FontSize = 12;
			RotationAngle = 0;
		}

		public Font(EMREXTCREATEFONTINDIRECTW fontRecord)
		{
			_fontRecord = fontRecord;
			FontFamily = fontRecord.elfw.elfLogFont.lfFaceName;
			FontWeight = fontRecord.elfw.elfLogFont.lfWeight;
			// Only a value of exactly 1 counts as set, for both underline and italic.
			FontUnderline = fontRecord.elfw.elfLogFont.lfUnderline == 1;
			FontItalic = fontRecord.elfw.elfLogFont.lfItalic == 1;
			// The raw height is kept even when negative; GetFontSize turns it into a usable
			// positive size.
			FontSize = fontRecord.elfw.elfLogFont.lfHeight;
			// Escapement is in tenths of a degree and its sign is flipped, so 900 becomes -90.0.
			RotationAngle = -fontRecord.elfw.elfLogFont.lfEscapement / 10.0;
			FontWidth = fontRecord.elfw.elfLogFont.lfWidth;
		}

		/// <summary>
		/// Maps 0 to a default of 12 and a negative height to its absolute value, so -16 gives 16.
		/// Positive values pass through unchanged.
		/// </summary>
		public static Int32 GetFontSize(Int32 originalFontSize)
		{
			if (originalFontSize == 0)
				return 12;
			else if (originalFontSize < 0)
				return -originalFontSize;
			else
				return originalFontSize;
		}

		public override string ToString()
		{
			return string.Format("Font Family:{0}, Weight:{1}, Undeline:{2}, Italic:{3}, Font Width:{4}, Font Size:{5}, RotationAngle:{6:0.0}", FontFamily, FontWeight, FontUnderline, FontItalic, FontWidth, FontSize, RotationAngle);
		}

		public string FontFamily { get; set; }

		public bool FontItalic { get; set; }

		public Int32 FontSize { get; set; }

		public Int32 FontWeight { get; set; }

		public Int32 FontWidth { get; set; }

		public Boolean FontUnderline { get; set; }

		public double RotationAngle { get; set; }


		#region ICloneable Members
		public Object Clone()
		{
			return MemberwiseClone();
		}
		#endregion
	}
}
