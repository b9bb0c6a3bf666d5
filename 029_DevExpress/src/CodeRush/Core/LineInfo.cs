/*
 * Builds a layout snapshot of the lines a TextView currently shows. The constructor asks the view
 * for its top and bottom lines and walks each line in that range. Each line that gets a row
 * receives a full-width rectangle stacked under the previous row. Lines folded inside a collapsed
 * region all share one hidden placeholder. Lookups take absolute line numbers and subtract the
 * start offset to index the array.
 */
using System.Collections;
using System.Drawing;

namespace DevExpress.CodeRush.Core
{
    public class LineInfo
    {
        public readonly int LineNumber;
        public readonly Rectangle Rect;
        public readonly int LineLength;
        public readonly bool Visible;
        internal LineInfo(int lineNumber, Rectangle rect, int lineLength, bool visible)
        {
            LineNumber = lineNumber;
            Rect = rect;
            LineLength = lineLength;
            Visible = visible;
        }
    }

    public class LineInfoCollection : IEnumerable
    {
        private LineInfo[] _Items;
        private int _StartOffset;
        private int _Count;
        internal LineInfoCollection(TextView view)
        {
            int lineHeight = view.LineHeight;
            int width = view.Width;
            int start;
            int end;
            view.GetTopAndBottomLines(out start, out end);
            _StartOffset = start;
            _Count = end - start;
            _Items = new LineInfo[_Count];
            // One shared placeholder with line number -1, an empty rectangle and Visible false
            // stands in for every folded line, so lines that get no row allocate nothing.
            LineInfo hiddenLineInfo = new LineInfo(-1, Rectangle.Empty, 0, false);
            int top = 0;
            for (int i = 0; i < _Count; i++)
            {
                int lineNumber = i + _StartOffset;
                bool collapsed = view.Lines.InCollapsedRegion(lineNumber);
                bool startsRegion = view.Lines.StartsRegion(lineNumber);
                // The first line of a collapsed region still gets a row so the fold has something
                // to draw on, but it is stored with Visible false.
                if (!collapsed || (collapsed & startsRegion))
                {
                    // The row counter advances only for lines that get a row, so folded lines do
                    // not push later rows down.
                    Rectangle rect = new Rectangle(0, top * lineHeight, width, lineHeight);
                    top++;
                    _Items[i] = new LineInfo(i, rect, view.LengthOfLine(lineNumber), !collapsed);
                }
                else
                {
                    _Items[i] = hiddenLineInfo;
                }
            }
        }

        public bool Contains(int lineNumber)
        {
            // Half-open range check: a line number equal to start offset plus count is already
            // outside.
            return ((lineNumber >= _StartOffset) && (lineNumber < _StartOffset + _Count));
        }

        public bool LineIsVisible(int lineNumber)
        {
            if (!Contains(lineNumber))
                return false;
            return this[lineNumber].Visible;
        }
        
        /// <summary>
        /// Returns null for line numbers outside the snapshot rather than throwing.
        /// </summary>
        public LineInfo this[int lineNumber]
        {
            get
            {
                if (!Contains(lineNumber))
                    return null;
                return _Items[lineNumber-_StartOffset];
            }
        }

        /// <summary>
        /// Enumerates the raw array, so the shared hidden placeholder can appear many times.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _Items.GetEnumerator();
        }
    }
}
