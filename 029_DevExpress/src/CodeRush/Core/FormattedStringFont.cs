/*
 * Describes a font by name, size and platform style and compares fonts by those three values. A
 * System.Drawing font is built from them on first request and reused afterwards. GetFontStyle
 * translates the platform style flags into System.Drawing flags for that font.
 */
using System;
using System.Drawing;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.VSCore;
using DevExpress.ZenmeRix.Platform.Drawing;
using FontStyle = DevExpress.ZenmeRix.Platform.Drawing.FontStyle;

namespace DevExpress.CodeRush.Core {
    public class FormattedStringFont : IEquatable<FormattedStringFont> {
        private readonly string _Name;
        private readonly double _Size;
        private readonly FontStyle _Style;
        /// <summary>
        /// Created lazily by the Font property and kept for all later calls on this instance.
        /// </summary>
        private System.Drawing.Font _Font;
        public FormattedStringFont(string name, double size, FontStyle style) {
            _Size = size;
            _Name = name;
            _Style = style;
        }
        public FontStyle Style {
            get { return _Style; }
        }
        public double Size {
            get { return _Size; }
        }
        public string Name {
            get { return _Name; }
        }
        public System.Drawing.Font Font {
            get {
                if (_Font == null) {
                    _Font = new System.Drawing.Font(_Name, (float)_Size, GetFontStyle(_Style));
                }
                return _Font;
            }
        }
        /// <summary>
        /// Starts from Regular, which is zero, and adds each supported flag: Bold plus Italic gives
        /// Bold | Italic, and flags not checked here are dropped.
        /// </summary>
        private System.Drawing.FontStyle GetFontStyle(FontStyle fontStyle) {
            System.Drawing.FontStyle converterFontStyle = System.Drawing.FontStyle.Regular;
            if (fontStyle.HasFlag(FontStyle.Bold))
                converterFontStyle |= System.Drawing.FontStyle.Bold;
            if (fontStyle.HasFlag(FontStyle.Italic))
                converterFontStyle |= System.Drawing.FontStyle.Italic;
            if (fontStyle.HasFlag(FontStyle.Strikeout))
                converterFontStyle |= System.Drawing.FontStyle.Strikeout;
            if (fontStyle.HasFlag(FontStyle.Underline))
                converterFontStyle |= System.Drawing.FontStyle.Underline;
            return converterFontStyle;
        }
        public static bool operator ==(FormattedStringFont left, FormattedStringFont right) {
            if ((object)left == null)
                return (object)right == null;
            return left.Equals(right);
        }
        public static bool operator !=(FormattedStringFont left, FormattedStringFont right) {
            return !(left == right);
        }
        public override int GetHashCode() {
            // Hashes the name alone; fonts that are equal share a name, so equal fonts get equal
            // hashes.
            return _Name.GetHashCode();
        }
        public override bool Equals(object obj) {
            return Equals(obj as FormattedStringFont);
        }
        public bool Equals(FormattedStringFont other) {
            // Goes through the overloaded == operator, which returns true for a null other without
            // calling Equals again.
            if (other == (FormattedStringFont)null)
                return false;
            // Size is compared exactly as a double, so 10.0 and 10.000001 are different fonts.
            return other._Name == _Name && other._Size == _Size && other._Style == _Style;
        }
    }
}
