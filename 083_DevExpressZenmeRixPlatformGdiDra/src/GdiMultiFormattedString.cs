/*
 * Collects runs of text, each with its own font name, size, style and colour, in the order they
 * are appended. The runs are read back through FormattedParts. Nothing here removes or edits a run
 * once it has been added.
 */
using DevExpress.ZenmeRix.Platform.Drawing;
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing {
    class GdiMultiFormattedString : IMultiFormattedString {
        /// <summary>
        /// Insertion order is kept; duplicate runs are stored as separate entries.
        /// </summary>
        List<FormattedString> _List = new List<FormattedString>();

        public struct FormattedString {
            public string Text { get; private set; }
            public string FontName { get; private set; }
            public double Size { get; private set; }
            public FontStyle Style { get; private set; }
            public ColorProperty ForegroundColor { get; private set; }

            public FormattedString(string text, string fontName, double emSize, FontStyle style, ColorProperty foregroundColor)
                : this() {
                this.Text = text;
                this.FontName = fontName;
                this.Size = emSize;
                this.Style = style;
                this.ForegroundColor = foregroundColor;
            }
        }

        /// <summary>
        /// Returns the live list, so parts appended later appear on the next enumeration, and
        /// appending during an enumeration would invalidate it.
        /// </summary>
        public IEnumerable<FormattedString> FormattedParts {
            get {
                return _List;
            }
        }

        public void Append(string text, string fontName, double emSize, FontStyle style, ColorProperty foregroundColor) {
            _List.Add(new FormattedString(text, fontName, emSize, style, foregroundColor));
        }
    }

}
