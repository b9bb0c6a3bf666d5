/*
 * Draws one row of a hint: a name with a tinted underline, an arrow to its right, and a count at
 * the far end. Layout fills in any name or count column width that is not positive from measured
 * text plus fixed arrow space, then sets Width and Height. Render reads NameWidth and Width, so it
 * expects Layout, or a caller that sets those widths, to run first. A row whose count is zero or
 * less measures as empty and draws nothing.
 */
using System;
using DevExpress.CodeRush.Core;
using System.Drawing;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Extractions
{
    public class ExtractMethodHintRow : HintObject
    {
        /// <summary>
        /// Space kept for the arrow in the name column, also the least row height.
        /// </summary>
        const int INT_DefaultArrowWidth = 80;
        const int INT_DefaultArrowHeight = 20;
        const int INT_ArrowOpacity = 50;
        /// <summary>
        /// Extra pixels added below the text height so the underline sits just under the name.
        /// </summary>
        const int INT_MaxUnderlineMargin = 2;

        string _Name;
        bool _Enabled;
        Font _Font;
        int _FontSize;
        Color _ArrowColor;
        Color _UnderlineColor;
        int _Count;
        GdiRangeArrow _Arrow;
        GdiUnderline _Underline;
        int _NameWidth;
        int _CountWidth;
        int _RowMargin;

        /// <summary>
        /// Count 0 leaves this row disabled, so it lays out to zero size until Count is set.
        /// </summary>
        public ExtractMethodHintRow()
            : this(String.Empty, Color.Black, 0, true)
        {
        }
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
            }
        }
        public Color ArrowColor
        {
            get { return _ArrowColor; }
            set
            {
                _ArrowColor = value;
            }
        }
        public Color UnderlineColor
        {
            get { return _UnderlineColor; }
            set
            {
                if (_UnderlineColor == value)
                    return;
                _UnderlineColor = value;
            }
        }
        public int Count
        {
            get { return _Count; }
            set
            {
                _Count = value;
            }
        }
        /// <summary>
        /// Derived only from Count, so a count of zero or less means disabled whatever was passed
        /// to the constructor.
        /// </summary>
        public bool Enabled
        {
            get { return Count > 0; }
        }
        public int NameWidth
        {
            get { return _NameWidth; }
            set
            {
                if (_NameWidth == value)
                    return;
                _NameWidth = value;
            }
        }
        public int CountWidth
        {
            get { return _CountWidth; }
            set
            {
                if (_CountWidth == value)
                    return;
                _CountWidth = value;
            }
        }
        public int RowMargin
        {
            get { return _RowMargin; }
            set
            {
                if (_RowMargin == value)
                    return;
                _RowMargin = value;
            }
        }
        public Font Font
        {
            get { return _Font; }
            set
            {
                if (_Font == value)
                    return;
                _Font = value;
            }
        }
        public int FontSize
        {
            get { return _FontSize; }
            set
            {
                if (_FontSize == value)
                    return;
                _FontSize = value;
            }
        }
        // CTORs
        public ExtractMethodHintRow(string name, Color color, int count, bool enabled)
        {
            _Name = name;
            _ArrowColor = color;
            _Count = count;
            _Enabled = enabled;
            _NameWidth = 0;
            _CountWidth = 0;
            _RowMargin = 4;
            _FontSize = 9;
            // The Font is built once from size 9; setting FontSize later stores the number but
            // leaves Font as it is.
            _Font = new Font("Tahoma", _FontSize);
            _Arrow = new GdiRangeArrow();
            _Underline = new GdiUnderline();

        }
        #region Methods
        Size GetNameSize(Graphics g)
        {
            return g.MeasureString(_Name, _Font).ToSize();
        }
        /// <summary>
        /// Example with margin 4: a name measuring 50×14 gives 50 + 80 + 8 = 138 wide and max(14,
        /// 20) = 20 high.
        /// </summary>
        public Size GetDefaultNameColSize(Graphics g)
        {
            if (!Enabled)
                return Size.Empty;
            Size nameSize = GetNameSize(g);
            Size arrowSize = new SizeF(INT_DefaultArrowWidth, INT_DefaultArrowHeight).ToSize();
            return new Size(nameSize.Width + arrowSize.Width + 2 * _RowMargin, Math.Max(nameSize.Height, arrowSize.Height));
        }
        public Size GetDefaultCountColSize(Graphics g)
        {
            if (!Enabled)
                return Size.Empty;
            // Example: "12" measuring 14 wide becomes 18 once one margin is added.
            Size countSize = g.MeasureString(_Count.ToString(), _Font).ToSize();
            countSize.Width += _RowMargin;
            return countSize;
        }
        public override void Layout(Graphics g)
        {
            Size defaultNameSize = GetDefaultNameColSize(g);
            Size defaultCountSize = GetDefaultCountColSize(g);
            // A width above zero is kept, so callers can give every row the same column widths; a
            // disabled row gets 0 here because its defaults are Size.Empty.
            if (_NameWidth <= 0)
                _NameWidth = defaultNameSize.Width;
            if (_CountWidth <= 0)
                _CountWidth = defaultCountSize.Width;
            Width = _NameWidth + _CountWidth;
            Height = Math.Max(defaultNameSize.Height, defaultCountSize.Height);
        }
        public override void Render(Graphics g)
        {
            // Mirrors Enabled, so a disabled row draws nothing, matching its zero layout.
            if (_Count <= 0)
                return;

            Size nameSize = GetNameSize(g);
            Size countSize = GetDefaultCountColSize(g);
            using (Brush blackBrush = new SolidBrush(Color.Black))
            {
                Point nameLocation = new Point(Location.X + _RowMargin, Location.Y);
                g.DrawString(_Name, _Font, blackBrush, nameLocation);
                // Alpha comes from the shared underline opacity, and RGB comes from this row's
                // UnderlineColor.
                Color underlineColor = Color.FromArgb(ExtractMethodPreviewColor.UnderlineOpacity, _UnderlineColor);
                Size underlineSize = new Size(nameSize.Width, nameSize.Height + INT_MaxUnderlineMargin);
                ((GdiRangeHighlighter)_Underline).Paint(g, new Rectangle(nameLocation, underlineSize), underlineSize.Height, underlineColor);
                _Arrow.Color = _ArrowColor;
                // Both arrow ends are squares the size of the text height; the start sits two
                // margins past the name and the end is flush with NameWidth. Example: X 0, name
                // 50×14, margin 4, NameWidth 138 gives start x 58 and end x 124.
                _Arrow.StartRect = new Rectangle(Location.X + nameSize.Width + _RowMargin * 2, Location.Y, nameSize.Height, nameSize.Height);
                _Arrow.EndRect = new Rectangle(Location.X + NameWidth - nameSize.Height, Location.Y, nameSize.Height, nameSize.Height);
                // The shadow is painted first so the arrow covers it.
                _Arrow.PaintShadow(g);
                _Arrow.Paint(g);
                // The count is set against Width using the count size measured again here, so it
                // lines up with the count column.
                g.DrawString(Count.ToString(), _Font, blackBrush, Width - countSize.Width, Location.Y);
            }
        }
        #endregion Methods
    }
}
