/*
 * Holds the text attributes used for metafile text, either as fixed defaults or as values copied
 * from the LOGFONT of an extended create-font record. Clone returns a memberwise copy whose
 * properties can be changed without affecting the original.
 */
using System;
using DevExpress.XamlTools.Common.GdiWrapper;

namespace DevExpress.XamlTools.Metafile {
    internal class Font : ICloneable {
        readonly EMREXTCREATEFONTINDIRECTW _fontRecord;

        public Font() {
            // The defaults leave FontWidth at 0.
            FontFamily = "Arial";
            FontWeight = 400;
            FontUndeline = false;
            FontItalic = false;
            FontSize = 12;
            RotationAngle = 0;
        }

        public Font(EMREXTCREATEFONTINDIRECTW fontRecord) {
            _fontRecord = fontRecord;
            FontFamily = fontRecord.elfw.elfLogFont.lfFaceName;
            FontWeight = fontRecord.elfw.elfLogFont.lfWeight;
            // Only exactly 1 counts as set, so any other nonzero byte gives false.
            FontUndeline = fontRecord.elfw.elfLogFont.lfUnderline == 1 ? true : false;
            FontItalic = fontRecord.elfw.elfLogFont.lfItalic == 1 ? true : false;
            // The raw LOGFONT height is kept and may be zero or negative; GetFontSize turns it
            // into a usable size.
            FontSize = fontRecord.elfw.elfLogFont.lfHeight;
            // rotation angle is specified in tenths of a degree 
            // and measured counterclockwise from the desired x-axis
            RotationAngle = -fontRecord.elfw.elfLogFont.lfEscapement / 10.0;
            FontWidth = fontRecord.elfw.elfLogFont.lfWidth;
        }

        /// <summary>
        /// Maps a LOGFONT height to a positive size: 0 becomes the default 12, -16 becomes 16, and
        /// 16 stays 16.
        /// </summary>
        public static int GetFontSize(int originalFontSize) {
            if(originalFontSize == 0)
                return 12;
            if(originalFontSize < 0)
                return -originalFontSize;
            return originalFontSize;
        }

        public string FontFamily { get; set; }

        public bool FontItalic { get; set; }

        public int FontSize { get; set; }

        public int FontWeight { get; set; }

        public int FontWidth { get; set; }

        public bool FontUndeline { get; set; }

        public double RotationAngle { get; set; }

        public override string ToString() {
            return string.Format("Font Family:{0}, Weight:{1}, Undeline:{2}, Italic:{3}, Font Width:{4}, Font Size:{5}, RotationAngle:{6:0.0}",
                FontFamily, FontWeight, FontUndeline, FontItalic, FontWidth, FontSize, RotationAngle);
        }

        public object Clone() {
            return this.MemberwiseClone();
        }
    }
}
