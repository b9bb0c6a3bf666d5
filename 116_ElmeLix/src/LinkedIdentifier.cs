/*
 * Wraps a range of editor text, bounded by two edit points, as one linked identifier inside a
 * shared list, and paints, edits and propagates that text. A factory picks the identifier class
 * from the runtime type of its data object, and each identifier registers with its list on
 * construction and unregisters on disposal. Text set on an identifier passes through an
 * in-formatter and an affix, and text sent to the list's other links passes through the affix and
 * then an out-formatter. Every move or text change first pushes an undo unit holding the current
 * range, so undo can put the bounds back.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using System;
using System.ComponentModel;
using System.Drawing;

namespace ElmeLix {
    /*
     * # Factory #
     */
    internal sealed class LidFactory {
        private LidFactory() {
        }

        /// <summary>
        /// Tests the runtime type of the data in a fixed order and the first match wins, so if one
        /// data type derives from another, this order decides which class is built; data matching
        /// none of the tests gets the base LinkedIdentifier.
        /// </summary>
        public static LinkedIdentifier New(LidData data) {
            if(data is TypeAwareLidData)
                return new TypeAwareLinkedIdentifier((TypeAwareLidData)data);

            if(data is FormattableLidData)
                return new FormattableLinkedIdentifier((FormattableLidData)data);

            if(data is TextLidData)
                return new TextLinkedIdentifier((TextLidData)data);

            return new LinkedIdentifier(data);
        }
    }


    /*
     * # Lid Warning Hint #
     */
    public class LidWarningHint : LidHint {
        /// <summary>
        /// Ignores the colors passed in and always returns red for the border and pink for the
        /// fill, whatever the caller supplies.
        /// </summary>
        public override Color GetBorderColor(Color borderColor) {
            return Color.Red;
        }
        public override Color GetFillColor(Color fillColor) {
            return Color.Pink;
        }
    }


    /*
     * # Linked Identifier #
     */
    internal class LinkedIdentifier : DisposableObject, ILinkedIdentifier {
        private LinkedIdentifierList _List;//readonly
        /// <summary>
        /// Handle returned by the list when this identifier registers; Dispose passes it back to
        /// remove exactly this entry.
        /// </summary>
        private int _Cookie;
        internal EditPoint _Start;
        internal EditPoint _End;
        private ILinkClient _Client;//readonly
        private Propagation _Propagation;
        private string _PropagationGroup;
        /// <summary>
        /// Set by Visit and cleared by MakeWeak; with NotYetTouched propagation, it stops incoming
        /// propagation once the link has been visited.
        /// </summary>
        private bool _Touched;
        private bool _IsNavField;
        private bool _IsEnabled = true;
        /// <summary>
        /// Number of pixels added on every side of a rectangle when the gradient border is
        /// considered, so the rectangle grows by twice this value in width and in height.
        /// </summary>
        private int _Border;
        private LinkedIdentifierAffix _Affix;
        private string _InFormatterName;
        private string _OutFormatterName;
        /// <summary>
        /// Pushable state of the start point saved by MakePushable and written back by
        /// RestorePushableState; it starts as true, so a restore with no earlier save makes the
        /// start pushable.
        /// </summary>
        private bool _WasPushable = true;
        private bool _ReplacementPreviewWasActivated = false;


        public LinkedIdentifier(LidData data) {
            _List = data.List;
            _Start = CodeRush.EditPoints.New(data.TextDocument, data.Start, "LID start");
            _End = CodeRush.EditPoints.New(data.TextDocument, data.End, "LID end");
            _Client = data.Client;
            _Border = ReorderSelectorSign.GradientBorder;
            _Propagation = data.Propagation;
            _PropagationGroup = data.PropagationGroup;
            _IsNavField = data.IsNavField;
            // Registration happens before the formatter names are set and before the points are
            // anchored, so the list already holds this identifier while the rest of the setup
            // runs.
            _Cookie = _List.AddLinkedIdentifier(this);
            InFormatterName = data.InFormatterName;
            OutFormatterName = data.OutFormatterName;
            AnchorEditPoints();
        }
        public LinkedIdentifier(LinkedIdentifierList list, SourcePoint start, SourcePoint end, ILinkClient client) {
            if(list == null) throw new ArgumentNullException("list");
            if(client == null) throw new ArgumentNullException("client");

            _List = list;
            // The TextDocument property reads the document from _List, so _List must be assigned
            // before the edit points are created here.
            _Start = CodeRush.EditPoints.New(TextDocument, start, "LID start");
            _End = CodeRush.EditPoints.New(TextDocument, end, "LID end");
            _Client = client;
            // With no data object, this constructor always propagates, has no group and sets no
            // formatter names, so GetInText and GetOutText leave the text unchanged unless an
            // affix is set later.
            _Propagation = Propagation.Always;
            _PropagationGroup = null;
            _IsNavField = false;
            _Border = ReorderSelectorSign.GradientBorder;
            _Cookie = _List.AddLinkedIdentifier(this);
            AnchorEditPoints();
        }
        private void AnchorEditPoints() {
            //WARNING! DO NOT ANCHOR USING '_List.AnchorEditPoint(...)' OR YOU WILL GLITCH STORYBOARD! USE 'editpoint.UseStoring = true' TO ATTACH TO STORYBOARD
            if(_Start != null) _Start.UseStoring = true;
            if(_End != null) _End.UseStoring = true;
        }

        protected override void Dispose(bool disposing) {
            if(disposing) {
                // The dispose event is raised before the list entry is removed and the points are
                // released, so handlers still see a registered identifier with valid bounds.
                EventNexus.OnLinkedIdentifierDispose(new LinkedIdentifierEventArgs(this));

                _List.RemoveLinkedIdentifier(_Cookie);
                if(_Start != null) {
                    _Start.Dispose();
                    // Nulling the points lets Range, Text, StartPoint, EndPoint and WasRestored
                    // detect a disposed identifier and return empty values instead of using
                    // released points.
                    _Start = null;
                }
                if(_End != null) {
                    _End.Dispose();
                    _End = null;
                }
            }
        }
        /// <summary>
        /// Incoming text is run through the named in-formatter first and the affix second; an empty
        /// or null formatter name skips formatting and a null affix skips the affix step.
        /// </summary>
        protected virtual string GetInText(string text) {
            string result = text;
            if(!string.IsNullOrEmpty(_InFormatterName))
                result = CodeRush.Strings.Get(_InFormatterName, result);
            if(_Affix != null)
                result = _Affix.GetInText(result);
            return result;
        }
        protected virtual string GetOutText(string text) {
            string result = text;
            // Out text gets the affix first and then the formatter, the reverse of GetInText, so
            // text leaving a link undoes what entering it did.
            if(_Affix != null)
                result = _Affix.GetOutText(result);
            if(!string.IsNullOrEmpty(_OutFormatterName))
                result = CodeRush.Strings.Get(_OutFormatterName, result);
            return result;
        }

        // == Protected ==//

        protected LinkedIdentifierList InnerList { get { return _List; } }
        protected EditPoint Start { get { return _Start; } }
        protected EditPoint End { get { return _End; } }
        protected ILinkClient Client { get { return _Client; } }

        // == Private ==//

        public bool CanPropagate {
            // Nav fields and disabled links never send text; otherwise only Always and
            // NotYetTouched propagation send, and the touched flag is not checked here, unlike on
            // the receiving side.
            get {
                if(_IsNavField || !_IsEnabled)
                    return false;
                return _Propagation == Propagation.Always || _Propagation == Propagation.NotYetTouched;
            }
        }
        internal bool CanReceivePropagation(string propagationGroup) {
            if(_IsNavField || !_IsEnabled)
                return false;
            // Groups must match exactly, so a link with a null group only receives from senders
            // whose group is also null.
            bool propagationGroupIsValid = (propagationGroup == _PropagationGroup);
            // A NotYetTouched link accepts text only until Visit marks it touched; an Always link
            // accepts it every time.
            bool wasNotYetTouched = (_Propagation == Propagation.Always || (_Propagation == Propagation.NotYetTouched && !_Touched));
            return propagationGroupIsValid && wasNotYetTouched;
        }
        private void PaintEmptyIdentifier(EditorPaintEventArgs ea, Color borderColor) {
            // Draws an I-beam marker for an empty link: a vertical line one line high, plus
            // two-pixel serifs on each side at the top and bottom that leave the center pixel
            // open, spanning x-2 to x+2 like the 5-pixel rectangle GetRect uses for empty links.
            Point start = ea.GetPoint(_Start.ToSourcePoint());
            Point end = new Point(start.X, start.Y + ea.LineHeight - 1);
            using(Pen pen = new Pen(borderColor)) {
                ea.Graphics.DrawLine(pen, start.X, start.Y + 1, end.X, end.Y - 1);
                ea.Graphics.DrawLine(pen, start.X - 2, start.Y, start.X - 1, start.Y);
                ea.Graphics.DrawLine(pen, start.X + 1, start.Y, start.X + 2, start.Y);
                ea.Graphics.DrawLine(pen, end.X - 2, end.Y, end.X - 1, end.Y);
                ea.Graphics.DrawLine(pen, end.X + 1, end.Y, end.X + 2, end.Y);
            }
        }
        private bool ContainsCaret() {
            // Returns false when the list is inactive, there is no document, or the document has
            // no active view.
            if(!Active || TextDocument == null) return false;
            TextView view = TextDocument.ActiveView;
            if(view == null) return false;
            SourcePoint caret = view.Caret.SourcePoint;
            return Contains(caret);
        }
        private void InsertPrefix(LinkedIdentifierAffix affix) {
            string prefix = affix.Prefix;
            if(string.IsNullOrEmpty(prefix)) return;

            TextDocument doc = TextDocument;
            // The start is made pushable only for the prefix insert, and its earlier state is put
            // back in finally even if the insert throws.
            bool wasPushable = _Start.IsPushable;
            try {
                _Start.IsPushable = true;
                SourcePoint point = Range.Start;
                // The insert point is the range start moved left by PrefixOffset; with an offset
                // of 0 the prefix goes exactly at the start.
                point.Offset -= affix.PrefixOffset;
                doc.InsertText(point, prefix);
            }
            finally {
                _Start.IsPushable = wasPushable;
            }
        }
        private void InsertSuffix(LinkedIdentifierAffix affix) {
            string suffix = affix.Suffix;
            if(string.IsNullOrEmpty(suffix)) return;

            TextDocument doc = TextDocument;
            bool wasPushable = _End.IsPushable;
            try {
                // The end is made non-pushable for the suffix insert, the opposite of the setting
                // used for the prefix, and its earlier state is put back afterwards.
                _End.IsPushable = false;
                SourcePoint point = Range.End;
                // The insert point is the range end moved right by SuffixOffset.
                point.Offset += affix.SuffixOffset;
                doc.InsertText(point, suffix);
            }
            finally {
                _End.IsPushable = wasPushable;
            }
        }



        public void AddRangeRestoreUndo() {
            AddRangeRestoreUndo(Range);
        }
        public void AddRangeRestoreUndo(SourceRange range) {
            // Empty ranges get no undo unit, so moving the bounds of an empty link cannot be
            // undone through this path.
            if(range.IsEmpty) return;
            CodeRush.UndoStack.Add(TextDocument, new RangeRestoreUndoUnit(this, range));
        }
        public bool Contains(SourcePoint point) {
            SourcePoint startPoint = _Start.ToSourcePoint();
            // CompareTo is used for both ends, and the ends are inclusive, so a point
            // exactly at the start or end counts as inside.
            if(startPoint.CompareTo(point) > 0) return false;
            if(_End.ToSourcePoint().CompareTo(point) < 0) return false;
            return true;
        }
        public bool Contains(SourcePoint[] points) {
            // Every point must lie inside, so an empty array returns true.
            for(int i = 0; i < points.Length; i++) {
                if(!Contains(points[i]))
                    return false;
            }
            return true;
        }
        public bool Contains(SourcePoint point1, SourcePoint point2) {
            return Contains(point1) && Contains(point2);
        }
        public bool Contains(SourceRange range) {
            // Compares against Top and Bottom rather than Start and End, and both ends are
            // inclusive.
            return _Start.ToSourcePoint() <= range.Top && range.Bottom <= _End.ToSourcePoint();
        }
        public void ResetText() {
            TextView view = CodeRush.TextViews.Active;
            if(view == null) return;
            int start, end;
            // The selection values are read into end and start and written back in the same
            // swapped order, so the selection keeps its direction.
            view.Selection.Get(out end, out start);
            int oldTextLength = Text.Length;
            // Reassigning the current text runs it through GetInText again and records an undo
            // unit; if formatting changes the length, both selection positions shift by the
            // difference, e.g. text growing from 5 to 7 characters moves both by 2.
            Text = Text;
            int newTextLength = Text.Length;
            if(newTextLength != oldTextLength) {
                int diff = newTextLength - oldTextLength;
                start += diff;
                end += diff;
            }
            view.Selection.Set(end, start);
        }

        /// <summary>Performs calculation of rectangle coordinates.</summary>
        /// <param name="considerGradient">Flag defining whether linked graphics should take into account that line is painted with strange gradient border.</param>
        private Rectangle GetRect(TextView view, SourceRange range, bool considerGradient) {
            // Uses the pixel one step left of the start for the one-pixel border, and the point
            // after the last character so the last cell is covered.
            Point start = view.GetPoint(range.Start);
            --start.X; //Account for 1 pixel border

            Point end = view.GetPoint(range.End.Line, range.End.Offset + 1);
            // Adding one line height to the end point makes a single-line range exactly one line
            // tall.
            end.Y += view.LineHeight;

            // Min and Abs keep the rectangle's size positive even if the end point maps left of or
            // above the start.
            Point p = new Point(Math.Min(start.X, end.X), Math.Min(start.Y, end.Y));
            Size s = new Size(Math.Abs(end.X - start.X), Math.Abs(end.Y - start.Y));
            Rectangle rect = new Rectangle(p, s);
            if(considerGradient) {
                rect.Inflate(_Border, _Border);
            }
            return rect;
        }
        public Rectangle GetRect(TextView view) {
            return GetRect(view, false);
        }
        public Rectangle GetRect(TextView view, bool considerGradient) {
            // When the points compare unequal, the rectangle covers the whole range; otherwise the
            // empty link gets a 5-pixel-wide box centered on the start column, matching the I-beam
            // drawn by PaintEmptyIdentifier.
            if(_Start != _End) {
                SourceRange range = new SourceRange(_Start.ToSourcePoint(), _End.ToSourcePoint());
                return GetRect(view, range, considerGradient);
            }

            Point p = view.GetPoint(_Start.ToSourcePoint());
            return new Rectangle(p.X - 2, p.Y, 5, view.LineHeight);
        }
        public Rectangle GetRecentRect(TextView view) {
            return GetRecentRect(view, false);
        }
        public Rectangle GetRecentRect(TextView view, bool considerGradient) {
            SourceRange range = RecentRange;
            // Works on the bounds recorded before the last restore, and returns an empty rectangle
            // when there is no view, that range is empty, or its first line is off screen.
            if(view == null || range.IsEmpty || !view.Lines.IsVisible(range.Start.Line))
                return Rectangle.Empty;

            Rectangle rect = GetRect(view, range, considerGradient);
            if(rect.IsEmpty)
                return Rectangle.Empty;

            rect.Offset(-1, 0);//Adjust for linked identifier gradient border
            rect.Width++;//Adjust for linked identifier gradient border
            return rect;
        }
        public bool InsideTextField {
            get {
                // Looks up the text field at the link's start and counts the link as inside only
                // when that same field also contains the end.
                if(TextDocument.TextFieldCount == 0) return false;
                TextField @field = TextDocument.TextFields.GetFieldAt(_Start.ToSourcePoint());
                return @field != null && @field.Contains(_End.ToSourcePoint());
            }
        }

        /// <summary>Issues 'Invalidate rectangle' request to all linked document TextViews.</summary>
        public void Invalidate() {
            Invalidate(true);
        }
        /// <summary>Issues 'Invalidate rectangle' request to all linked document TextViews.</summary>
        /// <param name="considerBorders">Flag defining whether rectangle to invalidate should take into account that linked identifier is painted with border (e.g. gradient border).</param>
        public void Invalidate(bool considerBorders) {
            TextView[] views = TextDocument.GetTextViews();
            for(int i = 0; i < views.Length; i++) {
                // Only views that can paint through GDI are invalidated; other view kinds are
                // skipped.
                IGdiTextView gdiView = views[i] as IGdiTextView;
                if(gdiView != null) {
                    gdiView.Invalidate(GetRect(views[i], considerBorders));
                }
            }
        }
        /// <summary>Issues 'Invalidate rectangle' request to all linked document views (occurs after restore op).</summary>
        public void InvalidateRecentRange() {
            InvalidateRecentRange(true);
        }
        /// <summary>Issues 'Invalidate rectangle' request to all linked document views (occurs after restore op).</summary>
        /// <param name="considerBorders">Flag defining whether rectangle to invalidate should take into account that linked identifier is painted with border (e.g. gradient border).</param>
        public void InvalidateRecentRange(bool considerBorders) {
            TextView[] views = TextDocument.GetTextViews();
            if(views == null || views.Length == 0) return;
            for(int i = 0, count = views.Length; i < count; i++) {
                IGdiTextView gdiView = views[i] as IGdiTextView;
                if(gdiView != null) {
                    // Empty rectangles from hidden or empty recent ranges are not sent to the
                    // view.
                    Rectangle rect = GetRecentRect(gdiView as TextView, considerBorders);
                    if(!rect.IsEmpty)
                        gdiView.Invalidate(rect);
                }
            }
        }
        void ILinkedIdentifier.Invalidate() {
            // Calls made through the interface first check that the list's storage is active, then
            // repaint with borders considered.
            _List.Storage.CheckActive();
            Invalidate();
        }

        public virtual bool IsValidChar(char ch, string text, int position) {
            return _Client.IsValidInsert(ch, text, position);
        }
        public virtual int GetFirstInvaldCharIndex(string text) {
            return _Client.GetFirstInvaldCharIndex(text);
        }

        public void MoveEnd(SourcePoint point) {
            // Each move records the bounds it had before the move, so one undo step puts back the
            // earlier range.
            AddRangeRestoreUndo();
            _End.Move(point);
        }
        public void MoveEnd(int line, int offset) {
            AddRangeRestoreUndo();
            _End.Move(line, offset);
        }
        public void MoveEnd(int count) {
            AddRangeRestoreUndo();
            // Moves the end by count characters relative to its current position; a negative count
            // moves it back.
            _End.Move(_End.Position + count);
        }
        public void MoveStart(SourcePoint point) {
            AddRangeRestoreUndo();
            _Start.Move(point);
        }
        public void MoveStart(int line, int offset) {
            AddRangeRestoreUndo();
            _Start.Move(line, offset);
        }
        public void MoveStart(int count) {
            AddRangeRestoreUndo();
            _Start.Move(_Start.Position + count);
        }
        public bool IsVisible {
            get {
                TextView view = CodeRush.TextViews.Active;
                if(view == null) return false;
                // Visible when the start line or the end line is visible in the active view; with
                // no active view the link counts as hidden.
                return view.Lines.IsVisible(StartPoint) || view.Lines.IsVisible(EndPoint);
            }
        }
        public void Paint(EditorPaintEventArgs ea, Color borderColor, Color fillColor, Color disabledBorderColor, Color disabledFillColor,
                            Color navLinkColor, Color navFieldColor) {
            // Painting is skipped for links off screen, for links inside a text field, and for
            // views that do not paint through GDI.
            if(!IsVisible) return;
            if(InsideTextField) return;
            IGdiTextView view = ea.TextView as IGdiTextView;
            if(view == null) return;
            if(_Start != _End) {
                bool isTerminal = CodeRush.VSSettings.FontName == "Terminal";
                SourceRange range = new SourceRange(_Start.Line, _Start.Offset, _End.Line, _End.Offset);
                Rectangle rect = view.GetRectangleFromRange(range);
                rect.Offset(-1, 0);
                rect.Width += 2;
                // With the Terminal font, the rectangle is shifted up one pixel and the
                // highlighter gets a y-offset of 1 below.
                if(isTerminal) rect.Y--;
                bool isLinkActive = _List != null && _List.ActiveLink == this;
                // Nav fields are underlined, with a glowing underline when active; nav links
                // always get a glowing underline that takes the active flag; all other links get a
                // bordered highlight. Disabled links use the disabled colors throughout.
                if(IsNavField) {
                    --rect.Height;
                    if(isLinkActive) {
                        if(_IsEnabled)
                            GdiGlowingUnderline.Paint(ea.Graphics, navFieldColor, rect);
                        else
                            GdiGlowingUnderline.Paint(ea.Graphics, disabledBorderColor, rect);
                    }
                    else {
                        int top = rect.Bottom;
                        int left = rect.Left;
                        int right = rect.Right;
                        Color backgroundColor = CodeRush.VSSettings.BackgroundColor;
                        // Blending the nav color with the background once gives the main line
                        // color, and blending that result again gives a lighter edge color.
                        Color border = CodeRush.Color.Blend(navFieldColor, backgroundColor);
                        if(!_IsEnabled)
                            border = CodeRush.Color.Blend(disabledBorderColor, backgroundColor);
                        Color borderLight = CodeRush.Color.Blend(border, backgroundColor);
                        using(Pen borderLightPen = new Pen(borderLight))
                        using(Pen borderPen = new Pen(border)) {
                            // Draws a light line along the bottom edge, a stronger line one pixel
                            // narrower at each end on the same row, then light lines one row above
                            // and one row below, because top ends at bottom + 1.
                            ea.Graphics.DrawLine(borderLightPen, left, top, right, top);
                            ++left;
                            --right;
                            ea.Graphics.DrawLine(borderPen, left, top, right, top);
                            --top;
                            ea.Graphics.DrawLine(borderLightPen, left, top, right, top);
                            top += 2;
                            ea.Graphics.DrawLine(borderLightPen, left, top, right, top);
                        }
                    }
                }
                else if(IsNavLink) {
                    --rect.Height;
                    if(_IsEnabled)
                        GdiGlowingUnderline.Paint(ea.Graphics, navLinkColor, rect, isLinkActive);
                    else
                        GdiGlowingUnderline.Paint(ea.Graphics, disabledBorderColor, rect, isLinkActive);
                }
                else {
                    int borderThickness = 1;
                    int yOffset = isTerminal ? 1 : 0;
                    if(_IsEnabled) {
                        if(isLinkActive)
                            GdiTextHighlighter.PaintFocused(view as TextView, range, borderColor, borderThickness, yOffset);
                        else
                            GdiTextHighlighter.PaintUnfocused(view as TextView, range, borderColor, fillColor, borderThickness, yOffset);
                    }
                    else {
                        if(isLinkActive)
                            GdiTextHighlighter.PaintFocused(view as TextView, range, disabledBorderColor, borderThickness, yOffset);
                        else
                            GdiTextHighlighter.PaintUnfocused(view as TextView, range, disabledBorderColor, disabledFillColor, borderThickness, yOffset);
                    }
                }

            }
            else {
                // Empty links always get the I-beam marker, whatever their kind.
                if(_IsEnabled)
                    PaintEmptyIdentifier(ea, borderColor);
                else
                    PaintEmptyIdentifier(ea, disabledBorderColor);
            }
        }
        public string GetLinkOutText() {
            return GetOutText(Text);
        }
        public void PropogateText() {
            if(!CanPropagate)
                return;
            // The out-formatted text is computed once and sent to every other link; each receiver
            // then applies its own in-formatting through its Text setter.
            string propagationText = GetOutText(Text);
            TextView view = CodeRush.TextViews.Active;
            if(view == null) return;
            foreach(LinkedIdentifier link in _List) {
                if(link == this)
                    continue;

                SourceRange selectionRange = view.Selection.LogicalRange;

                // When the selection runs from the receiving link's start to this link's end, it
                // is saved before the receiver's text changes and restored and disposed
                // afterwards, even if receiving throws.
                bool doSelfRestore = (selectionRange.End == this.Range.End && selectionRange.Start == link.Range.Start);

                ISavedSelection savedSelection = null;
                try {
                    if(doSelfRestore)
                        savedSelection = view.Selection.Save();

                    link.ReceivePropagation(_PropagationGroup, propagationText);
                } finally {
                    if(doSelfRestore && savedSelection != null) {
                        savedSelection.Restore();
                        savedSelection.Dispose();
                    }
                }
            }
        }
        public void ReceivePropagation(string propogationGroup, string text) {
            if(!CanReceivePropagation(propogationGroup))
                return;
            // Setting Text applies this link's in-formatter and affix, records undo and raises the
            // changed event.
            Text = text;
        }
        public void ValidateClipRegion(EditorValidateClipRegionEventArgs ea) {
            // Skips validation when the start line is not visible.
            if(!ea.LineIsVisible(_Start.Line)) return;
            ea.ValidateRectangle(GetRect(ea.TextView));
        }
        public virtual LidData GetData() {
            // The base data carries only list, bounds, propagation, nav-field flag and client; the
            // group, formatter names and affix are not included, and subclasses can override this.
            return new LidData(_List, _Start.ToSourcePoint(), _End.ToSourcePoint(), _Propagation, _IsNavField, _Client);
        }
        public void TogglePropagationState() {
            // Nav fields keep their state. NavLinkFocused and NotYetTouched become Always, Always
            // becomes NavLinkFocused, and any other value is left as it is.
            if(_IsNavField) return;
            if(_Propagation == Propagation.NavLinkFocused || _Propagation == Propagation.NotYetTouched)
                _Propagation = Propagation.Always;
            else if(_Propagation == Propagation.Always)
                _Propagation = Propagation.NavLinkFocused;
        }
        public void Visit() {
            _Touched = true;
        }
        public int Compare(LinkedIdentifier link) {
            // A null argument sorts after this link; otherwise links are ordered by start and then
            // by end.
            if(link == null) return -1;
            SourceRange range = link.Range;
            if(this.Range.Start < range.Start) return -1;
            if(this.Range.Start > range.Start) return 1;
            if(this.Range.End < range.End) return -1;
            if(this.Range.End > range.End) return 1;
            return 0;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void MakeWeak() {
            // Makes the link receive propagation again until Visit marks it touched.
            _Propagation = Propagation.NotYetTouched;
            _Touched = false;
        }

        /// <summary>Enables internal editpoint pushing into pushable state (calling this is done aftere a new text was inserted).</summary>
        public void MakePushable() {
            //Ensure start point is pushable to be able to push it along:
            if(_Start == null) return;
            // Saves the current state so RestorePushableState can put it back; a second call
            // before restoring overwrites the saved value with true.
            _WasPushable = _Start.GetOption(EditPointOptions.IsPushable);
            _Start.SetOption(EditPointOptions.IsPushable, true);
        }
        /// <summary>Forcibly restores point pushable/non-pushable state (calling this is done after some text is inserted in any context, not linked one).</summary>
        public void RestorePushableState() {
            //Restore pushable state of the start:
            if(_Start == null) return;
            _Start.SetOption(EditPointOptions.IsPushable, _WasPushable);
        }
        /// <summary>Inserts two strings around linked identifier values text (with knowledge of caret position and EditPoints state).
        /// Preferably called after restoring all edit points involved and having internal repainting turned off.
        /// Should be called for LIDs undestanding affixes settings and having non-empty text.</summary>
        public void InsertAffix() {
            LinkedIdentifierAffix affix = _Affix;
            if(affix == null) return;

            try {
                InsertPrefix(affix);
                InsertSuffix(affix);
            } finally {
                // The finally reads the field rather than the local copy. An affix with no
                // link-text functions is dropped; otherwise only its prefix and suffix are
                // cleared, so a repeated call inserts nothing while GetInText and GetOutText still
                // use the affix.
                if(!_Affix.HasLinkTextFunctions)
                    _Affix = null;
                else {
                    _Affix.Prefix = null;
                    _Affix.Suffix = null;
                }
            }
        }


        public void Enable() {
            // Returns early when already enabled, so the confirm-changes service is notified and
            // the link repainted only on a real state change.
            if(_IsEnabled) return;
            _IsEnabled = true;
            if(HasReplacementInfo())
                if(this.File != null)
                    CodeRush.ConfirmChanges.EnableChange(this.File.FilePath, this.Range);
            Invalidate();
        }
        public void Disable() {
            // Returns early when already disabled; otherwise marks pending replacement changes for
            // this range as disabled and repaints.
            if(!_IsEnabled) return;
            _IsEnabled = false;
            if(HasReplacementInfo())
                if(this.File != null)
                    CodeRush.ConfirmChanges.DisableChange(this.File.FilePath, this.Range);
            Invalidate();
        }
        public void ShowPreview() {
            if(HasReplacementInfo())
                if(this.File != null) {
                    // Records that a preview was shown, so HidePreview only hides a preview that
                    // this link showed.
                    _ReplacementPreviewWasActivated = true;
                    CodeRush.ConfirmChanges.ShowPreview(this.File.FilePath, this.Range);
                }
        }
        public void HidePreview() {
            if(!_ReplacementPreviewWasActivated)
                return;
            _ReplacementPreviewWasActivated = false;
            CodeRush.ConfirmChanges.HidePreview();
        }
        public bool HasReplacementInfo() {
            if(this.File == null) return false;
            // False when the document has no source file node; otherwise asks the confirm-changes
            // service about this file path and current range.
            return CodeRush.ConfirmChanges.HasChanges(this.File.FilePath, this.Range);
        }
        public bool Active { get { return _List.Active; } }
        public bool IsEnabled { get { return _IsEnabled; } }
        public ILinkedIdentifierList List { get { return _List; } }
        public SourceRange Range {
            get {
                if(_Start == null || _End == null)
                    return SourceRange.Empty;
                return new SourceRange(_Start.ToSourcePoint(), _End.ToSourcePoint());
            }
            set {
                if(_Start == null || _End == null)
                    return;
                _Start.Move(value.Top);
                _End.Move(value.Bottom);
            }
        }
        /// <summary>
        /// Built from the positions the edit points recorded before their last restore, not from
        /// their current positions.
        /// </summary>
        public SourceRange RecentRange { get { return new SourceRange(_Start.RecentLine, _Start.RecentOffset, _End.RecentLine, _End.RecentOffset); } }
        public SourcePoint StartPoint { get { return _Start != null ? _Start.ToSourcePoint() : SourcePoint.Empty; } }
        public SourcePoint EndPoint { get { return _End != null ? _End.ToSourcePoint() : SourcePoint.Empty; } }
        public string Text {
            get {
                if(_Start == null || _End == null)
                    return String.Empty;
                // Disposed links, whose points are null, return an empty string.
                return TextDocument.GetText(_Start.Line, _Start.Offset, _End.Line, _End.Offset);
            }
            set {
                AddRangeRestoreUndo();
                // The range is replaced by the range returned from SetText, so the bounds cover
                // exactly the newly written text.
                Range = TextDocument.SetText(Range, GetInText(value));
                EventNexus.OnLinkedIdentifierChanged(new LinkedIdentifierEventArgs(this));
            }
        }
        public TextDocument TextDocument { get { return _List.TextDocument; } }
        public Propagation Propagation { get { return _Propagation; } }
        public string PropagationGroup { get { return _PropagationGroup; } }
        /// <summary>
        /// Any propagation other than Always marks a link as a nav link unless it is a nav field,
        /// so NotYetTouched links also paint as nav links.
        /// </summary>
        public bool IsNavLink { get { return _Propagation != Propagation.Always && !_IsNavField; } }
        public bool IsNavField { get { return _IsNavField; } }
        public bool Touched { get { return _Touched; } }

        /// <summary>Check if referenced edit points were restored from undo/redo stack.</summary>
        public bool WasRestored {
            get {
                // Both points must exist, use storing, which AnchorEditPoints turns on, and be
                // restored; a disposed link never reports true.
                if(_Start == null || !_Start.UseStoring || !_Start.IsRestored)
                    return false;
                if(_End == null || !_End.UseStoring || !_End.IsRestored)
                    return false;
                return true;
            }
        }

        public string InFormatterName { get { return _InFormatterName; } set { _InFormatterName = value; } }
        public string OutFormatterName { get { return _OutFormatterName; } set { _OutFormatterName = value; } }

        public LinkedIdentifierAffix Affix { get { return _Affix; } set { _Affix = value; } }

        public SourceFile File { get {
            if(this.TextDocument == null) return null;
            // Returns null when the document has no file node or that node is not a source file.
            return this.TextDocument.FileNode as SourceFile;
        } }
    }
}
