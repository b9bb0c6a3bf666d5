/*
 * Binds a source range to a text view and turns it into pixel geometry. The range is tracked
 * through edits by a branch of the document history. Geometry is cached until the view scrolls or
 * the range changes. History-clear events store the current range and re-branch, so tracking
 * carries over the clear. `CleanUp` detaches the handlers and empties all state; after it, the
 * range is Empty and geometry is Zero.
 */
#region Using Directives

using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using Drawing = DevExpress.ZenmeRix.Platform.Drawing;

#endregion

namespace DevExpress.ZenmeRix.Gdi.Adornments
{
    class GdiRangeBinding : IElementFrame, IElementFrameWithRange, IViewElementFrame
    {
        TextView _View = null;

        /// <summary>
        /// The range as of the point where `_History` was branched. `Range` maps it forward through
        /// later edits.
        /// </summary>
        SourceRange _Range;
        DocumentHistorySlice _History = null;

        TextDocument _Document = null;

        bool _NeedChecksInView;

        /// <summary>
        /// Null after `CleanUp`, which turns off both the cache lookup and the store.
        /// </summary>
        ElementFrameGeometryCache _CalculatedGeometry = null;

        #region ElementFrameGeometryCache
        /// <summary>
        /// Holds one geometry together with the view's top line, bottom line, horizontal scroll
        /// position and range. The fractions are not part of this key.
        /// </summary>
        class ElementFrameGeometryCache
        {
            ElementFrameGeometry _Geometry = null;
            int _BottomLine;
            int _TopLine;
            int _HorizScrollPosition;
            SourceRange _Range;

            public void Cache(TextView view, ElementFrameGeometry geometry, SourceRange range)
            {
                _Geometry = geometry;
                _BottomLine = view.BottomLine;
                _TopLine = view.TopLine;
                _HorizScrollPosition = view.HorizontalScrollPosition;
                _Range = range;
            }

            /// <summary>
            /// Any scroll, either vertical or horizontal, or any change in the range makes the
            /// cached geometry stale.
            /// </summary>
            public bool IsValid(TextView view, SourceRange range)
            {
                if (_Geometry == null)
                    return false;

                return _BottomLine == view.BottomLine
                    && _TopLine == view.TopLine
                    && _HorizScrollPosition == view.HorizontalScrollPosition
                    && _Range == range;
            }
            public ElementFrameGeometry Geometry { get { return _Geometry; } }
        }
        #endregion


        /// <summary>
        /// The view and its `TextDocument` must be non-null, because both are read here.
        /// </summary>
        public GdiRangeBinding(TextView view, SourceRange range)
        {    
            _View = view;
            _Range = range;

            _NeedChecksInView = true;

            _CalculatedGeometry = new ElementFrameGeometryCache();

            _Document = view.TextDocument;
            DocumentHistory history = _Document.History;
            // The branch records edits made from now on, so `_Range` can be transformed to the
            // current text.
            _History = history.Branch();

            history.BeforeClear += ehBeforeClearHistory;
            history.AfterClear += ehAfterClearHistory;            
        }

        /// <summary>
        /// Runs before the history is emptied. It stores the range, transformed through the old
        /// branch, as the new base.
        /// </summary>
        private void ehBeforeClearHistory(object sender, EventArgs e)
        {
            _Range = Range;
        }

        private void ehAfterClearHistory(object sender, EventArgs e)
        {
            if (_Document == null)
                return;

            // A new branch from the cleared history starts at the range stored just before, so
            // later edits still apply to it.
            _History = _Document.History.Branch();
        }

        private SourceRange GetTransformedRange(SourceRange range)
        {
            if (_History == null || range.IsEmpty)
                return range;

            // Maps the stored range through every edit recorded since the branch. An empty range,
            // or one with no branch, is returned as it is.
            return (SourceRange)_History.TransformWithRecover(range);
        }

        #region Static Method Realisation
        private static Point GetPoint(TextView view, SourcePoint sourcePoint)
        {
            System.Drawing.Point ptGdiPoint = view.GetPoint(sourcePoint.Line, sourcePoint.Offset);            
            return new Point(ptGdiPoint.X,ptGdiPoint.Y);
        }

        /// <summary>
        /// Places a cell of `ColumnWidth` by `LineHeight` at the character's pixel location. With
        /// (40,30), width 8 and height 16, the result is (40,30,8,16).
        /// </summary>
        private static Rect GetCharRect(TextView view, SourcePoint sourcePoint)
        {
            Point ptCharLocation = GetPoint(view, sourcePoint);
            Drawing.Size szChar = new Drawing.Size(view.ColumnWidth, view.LineHeight);

            Point ptRigthDown = new Point(ptCharLocation.X + szChar.Width,ptCharLocation.Y + szChar.Height);
            return new Rect(
                ptCharLocation.X,
                ptCharLocation.Y,
                Math.Abs(ptRigthDown.X - ptCharLocation.X),
                Math.Abs(ptRigthDown.Y - ptCharLocation.Y));
        }

        /// <summary>
        /// Scales the fractions across the cell. Fractions (1,0) on (40,30,8,16) give the point
        /// (48,30).
        /// </summary>
        private static Point GetCharPoint(Rect rect, double xFraction, double yFraction)
        {
            return new Point(
                rect.X + xFraction * rect.Width,
                rect.Y + yFraction * rect.Height);
        }

