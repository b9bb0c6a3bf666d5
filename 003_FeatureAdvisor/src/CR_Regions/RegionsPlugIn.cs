/*
 * Runs the region-painting plugin's lifecycle and holds its painting helpers. InitializePlugIn
 * subscribes to DecorateLanguageElement, syncs the toolbar button and registers a color settings
 * group; FinalizePlugIn detaches these handlers. DrawRegion turns each named region directive into
 * start-line, end-line and collapsed adornments over source ranges it computes. The other helpers
 * decide whether the caret or selection anchor falls inside a directive's text, choose selected or
 * normal pens and brushes, draw the arrow, validate the clip rectangle and read region keywords
 * from the active language.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.CodeRush.Diagnostics.UserInterface;
using DevExpress.CodeRush.Diagnostics;

namespace CR_Regions {
    public partial class RegionsPlugIn : StandardPlugIn {
        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn() {
            _RoundedRegions = CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2012);
            _NeedRepaintLineIndex = -1;
            // Subscribe to the event(s) that will drive this plugin
            EventNexus.DecorateLanguageElement += new DecorateLanguageElementEventHandler(this.ehDecorateLanguageElement);
            // Reading Options here triggers the lazy load and makes the toolbar button show the
            // stored state.
            actToggleRegionPainting.ToolbarItem.ButtonIsPressed = Options.Enabled;

            // The group is kept in _ColorGroup so FinalizePlugIn can detach the same handlers
            // later.
            ColorSettingGroup group = RegionOptions.BuildColorSettingGroup();
            group.RegisterExtension();
            group.Changed += ehChanged;
            group.CollectDefaults += ehCollectDefaults;
            _ColorGroup = group;
        }

        public override void FinalizePlugIn() {
            // Unsubscribe from the event(s) that drive this plugin
            EventNexus.DecorateLanguageElement -= new DecorateLanguageElementEventHandler(this.ehDecorateLanguageElement);
            if (_ColorGroup != null) {
                _ColorGroup.Changed -= ehChanged;
                _ColorGroup.CollectDefaults -= ehCollectDefaults;
                _ColorGroup = null;
            }
        }
        #endregion

        private int _NeedRepaintLineIndex;
        private ColorSettingGroup _ColorGroup;

        /// <summary>
        /// Widens the range reported by the view by one line on each side, e.g. top 10 and bottom
        /// 40 become 9 and 41.
        /// </summary>
        private void GetTopAndBottomLines(TextView view, out int topLine, out int bottomLine) {
            view.GetTopAndBottomLines(out topLine, out bottomLine);
            //We have some little problem when topline&bottomline from GetTopAndBottomLines is not correct
            //for first several lines in view
            topLine = topLine - 1;
            bottomLine = bottomLine + 1;
        }

        private bool GetRegionKeyWords() {
            return GetRegionKeyWords(out _StartKeyword, out _EndKeyword);
        }

        /// <summary>
        /// Returns true only when both keywords are non-empty; with no active language or no region
        /// support, both come back empty and the result is false.
        /// </summary>
        private bool GetRegionKeyWords(out string startKeyword, out string endKeyword) {
            startKeyword = GetRegionStartKeyWord();
            endKeyword = GetRegionEndKeyWord();
            return !string.IsNullOrEmpty(startKeyword) && !string.IsNullOrEmpty(endKeyword);
        }

        /// <summary>
        /// Returns null when there is no active language extension or it does not support region
        /// keywords.
        /// </summary>
        private RegionKeywords GetKeyWords() {
            LanguageExtensionBase extension = CodeRush.Language.ActiveExtension;
            if (extension == null)
                return null;
            if (!extension.RegionKeywords.Supported)
                return null;
            return extension.RegionKeywords;
        }

        private string GetRegionStartKeyWord() {
            RegionKeywords regionKeywords = GetKeyWords();
            if (regionKeywords != null)
                return regionKeywords.Start;
            return string.Empty;
        }

        private string GetRegionEndKeyWord() {
            RegionKeywords regionKeywords = GetKeyWords();
            if (regionKeywords != null)
                return regionKeywords.End;
            return string.Empty;
        }

        /// <summary>
        /// True when endLine is the line just above the first painted line and the line before it
        /// is not visible.
        /// </summary>
        private bool BorderEdgeIsInView(BaseEditorPaintEventArgs e, int endLine) {
            return (endLine == e.TopLine - 1) && !e.LineIsVisible(endLine - 1);
        }

        /// <summary>
        /// Counts from the start offset to the end of the line, plus one: a 30-character line with
        /// start offset 8 gives 23.
        /// </summary>
        private int GetRegionBannerLength(BaseEditorPaintEventArgs ea, int startLine, int startOffset) {
            return ea.TextView.LengthOfLine(startLine) - startOffset + 1;
        }

        /// <summary>
        /// Returns false when the caret is empty, the caret is on the start line past the offset,
        /// there is no active view, or a selection anchor on that line lies past the offset.
        /// </summary>
        private bool CanDrawAtRegionStart(int startLine, int startOffset) {
            SourcePoint caretSourcePoint = CodeRush.Caret.SourcePoint;
            if (caretSourcePoint.IsEmpty)
                return false;

            if (startLine == caretSourcePoint.Line && startOffset < caretSourcePoint.Offset)
                return false;

            TextView textView = CodeRush.TextViews.Active;
            if (textView == null)
                return false;

            TextViewSelection selection = textView.Selection;
            if (selection != null && selection.Exists &&
                selection.AnchorLine == startLine && startOffset < selection.AnchorOffset)
                return false;

            return true;
        }

        private bool CanDrawAtRegionStart(BaseEditorPaintEventArgs ea, int bannerLength, int startLine, int startOffset) {
            return !SelectionBreaksInRange(ea, startLine, startOffset, bannerLength);
        }

        /// <summary>
        /// The length comes from the line text, not from the banner string passed in.
        /// </summary>
        private bool CanDrawAtRegionStart(BaseEditorPaintEventArgs ea, string banner, int startLine, int startOffset) {
            int bannerLength = GetRegionBannerLength(ea, startLine, startOffset);
            return CanDrawAtRegionStart(ea, bannerLength, startLine, startOffset);
        }

        /// <summary>
        /// endLength is the end line without its leading whitespace. For example, "    #endregion"
        /// gives 10, so with endOffset 15 the caret and anchor test covers offsets above 5 up to
        /// 15.
        /// </summary>
        private bool CanDrawAtRegionEnd(BaseEditorPaintEventArgs e, int endLine, int endOffset) {
            int endLength = e.TextView.TextDocument.GetLine(endLine).TrimStart().Length;
            return !SelectionBreaksInRange(e, endLine, endOffset - endLength, endLength);
        }

        /// <summary>
        /// Uses the same rules as the start-side overload, applied to the end line and offset.
        /// </summary>
        private bool CanDrawAtRegionEnd(int endLine, int endOffset) {
            SourcePoint caretSourcePoint = CodeRush.Caret.SourcePoint;
            if (caretSourcePoint.IsEmpty)
                return false;

            if (endLine == caretSourcePoint.Line && endOffset < caretSourcePoint.Offset)
                return false;

            TextView textView = CodeRush.TextViews.Active;
            if (textView == null)
                return false;

            TextViewSelection selection = textView.Selection;
            if (selection != null && selection.Exists &&
                selection.AnchorLine == endLine && selection.AnchorOffset > endOffset)
                return false;

            return true;
        }

        /// <summary>
        /// Disposes each of the eight pens and brushes that is non-null.
        /// </summary>
        private void DisposeBrushesAndPens() {
            if (_SelCollapsedFillBrush != null)
                _SelCollapsedFillBrush.Dispose();
            if (_CollapsedFillBrush != null)
                _CollapsedFillBrush.Dispose();
            if (_SelExpandedFillBrush != null)
                _SelExpandedFillBrush.Dispose();
            if (_ExpandedFillBrush != null)
                _ExpandedFillBrush.Dispose();
            if (_SelCollapsedLinePen != null)
                _SelCollapsedLinePen.Dispose();
            if (_CollapsedLinePen != null)
                _CollapsedLinePen.Dispose();
            if (_SelExpandedLinePen != null)
                _SelExpandedLinePen.Dispose();
            if (_ExpandedLinePen != null)
                _ExpandedLinePen.Dispose();
        }

        /// <summary>
        /// Always rereads storage, even if Options was already loaded, then syncs the toolbar
        /// button and repaints all adornments.
        /// </summary>
        private void ReloadOptions() {
            using (DecoupledStorage storage = OptRegionPainting.Storage)
                _Options = RegionOptions.Load(storage);
            actToggleRegionPainting.ToolbarItem.ButtonIsPressed = Options.Enabled;
            CodeRush.Adornments.RefreshAll();
        }

        /// <summary>
        /// midOffset is the width from directive start to name end. With start 4 and name end 24,
        /// the start range covers 20 characters. The end range is the last EndTokenLength
        /// characters of the directive. Unnamed regions get no adornments.
        /// </summary>
        private void DrawRegion(DecorateLanguageElementEventArgs ea, RegionDirective region) {
            if (!RegionNameIsValid(region))
                return;

            var midOffset = region.NameRange.End.Offset - region.StartOffset;

            //Figure out which text view is active or exit
            TextView activeTextView = TextView.Active;
            if (activeTextView == null)
                return;

            string pluginName = "CR_EditorIntraText";

            //Use the intraText adornment for the default editor, the GDI editor adornment otherwise
            IGdiTextView lIGdiTextView = activeTextView as IGdiTextView;
            SourceRange startRange = new SourceRange(region.Range.Start, region.Range.Start.OffsetPoint(0, midOffset));
            SourceRange lEndRange = new SourceRange(region.Range.End.OffsetPoint(0, -region.EndTokenLength), region.Range.End);

            // GDI views use the CR_Editor adornment host; the default editor uses
            // CR_EditorIntraText.
            if (lIGdiTextView != null)
                pluginName = "CR_Editor";

            ea.AddAdornment(pluginName, new RegionStartLineDocAdornment(region, startRange, Options, this));
            ea.AddAdornment(pluginName, new RegionEndLineDocAdornment(region, lEndRange, Options, this));

            ea.AddOutliningAdornment(new CollapsedDocAdornment(region, lEndRange, Options, this));
        }

        /// <summary>
        /// Both corner points must be set, since an empty point means (0,0).
        /// </summary>
        private void DrawArrow(EditorPaintEventArgs e, Point leftTopPoint, Point rightTopPoint, Color arrowColor, bool reverse) {
            if (leftTopPoint.IsEmpty || rightTopPoint.IsEmpty)
                return;
            int lineMiddle = (int)e.LineMetrics.Half;
            int width = Math.Abs(leftTopPoint.X - rightTopPoint.X);
            // The half-height of the arrow is capped at 6 pixels. With a line half of 8, the arrow
            // runs from y+2 to y+14, with its tip at y+8.
            int offset = Math.Min(6, lineMiddle);
            int upperLinePoint = lineMiddle - offset;
            int lowerLinePoint = lineMiddle + offset;

            Point[] points = new Point[4];
            // Unreversed, the tip is at the right point and the notch at a third of the width left
            // of it; reversed, everything is mirrored so the arrow points left.
            points[0] = reverse ? new Point(rightTopPoint.X, rightTopPoint.Y + upperLinePoint) : new Point(leftTopPoint.X, leftTopPoint.Y + upperLinePoint);
            points[1] = reverse ? new Point(leftTopPoint.X, rightTopPoint.Y + lineMiddle) : new Point(rightTopPoint.X, leftTopPoint.Y + lineMiddle);
            points[2] = reverse ? new Point(rightTopPoint.X, rightTopPoint.Y + lowerLinePoint) : new Point(leftTopPoint.X, leftTopPoint.Y + lowerLinePoint);
            points[3] = reverse ? new Point(leftTopPoint.X + width / 3, rightTopPoint.Y + lineMiddle) : new Point(rightTopPoint.X - width / 3, leftTopPoint.Y + lineMiddle);

            using (Pen arrowPen = new Pen(arrowColor))
            using (Brush arrowBrush = new SolidBrush(arrowColor)) {
                e.Graphics.DrawPolygon(arrowPen, points);
                e.Graphics.FillPolygon(arrowBrush, points);
            }
        }

        /// <summary>
        /// Validates one line-high strip, starting 1 pixel left of the region start and running
        /// across the display width. It does nothing when the caret or anchor is inside the banner,
        /// the trimmed name is empty, either point is hidden, or the start keyword is unknown.
        /// </summary>
        private void ValidateRegionStartLine(EditorValidateClipRegionEventArgs ea, RegionDirective region) {
            string bannerBuff = region.Name;
            int startLine = region.StartLine;
            int startOffset = region.StartOffset;

            if (!CanDrawAtRegionStart(ea, bannerBuff, startLine, startOffset))
                return;

            bannerBuff = bannerBuff.Trim();

            if (!RegionNameIsValid(bannerBuff))
                return;

            Point upperRightPoint;
            if (!ea.GetPoint(startLine, startOffset, out upperRightPoint)) {
                LogBase<Log>.SendWarning("Can't validate region start line: \"{0}\" - Hidden line/offset: {1}/{2}", bannerBuff, startLine, startOffset);
                return;
            }

            if (_StartKeyword == null)
                return;

            Point lowerRightPoint;
            if (!ea.GetPoint(startLine, startOffset + _StartKeyword.Length, out lowerRightPoint)) {
                LogBase<Log>.SendWarning("Can't validate region start line: \"{0}\" - Hidden line/offset: {1}/{2}", bannerBuff, startLine, startOffset + _StartKeyword.Length);
                return;
            }

            ea.ValidateRectangle(new Rectangle(upperRightPoint.X - 1,
                                               upperRightPoint.Y + 1,
                                               ea.DisplayWidth,
                                               ea.LineHeight - 1));
        }

        private void GetCollapsedDrawingObjects(EditorPaintEventArgs e,
                                                int lStartLine,
                                                int lStartOffset,
                                                out Color lTextColor,
                                                out Pen lLinePen,
                                                out Brush lFillBrush) {
            // The test uses the character after the start offset, so a selection that only touches
            // the directive start does not switch to the selected colors.
            if (!e.InSelection(lStartLine, lStartOffset + 1)) {
                lTextColor = Options.CollapsedTextColor;
                lLinePen = _CollapsedLinePen;
                lFillBrush = _CollapsedFillBrush;
            } else {
                lTextColor = e.SelectedTextForegroundColor;
                lLinePen = _SelCollapsedLinePen;
                lFillBrush = _SelCollapsedFillBrush;
            }
        }

        private void GetExpandedDrawingObjects(EditorPaintEventArgs e,
                                               int startLine,
                                               int startOffset,
                                               out Color textColor,
                                               out Pen linePen,
                                               out Brush fillBrush,
                                               out Color arrowColor) {
            // Uses the same selection test as the collapsed variant, and also picks the arrow
            // color.
            if (!e.InSelection(startLine, startOffset + 1)) {
                textColor = Options.ExpandedTextColor;
                linePen = _ExpandedLinePen;
                fillBrush = _ExpandedFillBrush;
                arrowColor = _ExpandedArrowColor;
            } else {
                textColor = e.SelectedTextForegroundColor;
                linePen = _SelExpandedLinePen;
                fillBrush = _SelExpandedFillBrush;
                arrowColor = _SelExpandedArrowColor;
            }
        }

        /// <summary>
        /// Writes the current Options, which loads them first if needed, and the using block
        /// disposes the storage afterwards.
        /// </summary>
        private void SaveSettings() {
            using (DecoupledStorage storage = OptRegionPainting.Storage)
                Options.SaveTo(storage);
        }

        private bool RegionNameIsValid(RegionDirective region) {
            return RegionNameIsValid(region.Name);
        }

        /// <summary>
        /// Rejects only null or empty names; a name made only of spaces passes.
        /// </summary>
        private static bool RegionNameIsValid(string name) {
            return name != null && name.Length > 0;
        }
        /// <summary>
        /// True when the caret, or the selection anchor, is on the line with an offset in (offset,
        /// offset + length]. With offset 4 and length 20, offsets 5 to 24 count and 4 and 25 do
        /// not.
        /// </summary>
        private bool SelectionBreaksInRange(BaseEditorPaintEventArgs e, int line, int offset, int length) {
            if ((line != e.CaretLine || e.CaretOffset <= offset || e.CaretOffset > offset + length) &&
                (!e.SelectionExists || line != e.SelectionAnchorLine || e.SelectionAnchorOffset <= offset || e.SelectionAnchorOffset > offset + length))
                return false;
            return true;
        }

        private bool IsInRegionStart(RegionDirective region, CaretPosition pos) {
            // True only on the region's start line and strictly after its start offset.
            return (region != null) && ((region.StartLine == pos.Line) && (pos.Offset > region.StartOffset));
        }

    }
}
