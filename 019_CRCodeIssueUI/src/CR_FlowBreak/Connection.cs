/*
 * Draws the document issue bar in an editor margin as three adornments, with mouse handling that
 * opens issue zoom windows and jumps to issues. DocumentIssuesAdornmentBase holds the document,
 * view, margin and painter options, and turns line counts into vertical scale and visible-band
 * coordinates. DocumentBackgroundAdornment fills a plain rectangle,
 * DocumentIssuesBackgroundAdornment paints the band through a background painter, and
 * DocumentIssuesAdornment paints the issues and reacts to the mouse. Mouse moves are reduced to a
 * gap number; only a change of gap looks up issues, and a 160 ms WinForms timer then waits for the
 * cursor to be inside the bar before showing the zoom window.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;

namespace CR_FlowBreak
{
    /// <summary>
    /// Shared defaults kept as mutable static fields, so any code in the assembly that assigns one
    /// changes it for every reader in the process.
    /// </summary>
    public class Settings
    {
        static internal int IconOpacity = 165;
        static internal int ArrowSpeed = 166;
        static internal int BorderOpacity = 128;
        static internal int FillOpacity = 70;

        static internal bool Enabled = true;
        static internal bool MatchFlowBreakIconColors = true;
        static internal System.Drawing.Color CustomArrowColor = System.Drawing.SystemColors.WindowText;

    }
}

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Fills a rectangle the size of the issue bar below the margin's top strip, using two colors
    /// taken from the indicator margin background when the adornment is built.
    /// </summary>
    public class DocumentBackgroundAdornment : VisualObjectAdornment
    {
        private DevExpress.ZenmeRix.Margins.IComplexMarginPart _Margin;
        private System.Drawing.Size _Size;
        /// <summary>
        /// Vertical distance from the top of the frame to the drawn rectangle, fixed at
        /// construction.
        /// </summary>
        private int _Offset;
        private System.Drawing.Color _BackgroundColor;
        private System.Drawing.Color _BorderColor;

        public DocumentBackgroundAdornment(string feature,
                                           DevExpress.ZenmeRix.Adornments.IElementFrame binding,
                                           DevExpress.ZenmeRix.Margins.IComplexMarginPart margin)
            : base(feature, binding)
        {
            _Margin = margin;

            // The rectangle starts one margin width plus two pixels down and is shortened by that
            // same amount, so its bottom lines up with the margin's bottom; a 14x600 margin gives
            // offset 16 and size 14x584.
            _Offset = margin.Size.Width + 2;
            int width = margin.Size.Width;
            int height = margin.Size.Height - _Offset;

            _Size = new System.Drawing.Size(width, height);

            // Both colors blend the same indicator margin background toward black and differ only
            // in the blend amount; they are read once, so a later theme change is not picked up by
            // this instance.
            _BackgroundColor = CodeRush.Color.Blend(CodeRush.VSSettings.IndicatorMargin.BackgroundColor, System.Drawing.Color.Black, 96);
            _BorderColor = CodeRush.Color.Blend(CodeRush.VSSettings.IndicatorMargin.BackgroundColor, System.Drawing.Color.Black, 90);
        }

        /// <summary>
        /// Converts the System.Drawing rectangle and colors into platform drawing types, then draws
        /// one rectangle with the fill and outline together; a null surface draws nothing.
        /// </summary>
        private void DrawBackground(DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context, System.Drawing.Rectangle rect,
                                    System.Drawing.Color borderColor, System.Drawing.Color bgColor)
        {
            if (context == null)
                return;

            var drawRect = (DevExpress.ZenmeRix.Platform.Drawing.Rect)DevExpress.ZenmeRix.Platform.PlatformEngine.Convert<System.Drawing.Rectangle>(rect);
            var penColor = (DevExpress.ZenmeRix.Platform.Drawing.Color)DevExpress.ZenmeRix.Platform.PlatformEngine.Convert<System.Drawing.Color>(borderColor);
            var fillColor = (DevExpress.ZenmeRix.Platform.Drawing.Color)DevExpress.ZenmeRix.Platform.PlatformEngine.Convert<System.Drawing.Color>(bgColor);

            context.DrawRectangle(fillColor, penColor, drawRect);
        }

        public override void Render(DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context)
        {
            // Geometry is computed fresh on each render and moved to location coordinates, so the
            // rectangle follows the frame's current position.
            DevExpress.ZenmeRix.Adornments.ElementFrameGeometry geometry = CalculateGeometry();
            geometry = geometry.ToLocation();

            if ((context == null) || (geometry == null))
                return;

            var startRect = geometry.StartRect;
            var size = _Size;
            // Only the frame's left and top are used; the width and height come from the size
            // fixed at construction, not from the frame.
            int top = (int)startRect.Top + _Offset;
            System.Drawing.Rectangle iconRect = new System.Drawing.Rectangle((int)startRect.Left, top, size.Width, size.Height);

            this.DrawBackground(context, iconRect, _BorderColor, _BackgroundColor);
        }

        #region Parameters

        public System.Drawing.Size Size
        {
            get { return _Size; }
        }
        #endregion
    }

    /// <summary>
    /// Paints the issues and turns mouse input into actions: moves over a new gap show the issues
    /// there in a zoom window, a click jumps to the first issue under the cursor, and leaving the
    /// bar clears cached state and closes windows.
    /// </summary>
    public class DocumentIssuesAdornment : DocumentIssuesAdornmentBase, IMouseSensitive
    {
        private ICodeIssueHint _CodeIssueHint;
        /// <summary>
        /// Starts at -1 so the first mouse move over any gap counts as a change; OnMouseLeave sets
        /// it back to -1 for the same reason.
        /// </summary>
        private int _LastDocumentGapNumber = -1;
        /// <summary>
        /// Issues under the last hovered gap, compared with new results so the zoom window is
        /// rebuilt only when the content really changes.
        /// </summary>
        private CodeIssue[] _LastIssuesAtLine;

        /// <summary>
        /// Pending zoom window parameters; non-null means a window is waiting for the startup
        /// timer, and null means nothing is pending.
        /// </summary>
        private DocumentBarZoomWindowSettings _DocumentBarZoomWindowSettings;
        private bool _CursorInsideDocumentBar;
        private System.Windows.Forms.Timer _DocumentBarStartupTimer;
        private System.Drawing.Point _MousePosition;
        /// <summary>
        /// Counts timer ticks since the window was scheduled, so the wait for the cursor gives up
        /// after a bounded time.
        /// </summary>
        private int _DocumentBarStartupTimerHoverTries;

        public DocumentIssuesAdornment(string feature,
                                       DevExpress.ZenmeRix.Adornments.IElementFrame binding,
                                       IssuePainterOptions type,
                                       DevExpress.CodeRush.Core.TextDocument document,
                                       DevExpress.CodeRush.Core.TextView view,
                                       DevExpress.ZenmeRix.Margins.IComplexMarginPart margin)
            : base(feature, binding, type, document, view, margin)
        {
        }

        /// <summary>
        /// Draws every issue in the document with the painter picked by the option flags; with
        /// neither Simple nor Gap set, nothing is drawn.
        /// </summary>
        private void PaintIssues(DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context,
                                 DevExpress.CodeRush.Core.TextDocument document,
                                 DevExpress.CodeRush.Core.TextView view,
                                 IssuePainterOptions type,
                                 System.Drawing.Rectangle rect)
        {
            if ((context == null) || (document == null) || (view == null))
                return;

            // figure out scaling of textview lines into our pane size
            int viewStartY, viewStopY;
            double yScale;
            // The vertical scale and visible-band coordinates computed here are not passed to the
            // issue painter, which builds its own layout from the view, document and rectangle.
            GetPainterParams(document, view, rect, out viewStartY, out viewStopY, out yScale);
            IssuePainterBase painter = GetPainter(type, context, document, view, rect);
            IEnumerable<CodeIssue> issues = null;

            if (painter != null)
            {
                issues = CodeRush.Issues.GetIssuesInDocumentByPriority(document);
                painter.DrawIssues(issues);
            }
        }

        /// <summary>
        /// Treats null and empty sets as equal, then compares element by element, counting a
        /// differing pair as a change only when the message or range differs, so rebuilt issue
        /// objects with the same content count as unchanged.
        /// </summary>
        private bool IssuesSetWasChanged(CodeIssue[] oldSet, CodeIssue[] newSet)
        {
            int oldCount = (oldSet == null) ? 0 : oldSet.Length;
            int newCount = (newSet == null) ? 0 : newSet.Length;
            if (oldCount != newCount)
                return true;

            for (int i = 0; i < oldCount; i++)
            {
                CodeIssue oldIssue = oldSet[i];
                CodeIssue newIssue = newSet[i];
                if (oldIssue != newIssue)
                {
                    if ((oldIssue.Message != newIssue.Message) ||
                        (oldIssue.Range != newIssue.Range))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Hit-tests with a gap painter built on a null surface over a rectangle the adornment's
        /// size at the origin, so the point must already be in bar coordinates with the offset
        /// taken off; returns false when no gap or no view is found.
        /// </summary>
        private bool GetGapNumber(System.Drawing.Point worldMousePos, out int gapNumber)
        {
            gapNumber = -1;

            DevExpress.CodeRush.Core.TextView view = this.View;
            if (view == null)
                return false;

            System.Drawing.Size size = this.Size;
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, size.Width, size.Height);

            var painter = new WpfIssueGapPainter(null, view, rect);
            gapNumber = painter.GetGapNumber(worldMousePos);

            return (gapNumber >= 0);
        }

        /// <summary>
        /// Issues come from the view's own text document, not from the Document passed at
        /// construction; null means no view or document.
        /// </summary>
        private IEnumerable<CodeIssue> GetIssuesInActiveDocument()
        {
            if (this.View == null)
                return null;

            var document = this.View.TextDocument;
            if (document == null)
                return null;

            return CodeRush.Issues.GetIssuesInDocumentByPriority(document);
        }

        /// <summary>
        /// A point at (0, 0) counts as empty and returns null, so that exact spot never hits an
        /// issue.
        /// </summary>
        private CodeIssue[] GetDocumentIssuesAtPoint(System.Drawing.Point point)
        {
            if (point.IsEmpty)
                return null;

            var ci = this.GetIssuesInActiveDocument();
            if (ci == null)
                return null;

            var size = this.Size;
            var rect = new System.Drawing.Rectangle(0, 0, size.Width, size.Height);
            // The painter here gets a null Graphics because it is used only to map the point to
            // the issues it covers, not to draw.
            IssueGapPainter painter = new IssueGapPainter((System.Drawing.Graphics)null, this.View, rect);

            return painter.GetIssuesInPoint(ci, point);
        }

        /// <summary>
        /// Runs when the hovered gap changes and decides between clearing state, closing windows,
        /// or scheduling a new zoom window; the gap numbers are received but only the mouse
        /// position is used to find the issues.
        /// </summary>
        private void OnDocumentGapNumberChanged(int oldGapNumber, int newGapNumber, System.Drawing.Point mousePos)
        {
            if (mousePos.IsEmpty)
            {
                _LastIssuesAtLine = null;
                return;
            }

            CodeIssue[] issues = GetDocumentIssuesAtPoint(mousePos);
            // No issues under the gap also drops any pending window settings, so a timer tick
            // already queued will stop instead of showing stale content.
            if ((issues == null) || (issues.Length == 0))
            {
                _LastIssuesAtLine = null;
                _DocumentBarZoomWindowSettings = null;
                this.CloseIssuesZoomWindow(CloseHintMode.UseTimer);
                this.CloseCodeIssueHint();
                return;
            }

            bool issuesChanged = this.IssuesSetWasChanged(issues, _LastIssuesAtLine);
            if (issuesChanged)
            {
                // Changed issues close any open window at once, not through the timer, so the old
                // window goes away before the new one is scheduled.
                _LastIssuesAtLine = issues;
                this.CloseIssuesZoomWindow(CloseHintMode.ForceClosing);
                this.CloseCodeIssueHint();

                var hintPoint = this.GetIssueHintPoint(mousePos);
                // mousePos had the offset taken off for hit-testing, so the offset is added back
                // to place the hint at the cursor's real height; the hint is anchored at the
                // margin's left edge.
                hintPoint.Y += this.Offset;

                // Fades in only when the cursor is not yet inside the bar.
                this.ShowDocumentBarZoomWindow(hintPoint, issues, !_CursorInsideDocumentBar);
            }
        }

        /// <summary>
        /// Moves the caret to the start of the issue's range; a null issue is ignored.
        /// </summary>
        private void JumpTo(CodeIssue issue)
        {
            if (issue == null)
                return;

            DevExpress.CodeRush.StructuralParser.SourcePoint sp = issue.Range.Start;
            this.JumpTo(sp);
        }

        private void JumpTo(DevExpress.CodeRush.StructuralParser.SourcePoint pos)
        {
            // Rejects positions that do not fall inside the current text: the line must be 1..line
            // count and the column 1..line length, otherwise nothing moves.
            if (pos.IsEmpty)
                return;

            DevExpress.CodeRush.Core.TextView textView = this.View;
            if (textView == null)
                return;

            int line = pos.Line;
            // Line 0 and lines beyond the view's line count are ignored.
            if (line <= 0 || line > textView.Lines.Count)
                return;

            int col = pos.Offset;
            int lineLen = textView.LengthOfLine(line);
            if (col <= 0 || col > lineLen)
                return;

            // Order matters: the text is made visible first, the line is centered, and only then
            // the caret is placed, so the caret ends up on screen.
            textView.ShowText(pos);
            textView.CenterLine(line);
            textView.Caret.MoveTo(line, col);
        }

        /// <summary>
        /// Closes the hint and clears the field, so calling this twice is harmless.
        /// </summary>
        private void CloseCodeIssueHint()
        {
            if (_CodeIssueHint == null)
                return;

            _CodeIssueHint.Close();
            _CodeIssueHint = null;
        }

        /// <summary>
        /// Hides both zoom window kinds through their static HideWindow methods, so any such window
        /// is closed, not only one opened by this adornment.
        /// </summary>
        private void CloseIssuesZoomWindow(CloseHintMode closeMode)
        {
            DocumentBarZoomWindow.HideWindow(closeMode);
            CodeIssuesZoomWindow.HideWindow(closeMode);
        }

        /// <summary>
        /// Converts a margin-local point at x = 0 and the given height into screen coordinates.
        /// </summary>
        private System.Drawing.Point GetIssueHintPoint(System.Drawing.Point mousePos)
        {
            return Margin.ToScreenPoint(new System.Drawing.Point(0, mousePos.Y));
        }

        /// <summary>
        /// Only records the window parameters and restarts the startup timer; the window itself is
        /// shown later by the timer tick once the cursor is inside the bar.
        /// </summary>
        private void ShowDocumentBarZoomWindow(System.Drawing.Point hintPoint, CodeIssue[] issues, bool doFadeIn)
        {
            // Stopping a running timer before enabling it again restarts the 160 ms interval, so
            // quick gap changes keep pushing the first tick back.
            if (DocumentBarStartupTimer.Enabled)
            {
                DocumentBarStartupTimer.Stop();
                DocumentBarStartupTimer.Enabled = false;
            }

            var rect = this.GetScreenDocumentIssueRect();

            _MousePosition = System.Windows.Forms.Cursor.Position;
            // The bar rectangle is given in screen coordinates, and 15 is passed as the scroll bar
            // width.
            _DocumentBarZoomWindowSettings = new DocumentBarZoomWindowSettings(this.View, rect, 15, hintPoint, issues, doFadeIn);

            DocumentBarStartupTimer.Enabled = true;
        }

        /// <summary>
        /// Screen rectangle of the bar, starting at margin point (1, 1) with the adornment's size;
        /// empty when there is no margin.
        /// </summary>
        private System.Drawing.Rectangle GetScreenDocumentIssueRect()
        {
            if (this.Margin == null)
                return System.Drawing.Rectangle.Empty;

            return new System.Drawing.Rectangle(this.Margin.ToScreenPoint(new System.Drawing.Point(1, 1)), this.Size);
        }

        /// <summary>
        /// Each tick either shows the pending window, because the cursor is inside the bar, or
        /// counts one more try; after more than 10 tries, about 1.8 seconds at 160 ms, the pending
        /// window is dropped.
        /// </summary>
        private void DocumentBarStartupTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (_DocumentBarZoomWindowSettings == null)
                {
                    DocumentBarStartupTimer.Enabled = false;
                    return;
                }

                _DocumentBarStartupTimerHoverTries++;

                if (_CursorInsideDocumentBar)
                {
                    // The timer is stopped before the window is shown, so a slow ShowWindow call
                    // cannot lead to a second tick showing it again.
                    DocumentBarStartupTimer.Enabled = false;

                    DocumentBarZoomWindow.ShowWindow(_DocumentBarZoomWindowSettings.View,
                        _DocumentBarZoomWindowSettings.DocumentBarRect,
                        _DocumentBarZoomWindowSettings.ScrollBarWidth,
                        _DocumentBarZoomWindowSettings.Location,
                        _DocumentBarZoomWindowSettings.Issues,
                        _DocumentBarZoomWindowSettings.DoFadeIn);

                    _DocumentBarZoomWindowSettings = null;
                    // Setting tries back to 0 here also keeps the give-up check below from running
                    // after a successful show.
                    _DocumentBarStartupTimerHoverTries = 0;
                }

                if (_DocumentBarStartupTimerHoverTries > 10)
                {
                    DocumentBarStartupTimer.Enabled = false;
                    _DocumentBarZoomWindowSettings = null;
                    _DocumentBarStartupTimerHoverTries = 0;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged instead of thrown, so a failure while showing the window
                // does not escape the timer's Tick event.
                DevExpress.CodeRush.Diagnostics.Internal.Log.SendException(ex);
            }
        }

        /// <summary>
        /// The timer is created on first use, disabled, with a 160 ms interval and this class's
        /// tick handler attached; the timer is a WinForms one, so ticks run on the UI thread.
        /// </summary>
        private System.Windows.Forms.Timer DocumentBarStartupTimer
        {
            get
            {
                if (_DocumentBarStartupTimer == null)
                {
                    _DocumentBarStartupTimer = new System.Windows.Forms.Timer();
                    _DocumentBarStartupTimer.Enabled = false;
                    _DocumentBarStartupTimer.Interval = 160;
                    _DocumentBarStartupTimer.Tick += DocumentBarStartupTimer_Tick;
                }

                return _DocumentBarStartupTimer;
            }
        }

        /// <summary>
        /// Same placement as the background adornment: the frame's left and top plus the offset,
        /// with the size fixed at construction.
        /// </summary>
        public override void Render(DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context)
        {
            DevExpress.ZenmeRix.Adornments.ElementFrameGeometry geometry = CalculateGeometry();
            geometry = geometry.ToLocation();

            if ((context == null) || (geometry == null))
                return;

            var startRect = geometry.StartRect;
            var size = this.Size;
            int top = (int)startRect.Top + this.Offset;
            System.Drawing.Rectangle iconRect = new System.Drawing.Rectangle((int)startRect.Left, top, size.Width, size.Height);

            this.PaintIssues(context, this.Document, this.View, this.Type, iconRect);
        }

        #region IMouseSensitive events

        /// <summary>
        /// The bar always reports an I-beam cursor.
        /// </summary>
        public DevExpress.ZenmeRix.Platform.Drawing.Cursor Cursor
        {
            get { return DevExpress.ZenmeRix.Platform.Drawing.Cursor.IBeam; }
        }

        public void OnDoubleClick(EditorMouseEventArgs ea)
        {
        }

        public void OnMouseDown(EditorMouseEventArgs ea)
        {
            var p = ea.ClientPoint.ConvertTo<System.Drawing.Point>();
            // Client points include the strip above the bar, so the offset is taken off before
            // hit-testing, matching OnMouseMove.
            p.Y -= this.Offset;

            CodeIssue[] issues = GetDocumentIssuesAtPoint(p);
            if ((issues == null) || (issues.Length == 0))
                return;

            // Only the first issue returned under the click is used; a click on empty space does
            // nothing.
            this.JumpTo(issues[0]);
        }

        /// <summary>
        /// This flag is what lets a pending zoom window be shown on the next timer tick.
        /// </summary>
        public void OnMouseEnter(EditorMouseEventArgs ea)
        {
            _CursorInsideDocumentBar = true;
        }

        public void OnMouseLeave(EditorMouseEventArgs ea)
        {
            _CursorInsideDocumentBar = false;
            // Resetting the gap and cached issues makes the next entry into the bar count as a
            // change and rebuild the window.
            _LastDocumentGapNumber = -1;
            _LastIssuesAtLine = null;
            this.CloseCodeIssueHint();
            this.CloseIssuesZoomWindow(CloseHintMode.UseTimer);
        }

        public void OnMouseMove(EditorMouseEventArgs ea)
        {
            // get issue gap number for the cursor location
            int gapNumber;
            System.Drawing.Point mousePos = ea.ClientPoint.ConvertTo<System.Drawing.Point>();
            mousePos.Y -= this.Offset;
            // Moves that hit no gap are ignored and leave the last gap number unchanged.
            if (GetGapNumber(mousePos, out gapNumber) == false)
                return;

            if (_LastDocumentGapNumber != gapNumber)
            {
                OnDocumentGapNumberChanged(_LastDocumentGapNumber, gapNumber, mousePos);
                // The new gap is stored only after the handler runs, so the handler runs once per
                // gap change.
                _LastDocumentGapNumber = gapNumber;
            }
        }

        public void OnMouseUp(EditorMouseEventArgs ea)
        {
        }

        public event CursorEventHandler CursorGetter;
        public event CursorEventHandler CursorSetter;
        public event EditorMouseEventHandler MouseDoubleClick;
        public event EditorMouseEventHandler MouseDown;
        public event EditorMouseEventHandler MouseEnter;
        public event EditorMouseEventHandler MouseLeave;
        public event EditorMouseEventHandler MouseMove;
        public event EditorMouseEventHandler MouseUp;
        #endregion
    }

    /// <summary>
    /// Holds the shared state of the issue adornments and the math that maps editor lines to bar
    /// pixels; subclasses choose which painter draws.
    /// </summary>
    public abstract class DocumentIssuesAdornmentBase : DevExpress.ZenmeRix.Adornments.VisualObjectAdornment
    {
        private System.Drawing.Size _Size;
        private DevExpress.CodeRush.Core.TextDocument _Document;
        private DevExpress.CodeRush.Core.TextView _View;
        private DevExpress.ZenmeRix.Margins.IComplexMarginPart _Margin;
        private IssuePainterOptions _Type;
        private int _Offset;

        public DocumentIssuesAdornmentBase(string feature,
                                           DevExpress.ZenmeRix.Adornments.IElementFrame binding,
                                           IssuePainterOptions type,
                                           DevExpress.CodeRush.Core.TextDocument document,
                                           DevExpress.CodeRush.Core.TextView view,
                                           DevExpress.ZenmeRix.Margins.IComplexMarginPart margin)
            : base(feature, binding)
        {
            _Type = type;
            _Document = document;
            _View = view;
            _Margin = margin;

            // Same layout rule as the plain background: offset is margin width plus 2 and the
            // height is reduced by it; the margin must not be null here.
            _Offset = margin.Size.Width + 2;
            int width = margin.Size.Width;
            int height = margin.Size.Height - _Offset;

            _Size = new System.Drawing.Size(width, height);
        }

        /// <summary>
        /// True only when every bit of option is set in options.
        /// </summary>
        private bool IsOptionSet(IssuePainterOptions options, IssuePainterOptions option)
        {
            return ((options & option) == option);
        }

        private int GetScrollableLinesCount(DevExpress.CodeRush.Core.TextView view)
        {
            return GetScrollableLinesCount(view, view.TextDocument);
        }

        /// <summary>
        /// Counts one view's worth of lines beyond the last document line minus one; a 200-line
        /// document shown 40 lines at a time gives 239.
        /// </summary>
        private int GetScrollableLinesCount(DevExpress.CodeRush.Core.TextView view, DevExpress.CodeRush.Core.TextDocument document)
        {
            // since we have inserted a vscroll gap issue bar in our issues margin, the size of the
            // text view document is larger than it's perceived size (notably in length of the gap)
            // derived from the visible text, so we need to calculate the adjusted size for gapping
            return document.LineCount + view.VisibleLineCount - 1;
        }

        /// <summary>
        /// Pixels per scrollable line; 0 when the view or document is missing.
        /// </summary>
        private double GetYScale(DevExpress.CodeRush.Core.TextView textView, System.Drawing.Rectangle rect)
        {
            if (textView == null)
                return 0;

            return GetYScale(textView.TextDocument, textView, rect);
        }
        private double GetYScale(DevExpress.CodeRush.Core.TextDocument textDocument, DevExpress.CodeRush.Core.TextView textView, System.Drawing.Rectangle rect)
        {
            if ((textDocument == null) || (textView == null))
                return 0;

            int scrollableLineCount = GetScrollableLinesCount(textView, textDocument);
            double scale;
            // A count below 1 falls back to a scale of 1 so the division never runs with zero.
            if (scrollableLineCount < 1)
                scale = 1;
            else
                scale = (rect.Height - 2) / (double)scrollableLineCount;

            return scale;
        }

        /// <summary>
        /// Simple is tested first, so when both flags are set the simple painter is used; with
        /// neither set the result is null.
        /// </summary>
        protected IssuePainterBase GetPainter(IssuePainterOptions type, DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context, DevExpress.CodeRush.Core.TextDocument document, DevExpress.CodeRush.Core.TextView view, System.Drawing.Rectangle rect)
        {
            if (this.IsOptionSet(type, IssuePainterOptions.Simple))
                return new WpfIssuePainter(context, view, document, rect);

            if (this.IsOptionSet(type, IssuePainterOptions.Gap))
                return new WpfIssueGapPainter(context, view, document, rect);

            return null;
        }

        /// <summary>
        /// Same flag order as GetPainter, but the background painters also get the visible-band
        /// coordinates and the fill color.
        /// </summary>
        protected IssuePainterBase GetBackGroundPainter(IssuePainterOptions type, DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context, DevExpress.CodeRush.Core.TextDocument document, DevExpress.CodeRush.Core.TextView view, System.Drawing.Rectangle rect, System.Drawing.Color backgroundColor, int viewStartY, int viewStopY)
        {
            if (this.IsOptionSet(type, IssuePainterOptions.Simple))
                return new WpfIssueBackgroundPainter(context, view, document, rect, viewStartY, viewStopY, backgroundColor);

            if (this.IsOptionSet(type, IssuePainterOptions.Gap))
                return new WpfIssueGapBackgroundPainter(context, view, document, rect, viewStartY, viewStopY, backgroundColor);

            return null;
        }

        protected void GetPainterParams(DevExpress.CodeRush.Core.TextDocument textDocument,
                                        DevExpress.CodeRush.Core.TextView view,
                                        System.Drawing.Rectangle rect,
                                        out int viewStartY,
                                        out int viewStopY,
                                        out double yScale)
        {
            yScale = GetYScale(textDocument, view, rect);
            viewStartY = (int)Math.Round((view.TopLine - 1) * yScale) + rect.Y;

            // Clamps the start so the band never begins above the rectangle.
            if (viewStartY < rect.Y)
                viewStartY = rect.Y;

            int bottomLine = view.BottomLine;
            // BottomLine can be smaller than a full page, for example near the end of the
            // document; raising it to TopLine + VisibleLineCount - 1 keeps the band one page tall,
            // matching the extra page counted in the scroll size.
            if (bottomLine < (view.TopLine + view.VisibleLineCount - 1))
                bottomLine = (view.TopLine + view.VisibleLineCount - 1);

            // The stop uses the bottom line itself, not bottom line minus one, plus one pixel; in
            // the example round(50 * 2.435) = 122, so 122 + 1 + 16 = 139.
            viewStopY = (int)Math.Round(bottomLine * yScale) + 1 + rect.Y;
        }

        /// <summary>
        /// Distance from the frame top to the bar, which mouse handlers take off client
        /// coordinates.
        /// </summary>
        protected int Offset
        {
            get { return _Offset; }
        }

        public DevExpress.CodeRush.Core.TextDocument Document
        {
            get { return _Document; }
        }
        public DevExpress.CodeRush.Core.TextView View
        {
            get { return _View; }
        }
        public DevExpress.ZenmeRix.Margins.IComplexMarginPart Margin
        {
            get { return _Margin; }
        }
        public System.Drawing.Size Size
        {
            get { return _Size; }
        }
        public IssuePainterOptions Type
        {
            get { return _Type; }
        }
    }

    /// <summary>
    /// Paints the visible band of the issue bar with a color taken from the indicator margin
    /// background, using the band coordinates from the base class.
    /// </summary>
    public class DocumentIssuesBackgroundAdornment : DocumentIssuesAdornmentBase
    {
        private System.Drawing.Color _BackgroundColor;

        public DocumentIssuesBackgroundAdornment(string feature,
                                           DevExpress.ZenmeRix.Adornments.IElementFrame binding,
                                           IssuePainterOptions type,
                                           DevExpress.CodeRush.Core.TextDocument document,
                                           DevExpress.CodeRush.Core.TextView view,
                                           DevExpress.ZenmeRix.Margins.IComplexMarginPart margin)
            : base(feature, binding, type, document, view, margin)
        {
            // Read once at construction, so a later theme change is not picked up by this
            // instance.
            _BackgroundColor = CodeRush.Color.Blend(CodeRush.VSSettings.IndicatorMargin.BackgroundColor, System.Drawing.Color.Black, 96);
        }

        /// <summary>
        /// Unlike the issue painter, the background painter needs the computed band coordinates, so
        /// both results of GetPainterParams are used here.
        /// </summary>
        private void PaintIssues(DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context,
                                 DevExpress.CodeRush.Core.TextDocument document,
                                 DevExpress.CodeRush.Core.TextView view,
                                 IssuePainterOptions type,
                                 System.Drawing.Rectangle rect)
        {
            if ((context == null) || (document == null) || (view == null))
                return;

            // figure out scaling of textview lines into our pane size
            int viewStartY, viewStopY;
            double yScale;
            GetPainterParams(document, view, rect, out viewStartY, out viewStopY, out yScale);
            IssuePainterBase painter = GetBackGroundPainter(type, context, document, view, rect, _BackgroundColor, viewStartY, viewStopY);
            IEnumerable<CodeIssue> issues = null;

            if (painter != null)
            {
                issues = CodeRush.Issues.GetIssuesInDocumentByPriority(document);
                painter.DrawIssues(issues);
            }
        }

        public override void Render(DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context)
        {
            DevExpress.ZenmeRix.Adornments.ElementFrameGeometry geometry = CalculateGeometry();
            geometry = geometry.ToLocation();

            if ((context == null) || (geometry == null))
                return;

            var startRect = geometry.StartRect;
            var size = this.Size;
            // Placement matches the other adornments, so the band lines up with the issues drawn
            // over it.
            int top = (int)startRect.Top + this.Offset;
            System.Drawing.Rectangle iconRect = new System.Drawing.Rectangle((int)startRect.Left, top, size.Width, size.Height);

            this.PaintIssues(context, this.Document, this.View, this.Type, iconRect);
        }
    }
}