        private static ElementFrameGeometry CalcGeometry(TextView view, SourceRange range, Point startFraction, Point endFraction)
        {
           ElementFrameGeometry geometry = ElementFrameGeometry.Zero;

            if (view == null)
                return geometry;

            // The range is reduced to its logical form first. An empty result, like a null view,
            // gives Zero geometry.
            range = range.LogicalRange;
            if (range.IsEmpty)
                return geometry;

            SourcePoint startPoint = range.Start;
            SourcePoint endPoint = range.End;

            try
            {
                Rect rcStart = GetCharRect(view, startPoint);
                Point ptStart = GetCharPoint(rcStart, startFraction.X, startFraction.Y);

                // When start and end are the same source point, the end reuses the start cell
                // rather than measuring it again.
                Rect rcEnd = rcStart;

                if (startPoint.Line != endPoint.Line || startPoint.Offset != endPoint.Offset)
                    rcEnd = GetCharRect(view, endPoint);
 
                Point pEnd = GetCharPoint(rcEnd, endFraction.X, endFraction.Y);

                geometry = new ElementFrameGeometry(ptStart, rcStart, pEnd, rcEnd);
                // The geometry is shifted by the negated offset derived from the text view host,
                // so its points are relative to the host. Any exception during the measuring gives
                // Zero.
                Point ptOffset = geometry.CalcOffset(view.GetTextViewHostOffset());
                geometry.Offset = new Point(-ptOffset.X, -ptOffset.Y);    
                return geometry;
            }
            catch
            {
                return geometry;
            }
        }

        /// <summary>
        /// Moves `startRect` right by `ColumnWidth` times the offset difference and keeps its top
        /// and size. From offset 4 to offset 10 with width 8, it shifts by 48.
        /// </summary>
        private static Rect CalculateCharRect(TextView view, Rect startRect, SourcePoint startSourcePoint, SourcePoint endSourcePoint)
        {
            int nStartOffset = startSourcePoint.Offset;
            int nEndOffset = endSourcePoint.Offset;

            int nSymbolsDiff = nEndOffset - nStartOffset;

            double fSymbolWidth = (double)view.ColumnWidth * (double)nSymbolsDiff;

            double x1 = startRect.Left + fSymbolWidth;
            double y1 = startRect.Top;

            Rect rcEnd = new Rect(x1, y1, startRect.Width, startRect.Height);
            return rcEnd;
        }
        #endregion

        #region CalculateGeometry
        /// <summary>
        /// Returns the cached geometry while the view position and range match. Otherwise it
        /// measures again and stores the new result.
        /// </summary>
        protected ElementFrameGeometry CalculateAndCacheGeometry(TextView view, SourceRange range, Point startFraction, Point endFraction)
        {
            if (_CalculatedGeometry != null && _CalculatedGeometry.IsValid(view, range))
                return _CalculatedGeometry.Geometry;

            ElementFrameGeometry geometry = CalcGeometry(view, range,startFraction,endFraction);

            if (_CalculatedGeometry != null)
                _CalculatedGeometry.Cache(view, geometry, range);

            return geometry;
        }
        protected virtual ElementFrameGeometry CalculateGeometry(Point startFraction, Point endFraction)
        {
            return CalculateAndCacheGeometry(View, Range, startFraction, endFraction);
        }

        /// <summary>
        /// Computes the geometry directly, without any instance cache or history tracking.
        /// </summary>
        internal static ElementFrameGeometry CalculateGeometry(TextView view, SourceRange range, Point startFraction, Point endFraction)
        {
            return CalcGeometry(view, range, startFraction, endFraction);
        }
        #endregion

        #region IElementFrame and IElementFrameWithRange Interface Implementation
        /// <summary>
        /// Unhooks from the document's `History`. It returns early if the document or its history
        /// is null, so a second call does nothing.
        /// </summary>
        public virtual void CleanUp()
        {
            if (_Document == null || _Document.History == null)
                return;


            _Document.History.BeforeClear -= ehBeforeClearHistory;
            _Document.History.AfterClear -= ehAfterClearHistory;

            _Document = null;
            _View = null;
            _History = null;
            _Range = SourceRange.Empty;

            _CalculatedGeometry = null;
        }

        public virtual ElementFrameGeometry CalculateGeometry()
        {
            // Zero fractions place both points at the top-left corner of their character cells.
            return CalculateGeometry(Point.Zero, Point.Zero);
        }

        public IElementFrame GetBaseFrame() { return null; }
        #endregion

        #region IViewElementFrame Member
        public TextView View { get { return _View; } }
        /// <summary>
        /// The tracked range for the current text, derived from `_Range` and the history branch on
        /// each read.
        /// </summary>
        public virtual SourceRange Range { get { return GetTransformedRange(_Range); } }
        /// <summary>
        /// The setter stores the value it is given.
        /// </summary>
        public virtual bool NeedChecksInView { get { return _NeedChecksInView; } set { _NeedChecksInView = value; } }
        TextView IViewElementFrame.TextView { get { return View; } }
        #endregion
    }
}
