/*
 * Computes screen positions for popup forms placed relative to the active text view's caret, a
 * language element, a single line, a view or the IDE main window. The element and line paths
 * measure the target in view coordinates, convert it to screen points, and pass it to
 * PositionFormNearPoint, which builds a normalized target rectangle and asks GetLocationNearRect
 * for a spot. GetLocationNearRect tries the free strips right of, below, left of and above the
 * target inside the screen working area, then falls back to the container's bottom-right corner.
 * MoveToBestPosition first uses the PreviewPosition value, and for NotHideCode a count of covered
 * lines, to decide whether to move at all.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Win32.Structs;
using DevExpress.CodeRush.Diagnostics.General;


namespace DevExpress.CodeRush.Core
{
    public class LocationHelper
    {
        /// <summary>
        /// Private so the class is used only through its static members.
        /// </summary>
        private LocationHelper()
        {
        }
        /// <summary>
        /// Shifts innerRect left or up where it overhangs outer's right or bottom, then right or
        /// down where it overhangs left or top, so the left and top edges win when inner is bigger
        /// than outer. An empty outer counts as containing anything. innerRect is replaced only
        /// when the result fits or moveAlways is set. Example: outer (0,0,100,100), inner
        /// (80,10,40,20): Right 120 &gt; 100 moves X to 60, the rect fits, and true is returned.
        /// </summary>
        private static bool EnsureRectInContainer(Rectangle outerRect, bool moveAlways, ref Rectangle innerRect)
        {
            Rectangle _newRct = innerRect;

            if (outerRect.IsEmpty || outerRect.Contains(_newRct))
                return true;

            if (_newRct.Right > outerRect.Right)
                _newRct.Location = new Point(_newRct.Location.X + outerRect.Right - _newRct.Right, _newRct.Location.Y);

            if (_newRct.Bottom > outerRect.Bottom)
                _newRct.Location = new Point(_newRct.Location.X, _newRct.Location.Y + outerRect.Bottom - _newRct.Bottom);

            // Because this runs after the right shift, an inner rect wider than outer ends up
            // flush with outer's left edge, still overhanging on the right, and Contains below
            // then returns false.
            if (_newRct.Left < outerRect.Left)
                _newRct.Location = new Point(outerRect.Left, _newRct.Top);

            if (_newRct.Top < outerRect.Top)
                _newRct.Location = new Point(_newRct.Left, outerRect.Top);

            bool _contains = outerRect.Contains(_newRct);
            if (_contains || moveAlways)
                innerRect = _newRct;

            return _contains;
        }
        /// <summary>
        /// Puts the rect 5 pixels inside the container's bottom-right corner, keeping its size,
        /// with no clamping. Example: container (0,0,1000,800) and a 200x100 rect give location
        /// (795,695). An empty container leaves the rect unchanged.
        /// </summary>
        private static void PlaceToRightBottom(Rectangle containerRect, ref Rectangle rectToPlace)
        {
            if (containerRect.IsEmpty)
                return;
            int _gap = 5;
            int _left = containerRect.Right - rectToPlace.Width - _gap;
            int _top = containerRect.Bottom - rectToPlace.Height - _gap;
            rectToPlace = new Rectangle(_left, _top, rectToPlace.Width, rectToPlace.Height);
        }
        /// <summary>
        /// This and the next three helpers return the strip of outer lying beside inner, spanning
        /// outer's full height for left and right and its full width for top and bottom. A strip is
        /// empty when inner reaches or passes that edge of outer. Example: outer (0,0,1000,800),
        /// inner (300,200,50,20) give left (0,0,300,800), top (0,0,1000,200), right (350,0,650,800)
        /// and bottom (0,220,1000,580).
        /// </summary>
        private static Rectangle GetLeftRect(Rectangle outerRange, Rectangle innerRange)
        {
            if (innerRange.Left <= outerRange.Left)
                return Rectangle.Empty;
            int _width = innerRange.Left - outerRange.Left;
            int _height = outerRange.Height;
            Rectangle _leftRect = new Rectangle(outerRange.Left, outerRange.Top, _width, _height);
            return _leftRect;
        }
        private static Rectangle GetTopRect(Rectangle outerRange, Rectangle innerRange)
        {
            if (innerRange.Top <= outerRange.Top)
                return Rectangle.Empty;
            int _width = outerRange.Width;
            int _height = innerRange.Top - outerRange.Top;
            Rectangle _topRect = new Rectangle(outerRange.Left, outerRange.Top, _width, _height);
            return _topRect;
        }
        private static Rectangle GetRightRect(Rectangle outerRange, Rectangle innerRange)
        {
            if (innerRange.Right >= outerRange.Right)
                return Rectangle.Empty;
            int _width = outerRange.Right - innerRange.Right;
            int _height = outerRange.Height;
            Rectangle _rightRect = new Rectangle(innerRange.Right, outerRange.Top, _width, _height);
            return _rightRect;
        }
        private static Rectangle GetBottomRect(Rectangle outerRange, Rectangle innerRange)
        {
            if (innerRange.Bottom >= outerRange.Bottom)
                return Rectangle.Empty;
            int _width = outerRange.Width;
            int _height = outerRange.Bottom - innerRange.Bottom;
            Rectangle _bottomRect = new Rectangle(outerRange.Left, innerRange.Bottom, _width, _height);
            return _bottomRect;
        }
        /// <summary>
        /// Centers the form on rect using its current Bounds size. Only negative coordinates are
        /// clamped to 0, so a form larger than rect can still extend past its right or bottom edge.
        /// </summary>
        private static void PositionFormInRectCenter(Form form, Rectangle rect)
        {
            Point _center = new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
            Point _location = new Point(_center.X - form.Bounds.Width / 2, _center.Y - form.Bounds.Height / 2);
            if (_location.X < 0)
                _location.X = 0;
            if (_location.Y < 0)
                _location.Y = 0;
            form.Location = _location;
        }
        /// <summary>
        /// Aligns bounds' bottom-right corner with rect's bottom-right corner, with no gap, and
        /// clamps negative coordinates to 0. Example: rect (100,50,800,600) and bounds 200x100 give
        /// (700,550,200,100).
        /// </summary>
        private static Rectangle GetPositionInRectCorner(Rectangle bounds, Rectangle rect)
        {
            Point _point = new Point(rect.Right, rect.Bottom);
            Point _location = new Point(_point.X - bounds.Width, _point.Y - bounds.Height);
            if (_location.X < 0)
                _location.X = 0;
            if (_location.Y < 0)
                _location.Y = 0;
            return new Rectangle(_location, bounds.Size);
        }
        private static void PositionFormInRectCorner(Form form, Rectangle rect)
        {
            if (form == null)
                return;

            Rectangle r = GetPositionInRectCorner(form.Bounds, rect);
            form.Location = r.Location;
        }
        /// <summary>
        /// Centers on the full bounds, not the working area, of the screen that holds the active
        /// view. Does nothing when there is no view or its bounds are empty.
        /// </summary>
        private static void PositionFormInScreenCenter(Form form)
        {
            TextView _textView = CodeRush.TextViews.Active;
            if (_textView == null)
                return;
            Rectangle _viewBounds = _textView.ScreenBounds;
            Screen _screen = Screen.FromRectangle(_viewBounds);
            if (_viewBounds.IsEmpty || _screen == null)
                return;
            Rectangle _screenBounds = _screen.Bounds;
            PositionFormInRectCenter(form, _screenBounds);
        }
        /// <summary>
        /// The screen is chosen from startPoint, and its working area bounds the result. Example
        /// with lineUpTextBoxWithCaret, caret at (400,300) and LineHeight 16: the preferred
        /// location is (390,320), just below the caret line and slightly left of it.
        /// </summary>
        private static void PositionFormNearPoint(Form form, Point startPoint, Point endPoint, bool lineUpTextBoxWithCaret)
        {
            TextView _textView = CodeRush.TextViews.Active; 
            if (_textView == null || startPoint.IsEmpty || endPoint.IsEmpty)
                return;
            Screen _screen = Screen.FromPoint(startPoint);
            Rectangle _screenBounds = _screen.WorkingArea;
            // use min and max values to detect real screen start and end points
            // start and end points can be swapped
            int _left = System.Math.Min(startPoint.X, endPoint.X);
            int _top = System.Math.Min(startPoint.Y, endPoint.Y);
            int _right = System.Math.Max(startPoint.X, endPoint.X);
            int _bottom = System.Math.Max(startPoint.Y, endPoint.Y);
            // When start and end are the same point, as for the caret, the rect has zero size, and
            // GetLocationNearRect then only keeps the preferred rect inside the working area.
            Rectangle _textRect = new Rectangle(_left, _top, _right - _left, _bottom - _top);
            Point _preferredFormLocation = _textRect.Location;
            // detect the link text box position near the selected point
            // cannot fully detect and display for multiline point range
            if (lineUpTextBoxWithCaret)
            {
                int _horzDeltaFix = 10;
                int _endpointLineHeight = _textView.LineHeight;
                _preferredFormLocation = new Point(_preferredFormLocation.X - _horzDeltaFix, _preferredFormLocation.Y + _endpointLineHeight + 4);
            }
            // take care of text box correct position
            form.StartPosition = FormStartPosition.Manual;
            Rectangle _formRectPreferred = new Rectangle(_preferredFormLocation, form.Size);
            form.Location = GetLocationNearRect(_formRectPreferred, _screenBounds, _textRect);
        }

        /// <summary>
        /// Uses the first child's start, and GetElementEndPoint uses the last child's end, so the
        /// measured span follows the element's children. An element with no children falls back to
        /// its own range.
        /// </summary>
        private static SourcePoint GetElementStartPoint(LanguageElement element)
        {
            if (element.FirstChild != null)
                element = element.FirstChild;
            return element.Range.Start;
        }
        private static SourcePoint GetElementEndPoint(LanguageElement element)
        {
            if (element.LastChild != null)
                element = element.LastChild;
            return element.Range.End;
        }
        /// <summary>
        /// Returns corners in view coordinates, and the caller converts them to screen points. If
        /// measuring throws, the exception is logged and the empty rectangle is used. A rect with
        /// no height gets one line height, so a single-line element still has a usable target area.
        /// </summary>
        private static void GetElementBorders(TextView view, LanguageElement element, out Point startPoint, out Point endPoint)
        {
            SourcePoint _startSource = GetElementStartPoint(element);
            SourcePoint _endSource = GetElementEndPoint(element);
            SourceRange _range = new SourceRange(_startSource, _endSource);

            Rectangle _elRect = Rectangle.Empty;
            try
            {
                _elRect = CodeRush.Graphics.GetRectangleFromMaxRange(view, _range);
            }
            catch (System.Exception ex)
            {
                Log.SendException("QuickNav : exception during definition of element borders", ex);
            }

            if (_elRect.Height <= 0)
                _elRect.Height += view.LineHeight;

            startPoint = _elRect.Location;
            endPoint = new Point(_elRect.Right, _elRect.Bottom);
        }
        /// <summary>
        /// Spans the line from its first non-whitespace character to its end, in view coordinates.
        /// The points stay Point.Empty for a missing document or an empty line, and
        /// MoveToBestPosition then skips the move.
        /// </summary>
        private static void GetLineBorders(TextView view, int lineNumber, out Point startPoint, out Point endPoint)
        {
            startPoint = Point.Empty;
            endPoint = Point.Empty;
            TextDocument _textDoc = view.TextDocument;
            if (_textDoc == null)
                return;
            string _lineString = _textDoc.GetLine(lineNumber);
            if (CodeRush.StrUtil.IsNullOrEmpty(_lineString))
                return;
            int _lineStartIndex = CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(_lineString);
            int _lineEndIndex = _lineString.Length;
            startPoint = view.GetPoint(lineNumber, _lineStartIndex);
            endPoint = view.GetPoint(lineNumber, _lineEndIndex);
        }
        /// <summary>
        /// Elements of these kinds are measured by their own range in GetLinesRegion instead of by
        /// their first child's.
        /// </summary>
        private static bool IsHighLevel(LanguageElement element)
        {
            return (element.ElementType == LanguageElementType.Namespace ||
                element.ElementType == LanguageElementType.Block ||
                element.ElementType == LanguageElementType.Comment ||
                element.ElementType == LanguageElementType.BlockComment ||
                element.ElementType == LanguageElementType.Class ||
                element.ElementType == LanguageElementType.Interface ||
                element.ElementType == LanguageElementType.Structure ||
                element.ElementType == LanguageElementType.File);
        }
        private static void GetLinesRegion(LanguageElement element, out int startLine, out int endLine)
        {
            startLine = 0;
            endLine = 0;
            if (element == null)
                return;
            SourceRange _range = element.Range;
            if (element.NodeCount == 0 || IsHighLevel(element))
            {
                startLine = _range.Start.Line;
                endLine = _range.End.Line;
                return;
            }
            _range = element.FirstChild.Range;
            startLine = _range.Start.Line;
            endLine = _range.End.Line;
            if (startLine == 0 || endLine == 0)
            {
                _range = element.Range;
                startLine = _range.Start.Line;
                endLine = _range.End.Line;
            }
        }
        /// <summary>
        /// Measures the line from column 1 to the lesser of its length and the visible column
        /// count, in screen coordinates. Example with line start X 100 and end X 500: a form at X
        /// 480 gives deltaStart 380 and deltaEnd 20, and 180 &lt; 380 means not hidden. A form at X
        /// 400 gives 300 and 100, and 900 &gt;= 300 means hidden.
        /// </summary>
        private static bool IsLineHiddenByForm(Form form, TextView view, int lineNumber)
        {
            TextDocument _textDoc = view.TextDocument;
            if (_textDoc == null)
                return false;
            string _lineString = _textDoc.GetLine(lineNumber);
            if (CodeRush.StrUtil.IsNullOrEmpty(_lineString))
                return false;
            int _lineEnd = System.Math.Min(view.LengthOfLine(lineNumber), view.VisibleColumnCount);
            Point _lineStartPt = view.GetPoint(lineNumber, 1);
            Point _lineEndPt;
            try
            {
                _lineEndPt = view.GetPoint(lineNumber, _lineEnd);
            }
            catch
            {
                // If the end column cannot be mapped, the line is treated as a single point at its
                // start.
                _lineEndPt = _lineStartPt;
            }
            POINT _lineStartScreen = (POINT)view.ToScreenPoint(_lineStartPt);
            POINT _lineEndScreen = (POINT)view.ToScreenPoint(_lineEndPt);
            // Line located under form
            if ((form.Location.Y > _lineStartScreen.Y + view.LineHeight + 2) || (form.Location.Y + form.Size.Height < _lineStartScreen.Y - 2))
                return false;
            int _deltaStart = (form.Location.X - _lineStartScreen.X);
            int _deltaEnd = (_lineEndScreen.X - form.Location.X);
            if (_deltaEnd < 0 || _deltaEnd * 9 < _deltaStart)
                return false;
            return true;
        }
        /// <summary>
        /// Counts covered and uncovered lines in the inclusive range. The code counts as hidden
        /// when hidden * 6 &gt; visible. Example with 10 lines: 2 hidden gives 12 &gt; 8, true, and
        /// 1 hidden gives 6 &gt; 9, false.
        /// </summary>
        private static bool IsCodeHiddenByForm(Form form, TextView view, int startLine, int endLine)
        {
            int _hidden = 0;
            int _visible = 0;
            for (int _line = startLine; _line <= endLine; _line++)
            {
                if (IsLineHiddenByForm(form, view, _line))
                    _hidden++;
                else
                    _visible++;
            }
            return _hidden * 6 > _visible;
        }
        private static bool IsCodeHiddenByForm(Form form, TextView view, LanguageElement element)
        {
            int _startLine;
            int _endLine;
            GetLinesRegion(element, out _startLine, out _endLine);
            return IsCodeHiddenByForm(form, view, _startLine, _endLine);
        }
        /// <summary>
        /// Force always asks for a move, and NotHideCode asks for one only when the form covers the
        /// element's code. Any other value asks for none. NeedMoveNearLine applies the same rule to
        /// one line.
        /// </summary>
        private static bool NeedMoveNearElement(Form form, TextView view, LanguageElement element, PreviewPosition previewPosition)
        {
            if (previewPosition == PreviewPosition.Force)
                return true;
            if (previewPosition == PreviewPosition.NotHideCode)
                return IsCodeHiddenByForm(form, view, element);
            return false;
        }
        private static bool NeedMoveNearLine(Form form, TextView view, int line, PreviewPosition previewPosition)
        {
            if (previewPosition == PreviewPosition.Force)
                return true;
            if (previewPosition == PreviewPosition.NotHideCode)
                return IsLineHiddenByForm(form, view, line);
            return false;
        }

        /// <summary>
        /// A point becomes a zero-size target, which takes the empty-target branch of
        /// GetLocationNearRect, so the form is only kept inside the container.
        /// </summary>
        public static Point GetLocationNearPoint(Rectangle formRect, Rectangle containerRect, Point targetPoint)
        {
            return GetLocationNearRect(formRect, containerRect, new Rectangle(targetPoint, new Size(0, 0)));
        }
        /// <summary>
        /// Computes a location without moving any form. A target no larger than 1x1 is treated as a
        /// point, because &amp;&amp; binds tighter than ||. Each side attempt passes moveAlways
        /// false, so a failed attempt leaves _result unchanged for the next one. Example: container
        /// (0,0,1000,800), target (300,200,50,20), form (300,200,200,100). The right strip
        /// (350,0,650,800) shifts X to 350, the form fits, and (350,200) is returned.
        /// </summary>
        public static Point GetLocationNearRect(Rectangle formRect, Rectangle containerRect, Rectangle targetRect)
        {
            Rectangle _result = formRect;
            // If target rect is empty - move between margins
            if (targetRect.IsEmpty || targetRect.Width <= 1 && targetRect.Height <= 1)
            {
                EnsureRectInContainer(containerRect, true, ref _result);
                return _result.Location;
            }
            Rectangle _leftRect = GetLeftRect(containerRect, targetRect);
            Rectangle _topRect = GetTopRect(containerRect, targetRect);
            Rectangle _rightRect = GetRightRect(containerRect, targetRect);
            Rectangle _bottomRect = GetBottomRect(containerRect, targetRect);
            // Try place form to the best sides first
            if (EnsureRectInContainer(_rightRect, false, ref _result))
                return _result.Location;
            if (EnsureRectInContainer(_bottomRect, false, ref _result))
                return _result.Location;
            if (EnsureRectInContainer(_leftRect, false, ref _result))
                return _result.Location;
            if (EnsureRectInContainer(_topRect, false, ref _result))
                return _result.Location;
            // If form not placed - place it to the right bottom corner
            PlaceToRightBottom(containerRect, ref _result);
            return _result.Location;
        }
        /// <summary>
        /// A caret with an empty position or on a line that is not visible sends the form to the
        /// screen center. Otherwise the caret's screen point serves as both ends of the target,
        /// with the caret line-up offset.
        /// </summary>
        public static void PositionFormNearCaret(Form form)
        {
            TextView _textView = CodeRush.TextViews.Active;
            if (_textView == null || _textView.Caret == null)
                return;
            SourcePoint _startPoint = _textView.Caret.SourcePoint;
            if (_startPoint.IsEmpty || !_textView.Lines.IsVisible(_startPoint.Line))
                PositionFormInScreenCenter(form);
            else
            {
                Point _screenStartPoint = _textView.GetScreenPoint(_startPoint);
                if (_screenStartPoint.IsEmpty)
                    return;
                PositionFormNearPoint(form, _screenStartPoint, _screenStartPoint, true);
            }
        }
        /// <summary>
        /// Centers on the IDE main window rectangle read through the native GetWindowRect of
        /// CodeRush.IDE.Handle.
        /// </summary>
        private static void PositionFormInVSWindow(Form form)
        {
            RECT _vsWndRect = NativeMethods.GetWindowRect((HWND)CodeRush.IDE.Handle);
            PositionFormInRectCenter(form, _vsWndRect.ToRectangle());
        }
        public static void PositionFormInVSCorner(Form form)
        {
            RECT _vsWndRect = NativeMethods.GetWindowRect((HWND)CodeRush.IDE.Handle);
            PositionFormInRectCorner(form, _vsWndRect.ToRectangle());
        }
        /// <summary>
        /// Computes the corner placement without moving anything, for callers that position the
        /// window themselves.
        /// </summary>
        public static Rectangle GetPositionInVSCorner(Rectangle bounds)
        {
            RECT rect = NativeMethods.GetWindowRect((HWND)CodeRush.IDE.Handle);

            return GetPositionInRectCorner(bounds, rect.ToRectangle());
        }
        /// <summary>
        /// Places a form (e.g. a quick navigation window) inside the current view (and not the VS window)
        /// </summary>
        public static void PositionFormInViewCorner(TextView view, Form form)
        {
            if (view == null)
                return;

            Rectangle viewBounds = view.ScreenBounds;
            PositionFormInRectCorner(form, viewBounds);
        }
        /// <summary>
        /// Places a form (e.g. a quick navigation window) inside the current view (and not the VS window)
        /// </summary>
        public static void PositionFormInViewCorner(Form form)
        {
            PositionFormInViewCorner(CodeRush.TextViews.Active, form);
        }
        /// <summary>
        /// Places the form near the caret when a text view is active, otherwise centers it on the
        /// IDE main window.
        /// </summary>
        public static void PositionForm(Form form)
        {
            TextView _textView = CodeRush.TextViews.Active;
            if (_textView != null)
                PositionFormNearCaret(form);
            else
                PositionFormInVSWindow(form);
        }
        /// <summary>
        /// Returns without moving when form or view is null, when previewPosition is NotMove, or
        /// when NeedMoveNearElement says the form may stay.
        /// </summary>
        public static void MoveToBestPosition(Form form, TextView view, LanguageElement element, PreviewPosition previewPosition)
        {
            if (form == null || view == null || previewPosition == PreviewPosition.NotMove)
                return;
            if (!NeedMoveNearElement(form, view, element, previewPosition))
                return;
            Point _startPoint;
            Point _endPoint;
            GetElementBorders(view, element, out _startPoint, out _endPoint);
            // Element borders come back in view coordinates and are converted here; line borders
            // are converted in the line overload.
            _startPoint = view.ToScreenPoint(_startPoint);
            _endPoint = view.ToScreenPoint(_endPoint);
            // A point that converts to Point.Empty cancels the move.
            if (!_startPoint.IsEmpty && !_endPoint.IsEmpty)
                PositionFormNearPoint(form, _startPoint, _endPoint, false);
        }
        /// <summary>
        /// Follows the same steps as the element overload, but measures the single line from its
        /// first non-whitespace character to its end.
        /// </summary>
        public static void MoveToBestPosition(Form form, TextView view, int lineNumber, PreviewPosition previewPosition)
        {
            if (form == null || view == null || previewPosition == PreviewPosition.NotMove)
                return;
            if (!NeedMoveNearLine(form, view, lineNumber, previewPosition))
                return;
            Point _startPoint;
            Point _endPoint;
            GetLineBorders(view, lineNumber, out _startPoint, out _endPoint);
            if (!_startPoint.IsEmpty && !_endPoint.IsEmpty)
                PositionFormNearPoint(form, view.ToScreenPoint(_startPoint), view.ToScreenPoint(_endPoint), false);
        }
    }
}
