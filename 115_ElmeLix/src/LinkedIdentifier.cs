/*
 * Models one linked span of text in a document, bounded by two edit points, that belongs to a
 * LinkedIdentifierList and can send its text to, or receive text from, the other links in that
 * list. A constructor registers the link with the list and keeps the returned cookie, and Dispose
 * hands that cookie back and releases both edit points. A change spreads through PropogateText:
 * this link's text passes through GetOutText, CollectPropogationsInfo builds one FileChange per
 * eligible peer using that peer's GetInText, and the changes are applied at once or held until
 * ApplyDeferredPropogations when the list holds more than 20 links. A receiving link writes
 * through SetTextInternal, which adds a range-restore undo unit before editing. The painting,
 * invalidation and adornment members all derive their rectangles and state from the same two edit
 * points.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;

namespace ElmeLix
{
    // NOTE: This type must inherit from DisposableObject (as opposed to ValidatableObject) because it adds itself (and will remove itself) from linked identifier list.
    /// <summary>
    /// Implements all basic functionality related to Linked Identifier (LID) with the exception of undo/redo.
    /// </summary>
    internal class LinkedIdentifier : DisposableObject, ILinkedIdentifier
    {
        #region Fields
        /// <summary>
        /// Owning list. It supplies TextDocument, Active, ActiveLink and Storage, and propagation
        /// walks it to find peers, so it must be set before any member reads TextDocument.
        /// </summary>
        private LinkedIdentifierList _List;
        /// <summary>
        /// Handle returned by AddLinkedIdentifier. Dispose passes it back to RemoveLinkedIdentifier
        /// to unregister this link.
        /// </summary>
        private int _Cookie;
        /// <summary>
        /// Start and end of the link. Range, Text, Contains and painting all read these, and both
        /// are set to null after Dispose, which is why several members check them first.
        /// </summary>
        internal EditPoint _Start;
        internal EditPoint _End;
        private ILinkClient _Client;
        /// <summary>
        /// Together with _IsNavField, _IsEnabled and _Touched, this decides CanPropagate and
        /// CanReceivePropagation. After construction only TogglePropagationState and MakeWeak
        /// change it.
        /// </summary>
        private Propagation _Propagation;
        /// <summary>
        /// Only links whose group string equals this one, with null matching null, receive text
        /// from this link.
        /// </summary>
        private string _PropagationGroup;
        /// <summary>
        /// Set by Visit and cleared by MakeWeak. A WeakSender link that has been touched stops
        /// receiving propagations but can still send.
        /// </summary>
        private bool _Touched;
        private bool _IsNavField;
        /// <summary>
        /// Pixels added on each side of a rectangle when considerGradient is true. Both
        /// constructors set it to 5.
        /// </summary>
        private int _Border;
        /// <summary>
        /// Saved flags for the Make…Pushable and Restore…PushableState pairs. The end flag starts
        /// as true, so restoring without a prior Make leaves the end pushable, while the start flag
        /// starts as false.
        /// </summary>
        private bool _StartWasPushable;
        private bool _EndWasPushable = true;
        private bool _IsEnabled = true;
        private LinkColorInfo _ColorInfo;
        private LinkedIdentifierAffix _Affix;
        private DocumentLinkAdornment _LinkAdornment;
        private DocumentLinkPreviewTile _LinkPreviewTile;
        /// <summary>
        /// Number of changes the last asynchronous PropogateText produced. Callers count it down
        /// one by one with DecreaseInnerPropogationsCount.
        /// </summary>
        private int _InnerPropogationsCount;
        private string _InFormatterName;
        private string _OutFormatterName;
        /// <summary>
        /// Changes held back by PropogateText when deferred propagation is in use.
        /// ApplyDeferredPropogations applies them once and clears them.
        /// </summary>
        private FileChangeCollection _Deferred;
        private bool _WasReset;
        /// <summary>
        /// Lets HidePreview call into ConfirmChanges only after ShowPreview actually showed a
        /// preview.
        /// </summary>
        private bool _ReplacementPreviewWasActivated;
        #endregion
        #region Constructors
        /// <summary>
        /// Rebuilds a link from a LidData snapshot such as the one GetData returns. Color info may
        /// be null, because SubscribeColorInfoEvents ignores null.
        /// </summary>
        public LinkedIdentifier(LidData data)
        {
            _List = data.List;
            _Client = data.Client;
            _Propagation = data.Propagation;
            _PropagationGroup = data.PropagationGroup;
            _IsNavField = data.IsNavField;

            _ColorInfo = data.ColorInfo;
            SubscribeColorInfoEvents(_ColorInfo);

            _Border = 5;

            // These points are created in the document carried by data, while every other member
            // reads TextDocument from _List.
            _Start = CodeRush.EditPoints.New(data.TextDocument, data.Start, "LID start");
            _End = CodeRush.EditPoints.New(data.TextDocument, data.End, "LID end");

            // The start is not pushable. The end is pushable unless a text expansion is running
            // when the link is created.
            _Start.IsPushable = false;
            _End.IsPushable = !CodeRush.TextExpansions.IsExpanding;

            // Registration happens after both edit points exist, so the list never holds this link
            // without its bounds.
            _Cookie = _List.AddLinkedIdentifier(this);

            InFormatterName = data.InFormatterName;
            OutFormatterName = data.OutFormatterName;

            AnchorEditPoints();
        }
        /// <summary>
        /// Creates a plain link with no propagation, no group, no formatters and fresh default
        /// colors. Both list and client are required.
        /// </summary>
        public LinkedIdentifier(LinkedIdentifierList list, SourcePoint start, SourcePoint end, ILinkClient client)
        {
            if (list == null)
                throw new ArgumentNullException("list"); // NOTE: Something wrong with the plugin code.
            if (client == null)
                throw new ArgumentNullException("client"); // NOTE: Something wrong with the client code.

            _List = list;
            _Client = client;

            _Propagation = Propagation.None;
            _PropagationGroup = null;
            _IsNavField = false;

            _Border = 5;

            // TextDocument reads _List.TextDocument, so _List must be assigned above before these
            // edit points are created.
            _Start = CodeRush.EditPoints.New(TextDocument, start, "LID start");
            _End = CodeRush.EditPoints.New(TextDocument, end, "LID end");

            _Start.IsPushable = false;
            _End.IsPushable = !CodeRush.TextExpansions.IsExpanding;

            _Cookie = _List.AddLinkedIdentifier(this);

            _ColorInfo = new LinkColorInfo();
            SubscribeColorInfoEvents(_ColorInfo);

            AnchorEditPoints();
        }
        #endregion Constructors
        #region Destructors
        /// <summary>
        /// The steps run in a fixed order. Color events are dropped first, then the dispose event
        /// is raised while the edit points still exist, so handlers can still read the range. Then
        /// the link leaves the list by its cookie, and finally the points are released. Nulling the
        /// points makes Range, Text, StartPoint and EndPoint return empty values afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnsubscribeColorInfoEvents(_ColorInfo);

                EventNexus.OnLinkedIdentifierDispose(new LinkedIdentifierEventArgs(this));

                _List.RemoveLinkedIdentifier(_Cookie);

                if (_Start != null)
                {
                    _Start.Dispose();
                    _Start = null;
                }
                if (_End != null)
                {
                    _End.Dispose();
                    _End = null;
                }
            }
        }
        #endregion
        #region ColorInfo
        /// <summary>
        /// A null color info is allowed and simply gets no handler.
        /// </summary>
        private void SubscribeColorInfoEvents(LinkColorInfo colorInfo)
        {
            if (colorInfo == null)
                return;
            colorInfo.Changed += new EventHandler(colorInfo_Changed);
        }
        private void UnsubscribeColorInfoEvents(LinkColorInfo colorInfo)
        {
            if (colorInfo == null)
                return;
            // Removal works with a new delegate instance because delegates compare equal by target
            // and method.
            colorInfo.Changed -= new EventHandler(colorInfo_Changed);
        }
        #endregion
        #region AnchorEditPoints
        /// <summary>
        /// Turns on UseStoring for both edit points. WasRestored reports true only when both points
        /// have it and both were restored.
        /// </summary>
        private void AnchorEditPoints()
        {
            if (_Start != null)
                _Start.UseStoring = true;
            if (_End != null)
                _End.UseStoring = true;
        }
        #endregion

        // Non-interface functions
        #region ContainsCaret
        private bool ContainsCaret()
        {
            // The result is false when the list is inactive or there is no document or active
            // view. Otherwise the caret is tested with the inclusive Contains.
            if (!Active)
                return false;
            if (TextDocument == null)
                return false;
            TextView view = TextDocument.ActiveView;
            if (view == null)
                return false;
            SourcePoint point = view.Caret.SourcePoint;
            return Contains(point);
        }
        #endregion
        #region GetLinkBehaviour
        /// <summary>
        /// The nav-link check comes first. IsNavLink already excludes nav fields, so the order
        /// cannot hide a nav field. For example, WeakReceiver on a non-field link yields NavLink.
        /// </summary>
        private LinkBehaviour GetLinkBehaviour()
        {
            if (IsNavLink)
                return LinkBehaviour.NavLink;
            if (IsNavField)
                return LinkBehaviour.NavField;
            return LinkBehaviour.UsualLink;
        }
        #endregion
        #region SetAdornmentColors
        /// <summary>
        /// Copies all eight colors onto the adornment. It does nothing when either argument is
        /// null, which lets colorInfo_Changed call it before any adornment exists.
        /// </summary>
        private void SetAdornmentColors(DocumentLinkAdornment adornment, LinkColorInfo colorInfo)
        {
            if (adornment == null)
                return;
            if (colorInfo == null)
                return;
            adornment.LinkColor = colorInfo.LinkColor;
            adornment.LinkFillColor = colorInfo.LinkFillColor;
            adornment.DisabledLinkColor = colorInfo.DisabledLinkColor;
            adornment.DisabledLinkFillColor = colorInfo.DisabledLinkFillColor;
            adornment.NavLinkColor = colorInfo.NavLinkColor;
            adornment.NavFieldColor = colorInfo.NavFieldColor;
            adornment.InactiveNavFieldAccentColor = colorInfo.InactiveNavFieldAccentColor;
            adornment.InactiveNavFieldMainColor = colorInfo.InactiveNavFieldMainColor;
        }
        #endregion
        #region InsertAffix
        /// <summary>
        /// Inserts the prefix PrefixOffset characters before the link start, with the start
        /// temporarily pushable. For example, a start at offset 10 with PrefixOffset 2 inserts at
        /// offset 8. An empty prefix inserts nothing.
        /// </summary>
        private void InsertPrefix(LinkedIdentifierAffix affix)
        {
            string prefix = affix.Prefix;
            if (string.IsNullOrEmpty(prefix))
                return;
            TextDocument doc = TextDocument;
            bool wasPushable = _Start.IsPushable;
            try
            {
                _Start.IsPushable = true;
                SourcePoint insertPoint = Range.Start;
                insertPoint.Offset -= affix.PrefixOffset;
                doc.InsertText(insertPoint, prefix);
            }
            finally
            {
                // The previous flag is restored even if InsertText throws.
                _Start.IsPushable = wasPushable;
            }
        }
        /// <summary>
        /// Inserts the suffix SuffixOffset characters after the link end, with the end temporarily
        /// not pushable. For example, an end at offset 15 with SuffixOffset 1 inserts at offset 16.
        /// </summary>
        private void InsertSuffix(LinkedIdentifierAffix affix)
        {
            string suffix = affix.Suffix;
            if (string.IsNullOrEmpty(suffix))
                return;
            TextDocument doc = TextDocument;
            bool wasPushable = _End.IsPushable;
            try
            {
                _End.IsPushable = false;
                SourcePoint insertPoint = Range.End;
                insertPoint.Offset += affix.SuffixOffset;
                doc.InsertText(insertPoint, suffix);
            }
            finally
            {
                _End.IsPushable = wasPushable;
            }
        }
        #endregion
        #region GetRect
        /// <summary>
        /// p1 is the start pixel moved one pixel left. p2 is the pixel one character past the end,
        /// moved down one line height to reach the bottom of the line. Min and Abs keep the
        /// rectangle valid even when the end sits left of the start on a later line. For example,
        /// start (100,20), next-char (140,20) and LineHeight 16 give 99,20 with size 41x16. With
        /// the gradient it becomes 94,15 with size 51x26.
        /// </summary>
        private Rectangle GetRect(TextView view, SourceRange range, bool considerGradient)
        {
            Point p1 = view.GetPoint(range.Start);
            p1.X--;
            Point p2 = view.GetPoint(range.End.Line, range.End.Offset + 1);
            p2.Y += view.LineHeight;

            Point topLeft = new Point(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y));
            Size size = new Size(Math.Abs(p2.X - p1.X), Math.Abs(p2.Y - p1.Y));
            Rectangle result = new Rectangle(topLeft, size);

            if (considerGradient)
                result.Inflate(_Border, _Border);

            return result;
        }
        #endregion
        #region GetInText
        /// <summary>
        /// Transforms text arriving in this link. The named in formatter runs first, then the
        /// affix, which is the reverse of GetOutText. A null or empty formatter name skips that
        /// step.
        /// </summary>
        protected virtual string GetInText(string text)
        {
            string result = text;
            if (!string.IsNullOrEmpty(_InFormatterName))
                result = CodeRush.Strings.Get(_InFormatterName, result);

            if (_Affix != null)
                result = _Affix.GetInText(result);

            return result;
        }
        #endregion
        #region GetOutText
        /// <summary>
        /// Text for sending to other links: the affix transform runs first, then the out formatter,
        /// the reverse of GetInText.
        /// </summary>
        protected virtual string GetOutText(string text)
        {
            string result = text;
            if (_Affix != null)
                result = _Affix.GetOutText(result);

            if (!string.IsNullOrEmpty(_OutFormatterName))
                result = CodeRush.Strings.Get(_OutFormatterName, result);

            return result;
        }
        #endregion
        #region SetText
        /// <summary>
        /// Moves the start to range.Top and the end to range.Bottom, not to Start and End. It does
        /// nothing after Dispose.
        /// </summary>
        internal void SetRangeInternal(SourceRange range)
        {
            if (_Start == null || _End == null)
                return;
            _Start.Move(range.Top);
            _End.Move(range.Bottom);
        }
        #endregion
        #region SetTextInternal
        internal void SetTextInternal(string value)
        {
            SetTextInternal(value, true);
        }
        /// <summary>
        /// Records the current range for undo, then writes GetInText(value) over the link, so
        /// formatters and the affix apply to incoming text. With updateRange, the edit points then
        /// move to the range that SetText returns. ResetText passes false, which skips both the
        /// undo unit and the move.
        /// </summary>
        internal void SetTextInternal(string value, bool updateRange)
        {
            if (updateRange)
                AddRangeRestoreUndo();

            // Counts this edit in the plugin-wide InnerChanges counter before the document is
            // changed.
            LinkedIdentifiersPlugIn.InnerChanges++;
            SourceRange range = TextDocument.SetText(Range, GetInText(value));
            if (updateRange)
                SetRangeInternal(range);

            // Raised for every write, including ResetText and received propagations.
            EventNexus.OnLinkedIdentifierChanged(new LinkedIdentifierEventArgs(this));
        }
        #endregion
        #region AddRangeRestoreUndo
        public void AddRangeRestoreUndo()
        {
            AddRangeRestoreUndo(Range);
        }
        /// <summary>
        /// An empty range adds no undo unit. The unit keeps this link and the range, and the Range
        /// setter is what puts the link back.
        /// </summary>
        public void AddRangeRestoreUndo(SourceRange range)
        {
            if (range.IsEmpty)
                return;
            CodeRush.UndoStack.Add(TextDocument, new RangeRestoreUndoUnit(this, range));
        }
        #endregion
        #region Contains
        /// <summary>
        /// Both ends are inclusive, so a point exactly at the start or the end counts as inside.
        /// </summary>
        public bool Contains(SourcePoint point)
        {
            SourcePoint range_start = _Start.ToSourcePoint();
            if (range_start.UnboundCompareTo(point) > 0)
                return false;
            SourcePoint range_end = _End.ToSourcePoint();
            if (range_end.UnboundCompareTo(point) < 0)
                return false;
            return true;
        }
        /// <summary>
        /// Every point must be inside. An empty array yields true.
        /// </summary>
        public bool Contains(SourcePoint[] points)
        {
            for (int i = 0; i < points.Length; i++)
            {
                if (!Contains(points[i]))
                    return false;
            }
            return true;
        }
        public bool Contains(SourcePoint point1, SourcePoint point2)
        {
            return (Contains(point1) && Contains(point2));
        }
        /// <summary>
        /// Compares the range's Top and Bottom against the current edit-point positions, both
        /// inclusive.
        /// </summary>
        public bool Contains(SourceRange range)
        {
            return (_Start.ToSourcePoint() <= range.Top && range.Bottom <= _End.ToSourcePoint());
        }
        #endregion
        #region GetRect
        public Rectangle GetRect(TextView view)
        {
            return GetRect(view, false);
        }
        /// <summary>
        /// When the two edit points compare unequal, the rectangle spans the range. Otherwise it is
        /// a 5-pixel-wide, line-high strip covering X-2 through X+2 around the start.
        /// </summary>
        public Rectangle GetRect(TextView view, bool considerGradient)
        {
            if (_Start != _End)
                return GetRect(view, new SourceRange(_Start.ToSourcePoint(), _End.ToSourcePoint()), considerGradient);

            Point pnt = view.GetPoint(_Start.ToSourcePoint());

            // NOTE: We can't make it smaller, because it used to validate before/after removing link
            return new Rectangle(pnt.X - 2, pnt.Y, 5, view.LineHeight);
        }
        public Rectangle GetRecentRect(TextView view)
        {
            return GetRecentRect(view, false);
        }
        /// <summary>
        /// Uses the edit points' recent coordinates. It returns an empty rectangle for an empty
        /// range, an invisible first line, or an empty computed rectangle, then widens the result
        /// one pixel to the left.
        /// </summary>
        public Rectangle GetRecentRect(TextView view, bool considerGradient)
        {
            SourceRange range = this.RecentRange;
            if (range.IsEmpty || !view.Lines.IsVisible(range.Start.Line))
                return Rectangle.Empty;

            Rectangle result = GetRect(view, range, considerGradient);
            if (result.IsEmpty)
                return Rectangle.Empty;

            // NOTE: Small editor font draws a rectangle as a text; so,
            // we need to enlarge it to invalidate the precise area.
            result.Offset(-1, 0);
            result.Width += 1;

            return result;
        }
        #endregion
        #region InsideTextField
        public bool InsideTextField
        {
            get
            {
                // Returns early when the document has no text fields. It is true only when the
                // field at the start also contains the end.
                if (TextDocument.TextFieldCount == 0)
                    return false;
                TextField @field = TextDocument.TextFields.GetFieldAt(_Start.ToSourcePoint());
                if (@field == null)
                    return false;
                return @field.Contains(_End.ToSourcePoint());
            }
        }
        #endregion
        #region GdiInvalidate
        public void GdiInvalidate()
        {
            GdiInvalidate(true);
        }
        /// <summary>
        /// Invalidates the link rectangle in every view of the document, skipping views that are
        /// not GDI views. The parameterless overload includes the _Border margin.
        /// </summary>
        public void GdiInvalidate(bool considerBorders)
        {
            foreach (TextView view in TextDocument.GetTextViews())
            {
                IGdiTextView gdiView = view as IGdiTextView;
                if (gdiView != null)
                    gdiView.Invalidate(GetRect(view, considerBorders));
            }
        }
        #endregion
        #region GdiInvalidateRecentRange
        public void GdiInvalidateRecentRange()
        {
            GdiInvalidateRecentRange(true);
        }
        /// <summary>
        /// Invalidates where the link was last drawn, using the recent coordinates. Views whose
        /// recent rectangle is empty are skipped.
        /// </summary>
        public void GdiInvalidateRecentRange(bool considerBorders)
        {
            TextView[] views = TextDocument.GetTextViews();
            if (views == null || views.Length == 0)
                return;
            int count = views.Length;
            for (int i = 0; i < count; i++)
            {
                TextView view = views[i];
                Rectangle rect = GetRecentRect(view, considerBorders);
                if (rect.IsEmpty)
                    continue;

                IGdiTextView gdiView = view as IGdiTextView;
                if (gdiView != null)
                    gdiView.Invalidate(rect);
            }
        }
        #endregion
        #region GdiPaint
        /// <summary>
        /// Draws a line-high vertical bar at the start x, one pixel short at top and bottom. It
        /// adds two-pixel ticks on each side at the top and bottom rows, forming an I-beam mark for
        /// a zero-length link.
        /// </summary>
        private void GdiPaintEmptyIdentifier(EditorPaintEventArgs ea, Color borderColor)
        {
            // NOTE: We should draw empty identifier, because it positioned
            // at LID start/end locations that makes a exactly 1 offset gap
            Point pnt1 = ea.GetPoint(_Start.ToSourcePoint());
            Point pnt2 = pnt1;
            pnt2.Y += ea.LineHeight - 1;

            using (Pen borderPen = new Pen(borderColor))
            {
                ea.Graphics.DrawLine(borderPen, pnt1.X, pnt1.Y + 1, pnt2.X, pnt2.Y - 1);
                ea.Graphics.DrawLine(borderPen, pnt1.X - 2, pnt1.Y, pnt1.X - 1, pnt1.Y);
                ea.Graphics.DrawLine(borderPen, pnt1.X + 1, pnt1.Y, pnt1.X + 2, pnt1.Y);
                ea.Graphics.DrawLine(borderPen, pnt2.X - 2, pnt2.Y, pnt2.X - 1, pnt2.Y);
                ea.Graphics.DrawLine(borderPen, pnt2.X + 1, pnt2.Y, pnt2.X + 2, pnt2.Y);
            }
        }
        /// <summary>
        /// Exits early in this order: not visible, inside a text field, then a view that is not a
        /// GDI view. A non-empty link gets one of four styles: an active or inactive nav field, a
        /// nav link, or a usual link, which is drawn focused when it is the list's ActiveLink. An
        /// empty link gets the I-beam mark.
        /// </summary>
        public void GdiPaint(EditorPaintEventArgs ea, Color borderColor, Color fillColor, Color navLinkColor, Color navFieldColor)
        {
            if (!IsVisible)
                return;
            if (InsideTextField)
                return; // NOTE: Linked inside text field should not paint it (by design);
                        //       also, it set effect that text field content goes gray out.

            TextView view = ea.TextView;
            IGdiTextView gdiView = view as IGdiTextView;
            if (gdiView == null)
                return;

            // NOTE: Draw border rectangle around linked item (if it is not empty)...
            if (_Start != _End)
            {
                // With the Terminal font, the rectangle moves up one pixel and the highlighter
                // gets an offset of 1 instead of 0.
                bool isTerminalFont = (CodeRush.VSSettings.FontName == "Terminal");
                SourceRange range = new SourceRange(_Start.Line, _Start.Offset, _End.Line, _End.Offset);
                Rectangle itemRect = gdiView.GetRectangleFromRange(range);
                // Widens the text rectangle by one pixel on each side.
                itemRect.Offset(-1, 0);
                itemRect.Width += 2;
                if (isTerminalFont)
                    itemRect.Y--;

                LinkedIdentifierList thisList = _List;
                bool isActiveLink = (thisList != null && thisList.ActiveLink == this);

                if (IsNavField)
                {
                    itemRect.Height -= 1;
                    if (isActiveLink)
                    {
                        GdiGlowingUnderline.Paint(ea.Graphics, navFieldColor, itemRect);
                        return;
                    }

                    // Style:
                    //        ___
                    //        \ / - it is "accent" rectangle
                    // name_a l_ b
                    //     ab \ / - it is "main" rectangle

                    // NOTE: If identifier is inactive navifield - draw rectangle with "rouded" angles
                    int bottom = itemRect.Bottom - 0;
                    int left = itemRect.Left - 0;
                    int right = itemRect.Right - 0;
                    // mainColorB blends the nav field color with the editor background, and
                    // accentColor blends that result with the background again, giving a paler
                    // tone.
                    Color mainColorA = CodeRush.VSSettings.BackgroundColor;
                    Color mainColorB = CodeRush.Color.Blend(navFieldColor, mainColorA);
                    Color accentColor = CodeRush.Color.Blend(mainColorB, mainColorA);

                    // The bottom row is drawn full width in the accent color. It is then overdrawn
                    // one pixel shorter at each end in mainColorB, with accent lines one row above
                    // and one row below.
                    Pen backgroundPen = new Pen(accentColor);
                    ea.Graphics.DrawLine(backgroundPen, left, bottom, right, bottom);

                    left++;
                    right--;
                    Pen borderPen = new Pen(mainColorB);
                    ea.Graphics.DrawLine(borderPen, left, bottom, right, bottom);
                    borderPen.Dispose();

                    bottom--;
                    ea.Graphics.DrawLine(backgroundPen, left, bottom, right, bottom);
                    bottom += 2;
                    ea.Graphics.DrawLine(backgroundPen, left, bottom, right, bottom);

                    backgroundPen.Dispose();

                    return;
                }
                if (IsNavLink)
                {
                    itemRect.Height -= 1;
                    if (isActiveLink)
                        GdiGlowingUnderline.Paint(ea.Graphics, navLinkColor, itemRect);
                    else
                        GdiGlowingUnderline.Paint(ea.Graphics, navLinkColor, itemRect, false);

                    return;
                }

                // A usual link is drawn with a one-pixel line, using focused or unfocused
                // highlighting depending on whether it is the active link.
                int lineWidth = 1;
                int great_vs_terminal_offset = isTerminalFont ? 1 : 0;
                if (isActiveLink)
                    GdiTextHighlighter.PaintFocused(view, range, borderColor, lineWidth, great_vs_terminal_offset);
                else
                    GdiTextHighlighter.PaintUnfocused(view, range, borderColor, fillColor, lineWidth, great_vs_terminal_offset);

                return;
            }

            // NOTE: Otherwise draw a complex mark
            GdiPaintEmptyIdentifier(ea, borderColor);
        }
        /// <summary>
        /// Marks the link rectangle, without border, as valid, but only when the start line is
        /// visible. The end line is not checked.
        /// </summary>
        public void GdiValidateClipRegion(EditorValidateClipRegionEventArgs ea)
        {
            if (!ea.LineIsVisible(_Start.Line))
                return;
            ea.ValidateRectangle(GetRect(ea.TextView));
        }
        #endregion

        // ILinkedIdentifier
        #region ILinkedIdentifier.Invalidate
        void ILinkedIdentifier.Invalidate()
        {
            // Lets the list's storage check the active state, then forces the adornment to be
            // recreated, then repaints with borders.
            _List.Storage.CheckActive();
            UpdateLinkAdornment();
            GdiInvalidate();
        }
        #endregion
        #region IsValidChar
        /// <summary>
        /// Defers to the client, which every link built by the second constructor is guaranteed to
        /// have.
        /// </summary>
        public virtual bool IsValidChar(char ch, string text, int position)
        {
            return _Client.IsValidInsert(ch, text, position);
        }
        #endregion
        #region GetLastInvaldCharIndex
        /// <summary>
        /// Scans from the end and returns the index of the last character the client rejects. For
        /// example, if only '-' is rejected in "ab-c", it returns 2. It returns -1 when no
        /// character is rejected, the text is empty, or there is no client.
        /// </summary>
        public int GetLastInvaldCharIndex(string text)
        {
            if (Client == null || string.IsNullOrEmpty(text))
                return -1;
            // NOTE: We assume that it may be only one invalid...
            for (int i = text.Length - 1; i >= 0; i--)
            {
                char ch = text[i];
                if (!Client.IsValidInsert(ch, text, i))
                    return i;
            }
            return -1;
        }
        #endregion
        #region GetFirstInvaldCharIndex
        /// <summary>
        /// Returns -1 for empty text or no client; otherwise the client decides.
        /// </summary>
        public virtual int GetFirstInvaldCharIndex(string text)
        {
            if (Client == null || string.IsNullOrEmpty(text))
                return -1;
            return Client.GetFirstInvaldCharIndex(text);
        }
        #endregion
        #region MoveEnd
        public void MoveEnd(SourcePoint point)
        {
            MoveEnd(point, SourceRange.Empty);
        }
        /// <summary>
        /// Each MoveEnd overload records an undo unit before moving. It uses the current Range when
        /// the given range is empty, and the given range otherwise.
        /// </summary>
        public void MoveEnd(SourcePoint point, SourceRange range)
        {
            if (range.IsEmpty)
                AddRangeRestoreUndo();
            else
                AddRangeRestoreUndo(range);
            _End.Move(point);
        }
        public void MoveEnd(int line, int offset)
        {
            MoveEnd(line, offset, SourceRange.Empty);
        }
        public void MoveEnd(int line, int offset, SourceRange range)
        {
            if (range.IsEmpty)
                AddRangeRestoreUndo();
            else
                AddRangeRestoreUndo(range);
            _End.Move(line, offset);
        }
        public void MoveEnd(int count)
        {
            MoveEnd(count, SourceRange.Empty);
        }
        /// <summary>
        /// Moves by absolute document position, so a negative count moves the end backward.
        /// </summary>
        public void MoveEnd(int count, SourceRange range)
        {
            if (range.IsEmpty)
                AddRangeRestoreUndo();
            else
                AddRangeRestoreUndo(range);
            _End.Move(_End.Position + count);
        }
        #endregion
        #region MoveStart
        public void MoveStart(SourcePoint point)
        {
            MoveStart(point, SourceRange.Empty);
        }
        /// <summary>
        /// Same undo rule as MoveEnd: the current Range when the given range is empty, otherwise
        /// the given range.
        /// </summary>
        public void MoveStart(SourcePoint point, SourceRange range)
        {
            if (range.IsEmpty)
                AddRangeRestoreUndo();
            else
                AddRangeRestoreUndo(range);
            _Start.Move(point);
        }
        public void MoveStart(int line, int offset)
        {
            MoveStart(line, offset, SourceRange.Empty);
        }
        public void MoveStart(int line, int offset, SourceRange range)
        {
            if (range.IsEmpty)
                AddRangeRestoreUndo();
            else
                AddRangeRestoreUndo(range);
            _Start.Move(line, offset);
        }
        public void MoveStart(int count)
        {
            MoveStart(count, SourceRange.Empty);
        }
        /// <summary>
        /// Moves the start by absolute document position. A negative count extends the link
        /// backward.
        /// </summary>
        public void MoveStart(int count, SourceRange range)
        {
            if (range.IsEmpty)
                AddRangeRestoreUndo();
            else
                AddRangeRestoreUndo(range);
            _Start.Move(_Start.Position + count);
        }
        void MoveStartAndEnd(int startCount, int endCount, SourceRange range)
        {
            MoveStartAndEnd(startCount, endCount, range, true);
        }
        /// <summary>
        /// The start moves forward and the end moves backward, so positive counts shrink the link
        /// from both sides. For example, positions 100 to 110 with counts 2 and 1 become 102 to
        /// 109. When both counts are zero, nothing happens, not even an undo unit.
        /// </summary>
        void MoveStartAndEnd(int startCount, int endCount, SourceRange range, bool addUndoUnit)
        {
            if (startCount == 0 && endCount == 0)
                return;
            if (addUndoUnit)
            {
                if (range.IsEmpty)
                    AddRangeRestoreUndo();
                else
                    AddRangeRestoreUndo(range);
            }
            int new_start_index = _Start.Position + startCount;
            _Start.Move(new_start_index);
            // Coordinates are refreshed after each move so the next Position or Line read reflects
            // it.
            _Start.UpdateCoordinates();
            int new_end_index = _End.Position - endCount;
            _End.Move(new_end_index);
            _End.UpdateCoordinates();
        }
        #endregion
        #region CollectPropogationsInfo
        /// <summary>
        /// Receives text already passed through this link's GetOutText. Each peer is skipped if it
        /// is null, this link, not eligible for the group, without a document, at this same range,
        /// already holding its transformed text, or empty with empty new text. The Hashtable serves
        /// as a set keyed by file and range, so a doubly linked peer gets one change.
        /// </summary>
        private FileChangeCollection CollectPropogationsInfo(string text)
        {
            Hashtable table = new Hashtable();
            FileChangeCollection result = new FileChangeCollection();
            foreach (LinkedIdentifier lid in _List)
            {
                if (lid == null)
                    continue;
                if (lid == this)
                    continue;
                if (!lid.CanReceivePropagation(PropagationGroup))
                    continue;
                TextDocument doc = lid.TextDocument;
                if (doc == null)
                    continue;
                if (lid.Range == this.Range)
                    continue;

                // Each target applies its own in formatter and affix, so peers may receive
                // different text.
                string out_text = lid.GetInText(text);
                if (lid.Text == out_text)
                    continue;
                if (string.IsNullOrEmpty(out_text) && lid.Range.IsPoint)
                    continue;

                string key = string.Format(
                  "file: {0}, range: {1}",
                  doc.FullName,
                  lid.Range.ToString());
                // NOTE: Check if several changes with the same range already added (for example - exists double linking)
                if (table.ContainsKey(key))
                    continue;
                table.Add(key, null);

                FileChange fileChange = new FileChange(
                  doc.FullName,
                  lid.Range,
                  out_text);
                result.Add(fileChange);
            }
            return result;
        }
        #endregion
        #region InnerPropogationsCount
        /// <summary>
        /// Nonzero only after an asynchronous PropogateText. Callers count it down and
        /// ClearAsyncPropogationState resets it.
        /// </summary>
        public int InnerPropogationsCount 
        {
            get { return _InnerPropogationsCount; }
        }
        public void DecreaseInnerPropogationsCount()
        {
            _InnerPropogationsCount--;
        }
        public void ClearAsyncPropogationState()
        {
            _InnerPropogationsCount = 0;
        }
        #endregion
        #region GetLinkOutText
        /// <summary>
        /// Returns this link's current text as it would be sent to peers.
        /// </summary>
        public string GetLinkOutText()
        {
            return GetOutText(Text);
        }
        #endregion
        #region ApplyDeferredPropogations
        /// <summary>
        /// Applies the stored changes once and clears them, so a second call does nothing.
        /// </summary>
        public void ApplyDeferredPropogations()
        {
            if (_Deferred == null)
                return;
            ApplyPropogation(_Deferred);
            _Deferred = null;
        }
        #endregion
        #region CanUseDeferredPropogation
        /// <summary>
        /// Deferral needs a list with more than 20 links and the UseDeferredPropogation option on.
        /// For example, 20 links always gives false, while with 21 the option decides. Options are
        /// loaded on each call.
        /// </summary>
        private bool CanUseDeferredPropogation()
        {
            ILinkedIdentifierList list = List;
            if (list == null)
                return false;
            
            int lids_count = list.Count;
            if (lids_count <= 20)
                return false;

            LinkedIdentifierOptions options = LinkedIdentifierOptions.Load();
            return options.UseDeferredPropogation;
        }
        #endregion
        #region Propogation
        /// <summary>
        /// Resets the async count, then needs an active view and CanPropagate. It collects peer
        /// changes from the out text and records their count for asynchronous changes.
        /// </summary>
        public void PropogateText(bool isAsyncChange)
        {
            _InnerPropogationsCount = 0;
            TextView view = CodeRush.TextViews.Active;
            if (view == null)
                return;
            if (!CanPropagate)
                return;

            string linkText = GetOutText(this.Text);
            FileChangeCollection changes = CollectPropogationsInfo(linkText);

            // NOTE: We should store inner propogations count. It needs to store LinkedIdentifiersPlugIn.InnerChanges for async changes.
            if (isAsyncChange)
                _InnerPropogationsCount = (changes != null) ? changes.Count : 0;

            // NOTE: It is mechanism for large LID sequences that do opimization on deferred propogations.
            _Deferred = null;
            bool use_deferred = CanUseDeferredPropogation();
            if (use_deferred)
            {
                // NOTE: Store it till next Activate() event...
                _Deferred = changes;
            }

            if (changes == null || changes.Count == 0)
                return;

            if (!use_deferred)
                ApplyPropogation(changes);
        }
        /// <summary>
        /// Splits the changes into parallel range and text arrays in the same order.
        /// </summary>
        private void GetPropogationRangesAndText(FileChangeCollection changes, out SourceRange[] ranges, out string[] texts)
        {
            List<SourceRange> rs = new List<SourceRange>();
            List<string> ts = new List<string>();
            foreach (FileChange change in changes)
            {
                rs.Add(change.Range);
                ts.Add(change.Text);
            }
            ranges = rs.ToArray();
            texts = ts.ToArray();
        }
        /// <summary>
        /// The saved selection is disposed even if Restore throws.
        /// </summary>
        private void RestoreSelection(ISavedSelection savedSelection)
        {
            try
            {
                savedSelection.Restore();
            }
            finally
            {
                savedSelection.Dispose();
            }
        }
        /// <summary>
        /// Saves the active view's selection before changing text. Without a propagation service,
        /// the changes go straight to CodeRush.File.ApplyChanges. Otherwise the ranges and texts
        /// are handed to the service along with this link's TextDocument.
        /// </summary>
        private void ApplyPropogation(FileChangeCollection changes)
        {
            TextDocument doc = TextDocument;
            ISavedSelection savedSelection = doc.ActiveViewSelection.Save();
            // The saved selection is disposed by RestoreSelection once it has been restored.
            {
                ILinkedIdentifierPropagation propagation = CodeRush.LinkedIdentifiers.LinkedIdentifierPropagation;
                if (propagation == null)
                    CodeRush.File.ApplyChanges(changes, false);
                else  // NOTE: Deferred call
                {
                    // NOTE: Because we defered dat call, we can't re-use FileChangeCollection
                    SourceRange[] ranges;
                    string[] texts;
                    GetPropogationRangesAndText(changes, out ranges, out texts);
                    propagation.Apply(
                      TextDocument,
                      ranges,
                      texts);
                }

                // The selection is restored through BeginInvoke, so it runs after this call
                // returns.
                CodeRush.Synchronization.BeginInvoke(new RestoreSelectionAction(RestoreSelection), savedSelection);
            }
        }
        #endregion
        #region ReceivePropogation
        /// <summary>
        /// An ineligible link ignores the text. Otherwise the text is written with an undo unit and
        /// a range update, through this link's own in transform.
        /// </summary>
        public void ReceivePropagation(string propogationGroup, string text)
        {
            if (!CanReceivePropagation(propogationGroup))
                return;

            SetTextInternal(text);
        }
        #endregion
        #region ValidateClipRegion
        public void ValidateClipRegion(EditorValidateClipRegionEventArgs ea)
        {
            if (!ea.LineIsVisible(_Start.Line))
                return;
            ea.ValidateRectangle(GetRect(ea.TextView));
        }
        #endregion
        #region GetData
        /// <summary>
        /// Snapshots the list, current positions, propagation settings, client, colors and
        /// formatter names for the LidData constructor. The affix, enabled state and touched flag
        /// are not included.
        /// </summary>
        public virtual LidData GetData()
        {
            LidData result = new LidData(
                _List,  // Scope (directly mean LinkedIdentifierList)
                _Start.ToSourcePoint(),  // Start
                _End.ToSourcePoint(),  // End
                _Propagation,  // Propagation type
                _PropagationGroup,  // Propogation group
                _IsNavField,  // Nav field?
                _Client,  // Client
                _ColorInfo);  // ColorInfo

            result.InFormatterName = InFormatterName;
            result.OutFormatterName = OutFormatterName;

            return result;
        }
        #endregion
        #region TogglePropagationState
        /// <summary>
        /// WeakReceiver and WeakSender become None, None becomes WeakReceiver, and any other value
        /// stays as it is. Nav fields never change.
        /// </summary>
        public void TogglePropagationState()
        {
            if (_IsNavField)
                return; // NOTE: Nav field cannot has propagation
            if (_Propagation == Propagation.WeakReceiver || _Propagation == Propagation.WeakSender)
                _Propagation = Propagation.None;
            else if (_Propagation == Propagation.None)
                _Propagation = Propagation.WeakReceiver;
        }
        #endregion
        #region Visit
        /// <summary>
        /// Once touched, a WeakSender no longer receives propagations.
        /// </summary>
        public void Visit()
        {
            _Touched = true;
        }
        #endregion
        #region Compare
        /// <summary>
        /// Orders by start, then by end. A null link returns -1, so this link sorts before it.
        /// </summary>
        public int Compare(LinkedIdentifier link)
        {
            if (link == null)
                return -1;
            SourceRange link_range = link.Range;
            if (this.Range.Start < link_range.Start)
                return -1;
            if (this.Range.Start > link_range.Start)
                return 1;

            if (this.Range.End < link_range.End)
                return -1;
            if (this.Range.End > link_range.End)
                return 1;
            // NOTE: Equal...
            return 0;
        }
        #endregion
        #region ValidateLinkText
        public void ValidateLinkText(SourceRange undoRange)
        {
            ValidateLinkText(undoRange, true);
        }
        /// <summary>
        /// The client reports zero-based inclusive first and last valid indices. Without a client,
        /// the whole text counts as valid. The link is then trimmed by the counts derived below.
        /// </summary>
        public void ValidateLinkText(SourceRange undoRange, bool addUndoUnit)
        {
            // NOTE: GetValidBounds() is 0-based... so, 'First' may be 0 and 'Last' may be len-1.
            int firstValidIndex = 0;
            int lastValidIndex = 0;
            if (Client != null)
                Client.GetValidTextBounds(
                  Text,
                  out firstValidIndex,
                  out lastValidIndex);
            else
            {
                if (!string.IsNullOrEmpty(Text))
                    lastValidIndex = Text.Length - 1;
            }

            SourceRange range = Range;
            range.End = range.End.OffsetPoint(0, -1);  // This is goofy

            // NOTE: we should use 'undo' range, if it exists.
            if (!undoRange.IsEmpty)
                range = undoRange;

            // For example, text " foo " with bounds 1 and 3 gives startCount 1 and endCount 5-3-1
            // = 1, leaving "foo".
            int startCount = firstValidIndex;
            int endCount = Text.Length - lastValidIndex - 1;
            MoveStartAndEnd(startCount, endCount, range, addUndoUnit);
        }
        #endregion
        #region ValidateEmptyLinkAdornment
        /// <summary>
        /// Recreates the adornment only when its empty flag disagrees with whether the range is a
        /// point.
        /// </summary>
        public void ValidateEmptyLinkAdornment()
        {
            if (_LinkAdornment == null)
                return;
            bool adornment_is_empty = _LinkAdornment.IsEmpty;
            bool link_range_is_empty = Range.IsPoint;
            if (adornment_is_empty == link_range_is_empty) // NOTE: Already valid
                return;
            RemoveLinkAdornment();
            UpdateLinkAdornment(false);
        }
        #endregion
        #region MakeStartPushable...
        /// <summary>
        /// Saves the current flag, then forces the start pushable. Calling it twice before
        /// restoring overwrites the saved value with true.
        /// </summary>
        public void MakeStartPushable()
        {
            if (_Start == null)
                return;

            _StartWasPushable = _Start.GetOption(EditPointOptions.Pushable);
            _Start.SetOption(EditPointOptions.Pushable, true);
        }
        public void RestoreStartPushableState()
        {
            if (_Start == null)
                return;

            _Start.SetOption(EditPointOptions.Pushable, _StartWasPushable);
        }
        #endregion
        #region MakeEndPushable...
        public void MakeEndPushable()
        {
            if (_End == null)
                return;
            _EndWasPushable = _End.GetOption(EditPointOptions.Pushable);
            _End.SetOption(EditPointOptions.Pushable, true);
        }

        /// <summary>
        /// Shares _EndWasPushable with MakeEndPushable, so only the latest Make call is undone by
        /// RestoreEndPushableState.
        /// </summary>
        public void MakeEndUnpushable()
        {
            if (_End == null)
                return;
            _EndWasPushable = _End.GetOption(EditPointOptions.Pushable);
            _End.SetOption(EditPointOptions.Pushable, false);
        }
        public void RestoreEndPushableState()
        {
            if (_End == null)
                return;
            _End.SetOption(EditPointOptions.Pushable, _EndWasPushable);
        }
        #endregion
        #region InsertAffix
        /// <summary>
        /// Inserts the prefix and then the suffix, reading Range again for each insert. Afterwards
        /// the affix is dropped if it has no link text functions. Otherwise its prefix and suffix
        /// are cleared, so a later call inserts nothing while GetInText and GetOutText keep using
        /// it.
        /// </summary>
        public void InsertAffix()
        {
            LinkedIdentifierAffix affix = _Affix;
            if (affix == null)
                return;
            try
            {
                InsertPrefix(affix);
                InsertSuffix(affix);
            }
            finally
            {
                if (!_Affix.HasLinkTextFunctions)
                    _Affix = null;
                else
                {
                    _Affix.Prefix = null;
                    _Affix.Suffix = null;
                }
            }
        }
        #endregion
        #region WasReset
        public bool WasReset
        {
            get { return _WasReset; }
        }
        public void ClearResetState()
        {
            _WasReset = false;
        }
        /// <summary>
        /// Writes the current text back through GetInText without an undo unit or a range move. The
        /// flag stays set until ClearResetState.
        /// </summary>
        public void ResetText()
        {
            _WasReset = true;
            SetTextInternal(Text, false);
        }
        #endregion
        #region LinkAdornment
        /// <summary>
        /// Builds an adornment from the link's state at this moment. Later changes to enabled
        /// state, activity or emptiness need a forced recreation, while color changes are pushed
        /// through colorInfo_Changed.
        /// </summary>
        private DocumentLinkAdornment GetDocumentLinkAdornment()
        {
            LinkBehaviour behaviour = GetLinkBehaviour();
            DocumentLinkAdornment result = new DocumentLinkAdornment(
                "Linked Identifier",
                this.Start, this.End,
                behaviour);
            result.IsActive = IsActiveLink;
            result.InsideTextField = InsideTextField;
            result.IsEmpty = (Range.IsPoint);
            result.IsEnabled = this.IsEnabled;
            SetAdornmentColors(result, _ColorInfo);
            return result;
        }
        /// <summary>
        /// Asks ConfirmChanges whether a pending change covers this link's range in its file.
        /// </summary>
        public bool HasReplacementInfo()
        {
            if (File == null)
                return false;

            return CodeRush.ConfirmChanges.HasChanges(File.FilePath, this.Range);
        }
        /// <summary>
        /// Replaces the adornment reference. Any previous adornment must already have been removed,
        /// which UpdateLinkAdornment does first.
        /// </summary>
        private void AddLinkAdornment()
        {
            if (TextDocument == null)
                return;
            DocumentAdornmentsHost host = TextDocument.GetAdornmentsHost();
            if (host == null)
                return;

            _LinkAdornment = GetDocumentLinkAdornment();
            host.AddAdornment(_LinkAdornment);
            _LinkPreviewTile = null;
        }
        /// <summary>
        /// Removes both the adornment and the preview tile. When there is no adornment, it returns
        /// before touching the tile.
        /// </summary>
        public void RemoveLinkAdornment()
        {
            if (_LinkAdornment == null)
                return;
            if (TextDocument == null)
                return;
            DocumentAdornmentsHost host = TextDocument.GetAdornmentsHost();
            if (host == null)
                return;
            host.RemoveAdornment(_LinkAdornment);
            _LinkAdornment = null;
            host.RemoveAdornment(_LinkPreviewTile);
            _LinkPreviewTile = null;
        }
        private bool IsActiveLink
        {
            get 
            {
                return (_List != null && _List.ActiveLink == this);
            }
        }
        public void UpdateLinkAdornment()
        {
            UpdateLinkAdornment(true);
        }
        /// <summary>
        /// Passing false keeps an existing adornment, while true always removes it and adds a new
        /// one.
        /// </summary>
        public void UpdateLinkAdornment(bool forseRecreation)
        {
            if (!forseRecreation)
            {
                if (_LinkAdornment != null)
                    // All members changes affects over real Link (this).
                    return;
            }
            RemoveLinkAdornment();
            AddLinkAdornment();
        }
        /// <summary>
        /// Keeps the live adornment's colors in step with the shared color info.
        /// </summary>
        void colorInfo_Changed(object sender, EventArgs e)
        {
            SetAdornmentColors(_LinkAdornment, _ColorInfo);
        }
        #endregion
        #region MakeWeak
        /// <summary>
        /// Turns the link into a sender and clears touched, so it both sends and receives until
        /// Visit is called.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void MakeWeak()
        {
            _Propagation = Propagation.WeakSender; // NOTE: Make change visible
            _Touched = false;
        }
        #endregion

        /// <summary>
        /// For example, with group "a" on both sides, WeakSender and not touched, the result is
        /// true; after Visit it is false. Nav fields, disabled links and WeakReceiver links never
        /// receive.
        /// </summary>
        internal bool CanReceivePropagation(string propagationGroup)
        {
            if (_IsNavField || !_IsEnabled)
                return false;
            bool same_group = propagationGroup == _PropagationGroup;
            bool ok_propagation = (_Propagation == Propagation.None)
                                  || (_Propagation == Propagation.WeakSender && !_Touched);
            return (same_group && ok_propagation);
        }

        /// <summary>
        /// Uses the globally active view and is true when the line of either endpoint is visible in
        /// it.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                TextView view = CodeRush.TextViews.Active;
                if (view == null)
                    return false;
                return (view.Lines.IsVisible(StartPoint) || view.Lines.IsVisible(EndPoint));
            }
        }
        public bool Active
        {
            get
            {
                return _List.Active;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _IsEnabled;
            }
        }
        /// <summary>
        /// Does nothing when already enabled. It re-enables any pending replacement for this range
        /// and forces the adornment to be rebuilt so the enabled colors apply.
        /// </summary>
        public void Enable()
        {
            if (_IsEnabled)
                return;
            _IsEnabled = true;
            if (HasReplacementInfo() && File != null)
                CodeRush.ConfirmChanges.EnableChange(File.FilePath, Range);
            UpdateLinkAdornment(true);
        }
        /// <summary>
        /// A disabled link neither sends nor receives propagations. Any pending replacement is
        /// disabled as well.
        /// </summary>
        public void Disable()
        {
            if (!_IsEnabled)
                return;
            _IsEnabled = false;
            if (HasReplacementInfo() && File != null)
                CodeRush.ConfirmChanges.DisableChange(File.FilePath, Range);
            UpdateLinkAdornment(true);
        }

        /// <summary>
        /// Shows a preview only when a replacement exists, and remembers that it did so for
        /// HidePreview.
        /// </summary>
        public void ShowPreview()
        {
            if (HasReplacementInfo() && File != null)
            {
                _ReplacementPreviewWasActivated = true;
                CodeRush.ConfirmChanges.ShowPreview(File.FilePath, this.Range);
            }
        }
        public void HidePreview()
        {
            if (!_ReplacementPreviewWasActivated)
                return;
            _ReplacementPreviewWasActivated = false;
            CodeRush.ConfirmChanges.HidePreview();
        }

        #region Internal members
        protected LinkedIdentifierList InnerList
        {
            get { return _List; }
        }
        protected EditPoint Start
        {
            get { return _Start; }
        }
        protected EditPoint End
        {
            get { return _End; }
        }
        protected ILinkClient Client
        {
            get { return _Client; }
        }
        protected LinkColorInfo ColorInfo
        {
            get { return _ColorInfo; }
        }    
        #endregion
        #region List
        public ILinkedIdentifierList List
        {
            get { return _List; }
        }
        #endregion
        #region Range
        /// <summary>
        /// Empty after Dispose. The setter routes through SetRangeInternal.
        /// </summary>
        public SourceRange Range
        {
            get
            {
                if (_Start == null || _End == null)
                    return SourceRange.Empty;
                return new SourceRange(_Start.ToSourcePoint(), _End.ToSourcePoint());
            }
            // The range restore undo unit (LidChanges.cs) puts a link back where it was.
            internal set { SetRangeInternal(value); }
        }
        /// <summary>
        /// Built from the edit points' recent coordinates and used by GetRecentRect, and through it
        /// by GdiInvalidateRecentRange.
        /// </summary>
        public SourceRange RecentRange
        {
            get
            {
                return new SourceRange(
                    _Start.RecentLine,
                    _Start.RecentOffset,
                    _End.RecentLine,
                    _End.RecentOffset
                  );
            }
        }
        #endregion
        #region StartPoint
        public SourcePoint StartPoint
        {
            get
            {
                if (_Start != null)
                    return _Start.ToSourcePoint();
                else
                    return SourcePoint.Empty;
            }
        }
        #endregion
        #region EndPoint
        public SourcePoint EndPoint
        {
            get
            {
                if (_End != null)
                    return _End.ToSourcePoint();
                else
                    return SourcePoint.Empty;
            }
        }
        #endregion
        #region Text
        /// <summary>
        /// The getter returns raw document text between the points. The setter passes the value
        /// through GetInText and adds an undo unit, so reading back may not return the value that
        /// was assigned.
        /// </summary>
        public string Text
        {
            get
            {
                if (_Start == null || _End == null)
                    return string.Empty;
                return TextDocument.GetText(_Start.Line, _Start.Offset, _End.Line, _End.Offset);
            }
            set
            {
                SetTextInternal(value);
            }
        }
        #endregion
        #region FormattedText
        /// <summary>
        /// Applies the in transform to the current text once more.
        /// </summary>
        public string FormattedText
        {
            get { return GetInText(Text); }
        }
        #endregion

        #region CanPropagate
        /// <summary>
        /// None and WeakSender can send, while WeakReceiver cannot. Unlike receiving, being touched
        /// does not matter here.
        /// </summary>
        public bool CanPropagate
        {
            get
            {
                if (_IsNavField || !_IsEnabled)
                    return false;
                return (_Propagation == Propagation.None)
                        || (_Propagation == Propagation.WeakSender);
            }
        }
        #endregion
        public TextDocument TextDocument
        {
            get { return _List.TextDocument; }
        }
        /// <summary>
        /// Null when there is no document or the document's file node is not a SourceFile.
        /// </summary>
        public SourceFile File
        {
            get
            {
                if (TextDocument == null)
                    return null;
                return TextDocument.FileNode as SourceFile;
            }
        }
        #region Propagation
        public Propagation Propagation
        {
            get { return _Propagation; }
        }
        #endregion
        #region PropagationGroup
        public string PropagationGroup
        {
            get { return _PropagationGroup; }
        }
        #endregion
        #region IsNavLink
        /// <summary>
        /// Any propagation other than None on a link that is not a nav field counts as a nav link.
        /// For example, MakeWeak turns a link into one.
        /// </summary>
        public bool IsNavLink
        {
            get { return (_Propagation != Propagation.None && !_IsNavField); }
        }
        #endregion
        #region IsNavField
        public bool IsNavField
        {
            get { return _IsNavField; }
        }
        #endregion
        #region Touched
        public bool Touched
        {
            get { return _Touched; }
        }
        #endregion
        #region WasRestored
        /// <summary>
        /// True only when both edit points use storing and both report IsRestored.
        /// </summary>
        public bool WasRestored
        {
            get
            {
                if (_Start == null || !_Start.UseStoring || !_Start.IsRestored)
                    return false;
                if (_End == null || !_End.UseStoring || !_End.IsRestored)
                    return false;
                return true;
            }
        }
        #endregion

        /// <summary>
        /// Names passed to CodeRush.Strings.Get. A null or empty name disables that transform.
        /// </summary>
        public string InFormatterName
        {
            get { return _InFormatterName; }
            set { _InFormatterName = value; }
        }
        public string OutFormatterName
        {
            get { return _OutFormatterName; }
            set { _OutFormatterName = value; }
        }
        /// <summary>
        /// InsertAffix may set this back to null.
        /// </summary>
        public LinkedIdentifierAffix Affix
        {
            get { return _Affix; }
            set { _Affix = value; }
        }
        #region DocumentAdornment
        /// <summary>
        /// Null before the first adornment update and after RemoveLinkAdornment.
        /// </summary>
        public TextDocumentAdornment LinkAdornment
        {
            get{ return  _LinkAdornment;}
        }
        #endregion

        /// <summary>
        /// Lets RestoreSelection be passed to BeginInvoke together with its saved selection.
        /// </summary>
        private delegate void RestoreSelectionAction(ISavedSelection savedSelection);
    }
}
