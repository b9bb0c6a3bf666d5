/*
 * Draws one line made of text fragments, each in its own font, placed side by side. Each AddText
 * call appends a fragment and measures the whole list again with CodeRush.Graphics.MeasureString.
 * That pass stores each fragment's x offset and sets the control to the summed width and the
 * tallest height. OnPaint fills the clip area with the first non-transparent background found up
 * the parent chain, then draws each fragment at its stored offset in ForeColor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;

namespace ObmeLin {
    public class MultiFontLabel : Control {
        List<FontedText> _TextList;
        public MultiFontLabel() {
            _TextList = new List<FontedText>();
            Padding = new Padding(0, 0, 0, 1);
        }
        class FontedText {
            private Font _Font;
            private string _Text;
            private int _Left;
            public FontedText(string text, Font font) {
                _Text = text;
                _Font = font;
            }
            public Font Font {
                get { return _Font; }
            }
            public string Text {
                get { return _Text; }
            }
            public int Left {
                get { return _Left; }
                set { _Left = value; }
            }
        }
        /// <summary>
        /// Lays fragments out left to right, and Height is the tallest fragment. Each Left is the
        /// running width truncated to int before that fragment's own width is added. For example,
        /// widths 40.6 and 30.2 give Lefts 0 and 40 and a Width of 70.
        /// </summary>
        void CalcSize(Graphics gr) {
            float width = 0;
            float height = 0;
            foreach (FontedText leftSideFragment in _TextList) {
                SizeF size = CodeRush.Graphics.MeasureString(gr, leftSideFragment.Text, leftSideFragment.Font);
                leftSideFragment.Left = (int)width;
                width += size.Width;
                height = Math.Max(height, size.Height);
            }
            Width = (int)width;
            Height = (int)height;
        }
        /// <summary>
        /// Walks up the parent chain while BackColor is Transparent. When the chain runs out it
        /// falls back to this label's own BackColor.
        /// </summary>
        private Color GetBackColor(Control parent) {
            if (parent == null)
                return BackColor; 
            if (parent.BackColor == Color.Transparent)
                return GetBackColor(parent.Parent);
            return parent.BackColor;
        }
        public void AddText(string text, Font font) {
            _TextList.Add(new FontedText(text, font));
            using (Graphics gr = CreateGraphics())
                CalcSize(gr);
        }
        protected override void OnPaint(PaintEventArgs e) {
            Color color = GetBackColor(Parent);
            using (SolidBrush backBrush = new SolidBrush(color))
                e.Graphics.FillRectangle(backBrush, e.ClipRectangle);
            using (SolidBrush foreBrush = new SolidBrush(ForeColor))
                foreach (FontedText text in _TextList) {
                    e.Graphics.DrawString(text.Text, text.Font, foreBrush, new Point(text.Left, 0));
                }
        }
    }
}
