/*
 * Positions a value label inside a text view for the debugger visualizer, picking where its border
 * and text go among three spans. The three spans are the current line span, a preferred span and a
 * widest allowed span. UpdateBounds measures the label text at its natural width and maps each
 * span to visual points. It then calls CalculateBorderRectangle, which fills the border, text
 * area, trim flag and left and right expansion flags. CalculateHeight, CalculateStartOffset and
 * CalculateEndOffset call UpdateBounds themselves while BorderRect is empty, so they work before
 * any explicit layout. The ExpandLeft and ExpandRight methods, merging and ClearMergedValues
 * change MaxLineSpan, which the next UpdateBounds reads.
 */
namespace DevExpress.CodeRush.DebugVisualizer.UI {
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;

    using DevExpress.CodeRush.DebugVisualizer.Core;
    using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
    using DevExpress.CodeRush.Foundation.Debugger;
    using DevExpress.CodeRush.Foundation.UI.Text;
    using DevExpress.CodeRush.TextEditor;

    using Microsoft.CodeAnalysis.Text;

    internal class ValueAdornmentRect : AdornmentRect {
        /// <summary>
        /// These event-args instances are shared by every instance and reused on each change
        /// notification, and each string matches the property that raises it.
        /// </summary>
        static readonly PropertyChangedEventArgs hasLeftAlignedChildChanged = new PropertyChangedEventArgs("HasLeftAlignedChild");
        static readonly PropertyChangedEventArgs hasRightAlignedChildChanged = new PropertyChangedEventArgs("HasRightAlignedChild");
        static readonly PropertyChangedEventArgs hasLeftAlignedParentChanged = new PropertyChangedEventArgs("HasLeftAlignedParent");
        static readonly PropertyChangedEventArgs hasRightAlignedParentChanged = new PropertyChangedEventArgs("HasRightAlignedParent");
        readonly bool isTopNode;
        /// <summary>
        /// Text area from the last UpdateBounds; its size becomes the width and height limit for
        /// DisplayValue.
        /// </summary>
        Rect textRect = Rect.Empty;

        bool isTextTrimmed;
        bool isLockedRight;
        bool isLockedLeft;
        bool isExpandedLeft;
        bool isExpandedRight;
        bool hasRightAlignedChild;
        bool hasLeftAlignedChild;
        bool hasRightAlignedParent;
        bool hasLeftAlignedParent;
        bool drawValue;
        bool drawIcon;
        /// <summary>
        /// Zero after any ExpandLeft or ExpandRight call; GetDisplayValue applies it as the text
        /// width limit.
        /// </summary>
        double maxTextWidth;
        double maxTextHeight;

        public ValueAdornmentRect(IValueLocation location, int level, ExpressionTreeNodeState parentState, bool isTopNode, FormattableString formattableDisplayValue, bool drawIcon, bool drawValue, bool needsAdditionalBottomGap)
            : base(location, level, parentState) {
            this.isTopNode = isTopNode;
            FormattableDisplayValue = formattableDisplayValue;
            this.drawValue = drawValue;
            this.drawIcon = drawIcon;
            MaxLineSpan = location.MaxLineSpan;
            NeedsAdditionalBottomGap = needsAdditionalBottomGap;
        }

        public FormattableString FormattableDisplayValue { get; }

        public FormattedText DisplayValue => GetDisplayValue(true);

        public bool IsTopNode => isTopNode;

        /// <summary>
        /// Top nodes stay visible whatever the base class reports.
        /// </summary>
        public override bool IsVisible => IsTopNode || base.IsVisible;

        public new IValueLocation ElementLocation => (IValueLocation)base.ElementLocation;

        public double SafeWidth { get; set; }

        public bool HasLeftAlignedChild {
            get => hasLeftAlignedChild;
            set {
                // Notifies only on a real change, so setting the same value again raises no event.
                if (HasLeftAlignedChild == value)
                    return;
                hasLeftAlignedChild = value;
                OnChanged(hasLeftAlignedChildChanged);
            }
        }

        public bool HasRightAlignedChild {
            get => hasRightAlignedChild;
            set {
                if (HasRightAlignedChild == value)
                    return;
                hasRightAlignedChild = value;
                OnChanged(hasRightAlignedChildChanged);
            }
        }

        public bool HasLeftAlignedParent {
            get => hasLeftAlignedParent;
            set {
                if (HasLeftAlignedParent == value)
                    return;
                hasLeftAlignedParent = value;
                OnChanged(hasLeftAlignedParentChanged);
            }
        }

        public bool HasRightAlignedParent {
            get => hasRightAlignedParent;
            set {
                if (HasRightAlignedParent == value)
                    return;
                hasRightAlignedParent = value;
                OnChanged(hasRightAlignedParentChanged);
            }
        }

        public override bool IsLockedLeft => isLockedLeft;

        public override bool IsLockedRight => isLockedRight;

        /// <summary>
        /// Both gap requirements are always true here, so CreateRightGap always sets HasRightGap.
        /// </summary>
        public override bool RequiresLeftGap => true;

        public override bool RequiresRightGap => true;

        /// <summary>
        /// When set, UpdateBounds takes 3 units off the right edge of a rectangle whose end reaches
        /// the end of MaxLineSpan.
        /// </summary>
        public bool HasRightGap { get; private set; }

        public bool DrawValue => drawValue;

        public LinePositionSpan PreferredLineSpan => ElementLocation.PreferredLineSpan;

        public LinePositionSpan MaxLineSpan { get; private set; }

        public Microsoft.CodeAnalysis.ISymbol ReferencedVariable => ElementLocation.ReferencedVariable;

        public bool IsExpandedLeft => isExpandedLeft;

        public bool IsExpandedRight => isExpandedRight;

        public bool IsTextTrimmed => isTextTrimmed;

        public bool DrawIcon => drawIcon;

        public override double CalculateHeight(ITextView view) {
            // Without a value the label is a 3-unit strip, the same height MeasureDisplayValue
            // reports.
            if (!DrawValue)
                return 3d;
            // When value is drawn, height = border rect height
            if (BorderRect.IsEmpty)
                UpdateBounds(view);
            return BorderRect.Height;
        }

        public override int CalculateStartOffset(ITextView view) {
            var borderRect = BorderRect;
            if (borderRect.IsEmpty) {
                UpdateBounds(view);
                borderRect = BorderRect;
            }
            // If layout still yields no rectangle, the preferred span's start column is used.
            if (borderRect.IsEmpty)
                return PreferredLineSpan.Start.Character;
            // Convert.ToInt32 rounds the left edge to the nearest whole coordinate, and the view
            // maps it to a virtual column on the preferred start line.
            int left = System.Convert.ToInt32(borderRect.Left);
            int line = PreferredLineSpan.Start.Line;
            int? result = view.GetVirtualCharacterFromLineAndVisualElementXCoordinate(line, left);
            return result ?? PreferredLineSpan.Start.Character;
        }

        public override int CalculateEndOffset(ITextView view) {
            var borderRect = BorderRect;
            if (borderRect.IsEmpty) {
                UpdateBounds(view);
                borderRect = BorderRect;
            }
            if (borderRect.IsEmpty)
                return PreferredLineSpan.End.Character;
            int right = System.Convert.ToInt32(borderRect.Right);
            int line = PreferredLineSpan.End.Line;
            int? result = view.GetVirtualCharacterFromLineAndVisualElementXCoordinate(line, right);
            // Adds one so the column under the right edge is included, for example an edge over
            // column 9 gives end offset 10; a null lookup falls back to the preferred end column.
            result = result.HasValue ? result + 1 : null;
            return result ?? PreferredLineSpan.End.Character;
        }

        public override void UpdateBounds(ITextView view) {
            // Measures without the stored width and height limits, so the natural text size drives
            // the layout rather than the previous result.
            var textSize = MeasureDisplayValue();

            var roundedHeight = System.Math.Ceiling(textSize.Height);
            // The icon is a square as wide as the text is tall.
            var iconWidth = DrawIcon ? textSize.Height : 0;
            var borderSize = new Size(iconWidth + textSize.Width + 2, textSize.Height);

            var uncroppedStart = view.GetVisualElementPoint(LineSpan.Start.Line, LineSpan.Start.Character);
            var uncroppedEnd = view.GetVisualElementPoint(LineSpan.End.Line, LineSpan.End.Character);

            // The safe rectangle covers the current span, with the 3-unit right gap only when this
            // span ends where MaxLineSpan ends.
            var safeRect = CalculateRect(uncroppedStart, uncroppedEnd, roundedHeight, HasRightGap && LineSpan.End == MaxLineSpan.End ? 3 : 0);

            ClientLocation = uncroppedStart;

            Rect preferredRect;
            // Reuses rectangles and endpoints already computed when the spans coincide, which
            // saves view lookups.
            if (LineSpan == PreferredLineSpan)
                preferredRect = safeRect;
            else {
                var prefStart = PreferredLineSpan.Start == LineSpan.Start ? uncroppedStart : view.GetVisualElementPoint(PreferredLineSpan.Start.Line, PreferredLineSpan.Start.Character);
                var prefEnd = PreferredLineSpan.End == LineSpan.End ? uncroppedEnd : view.GetVisualElementPoint(PreferredLineSpan.End.Line, PreferredLineSpan.End.Character);
                preferredRect = CalculateRect(prefStart, prefEnd, roundedHeight, HasRightGap && PreferredLineSpan.End == MaxLineSpan.End ? 3 : 0);
            }

            Rect maxRect;
            if (LineSpan == MaxLineSpan)
                maxRect = safeRect;
            else {
                var maxStart = MaxLineSpan.Start == ElementLocation.LineSpan.Start ? uncroppedStart : view.GetVisualElementPoint(MaxLineSpan.Start.Line, MaxLineSpan.Start.Character);
                var maxEnd = MaxLineSpan.End == LineSpan.End ? uncroppedEnd : view.GetVisualElementPoint(MaxLineSpan.End.Line, MaxLineSpan.End.Character);
                // Unlike the other two rectangles, the maximum one takes the right gap whenever
                // HasRightGap is set.
                maxRect = CalculateRect(maxStart, maxEnd, roundedHeight, HasRightGap ? 3 : 0);
            }

            CalculateBorderRectangle(preferredRect, safeRect, maxRect, borderSize, iconWidth, out var border, out textRect, out isTextTrimmed, out isExpandedLeft, out isExpandedRight);

            SafeWidth = safeRect.Width + 1.5;

            // Only a drawn value stores the chosen text area as the limit, so DisplayValue is then
            // trimmed to fit the border.
            if (DrawValue) {
                maxTextWidth = textRect.Width;
                maxTextHeight = textRect.Height;
            }

            BorderRect = border;
            // Negative when the border sits left of the safe area; in the first three layout cases
            // it is -1 because the border starts one unit left of the safe rectangle.
            LeftExpansionOffset = border.Left - safeRect.Left;
        }

        /// <summary>
        /// Builds a new FormattedText on each call and always limits it to one line; a height limit
        /// of zero is not applied.
        /// </summary>
        FormattedText GetDisplayValue(bool useBorderConstraints) {
            var result = FormattableDisplayValue.ToFormattedText();
            if (useBorderConstraints) {
                result.MaxTextWidth = maxTextWidth;
                if (maxTextHeight > 0)
                    result.MaxTextHeight = maxTextHeight;
            }
            result.MaxLineCount = 1;
            return result;
        }

        Size MeasureDisplayValue() {
            if (!DrawValue)
                return new Size(0, 3);
            var displayedValue = GetDisplayValue(false);
            return new Size(displayedValue.WidthIncludingTrailingWhitespace, displayedValue.Height);
        }

        /// <summary>
        /// Uses only the X coordinate of the end point and clamps negative sizes to zero; for
        /// example start 100, end 102 and gap 3 give width -1, which becomes 0.
        /// </summary>
        Rect CalculateRect(Point startPoint, Point endPoint, double height, double rightGap) {
            var width = endPoint.X - startPoint.X - rightGap;
            return new Rect(startPoint, new Size(System.Math.Max(0, width), System.Math.Max(0, height)));
        }

        /// <summary>
        /// Tries each layout in turn and takes the first that fits. Suppose the preferred span is
        /// 50 wide and the safe span reaches 100 past the preferred left edge: a 40-wide label
        /// takes the first case, and an 80-wide label takes the second. The first three cases pin
        /// the border to the safe area. The next two leave the border empty so it is built from the
        /// chosen point and width. The last case crops the label to the maximum span.
        /// </summary>
        void CalculateBorderRectangle(Rect preferred, Rect safe, Rect max, Size borderSize, double iconWidth, out Rect borderRect, out Rect textRect, out bool cropped, out bool roundTopLeft, out bool roundTopRight) {
            cropped = false;
            roundTopLeft = false;
            roundTopRight = false;

            textRect = Rect.Empty;
            borderRect = Rect.Empty;

            Point border = default(Point);
            double width = 0;

            // Is width less than expected?
            if (borderSize.Width < preferred.Width) {
                borderRect = new Rect(new Point(safe.Location.X - 1d, safe.Location.Y), new Size(safe.Width + 1d, safe.Height));
                width = preferred.Width;
                border = preferred.TopLeft;
            }

            // Can we compress it?
            else if (borderSize.Width < safe.Right - preferred.Left) {
                borderRect = new Rect(new Point(safe.Location.X - 1d, safe.Location.Y), new Size(safe.Width + 1d, safe.Height));
                width = borderSize.Width;
                border = preferred.TopLeft;
            }
            // Can we line it up with the end?
            else if (borderSize.Width < safe.Width) {
                borderRect = new Rect(new Point(safe.Location.X - 1d, safe.Location.Y), new Size(safe.Width + 1d, safe.Height));
                width = borderSize.Width;
                border = new Point(safe.Left + safe.Width - width, safe.Top);
            }
            // Can we shift it to the right of the end?
            else if (borderSize.Width < max.Right - safe.Left) {
                width = borderSize.Width;
                border = safe.TopLeft;
            }
            // Is there room on the right to shift it left?
            else if (borderSize.Width < max.Width) {
                width = borderSize.Width;
                border = new Point(max.Left + max.Width - width, max.Top);
            }
            // No, use the entire max width
            else {
                // Nothing fits, so the label fills the maximum span and is marked as trimmed; this
                // becomes IsTextTrimmed.
                cropped = true;
                borderRect = new Rect(new Point(max.Location.X - 1d, max.Location.Y), new Size(max.Width + 1d, safe.Height));
                width = max.Width;
                border = max.TopLeft;
            }

            if (borderRect.IsEmpty)
                borderRect = new Rect(border.X - 1d, border.Y, width + 1d, safe.Height);

            // The text width leaves out one unit of border and the icon width, clamped at zero.
            if (textRect.IsEmpty)
                textRect = new Rect(border.X, border.Y, System.Math.Max(0, width - 1d - iconWidth), borderSize.Height);

            // The flags become IsExpandedRight and IsExpandedLeft; the left test allows the normal
            // one-unit inset before counting as expanded.
            roundTopRight = borderRect.Right > safe.Right;
            roundTopLeft = borderRect.Left < safe.Left - 1d;
        }

        public override void ExpandLeft() {
            // Moves the maximum start to column 1 on its line and clears the width limit, so the
            // next layout is not held to the old text area.
            MaxLineSpan = new LinePositionSpan(new LinePosition(MaxLineSpan.Start.Line, 1), new LinePosition(MaxLineSpan.End.Line, MaxLineSpan.End.Character));
            maxTextWidth = 0;
        }

        public override void ExpandLeft(int borderCharacter) {
            // Only widens: a border column at or right of the current start leaves the span alone,
            // but the width limit is cleared anyway.
            if (borderCharacter < MaxLineSpan.Start.Character)
                MaxLineSpan = new LinePositionSpan(new LinePosition(MaxLineSpan.Start.Line, borderCharacter), new LinePosition(MaxLineSpan.End.Line, MaxLineSpan.End.Character));
            maxTextWidth = 0;
        }

        public override void ExpandRight() {
            // Sets the maximum end to the fixed column 500 on its line.
            MaxLineSpan = new LinePositionSpan(new LinePosition(MaxLineSpan.Start.Line, MaxLineSpan.Start.Character), new LinePosition(MaxLineSpan.End.Line, 500));
            maxTextWidth = 0;
        }

        public override void ExpandRight(int borderCharacter) {
            // Only widens: a column at or left of the current end is ignored, but the width limit
            // is cleared either way.
            if (borderCharacter > MaxLineSpan.End.Character)
                MaxLineSpan = new LinePositionSpan(new LinePosition(MaxLineSpan.Start.Line, MaxLineSpan.Start.Character), new LinePosition(MaxLineSpan.End.Line, borderCharacter));
            maxTextWidth = 0;
        }

        public override void CreateRightGap() {
            if (!RequiresRightGap)
                return;
            HasRightGap = true;
        }

        public override void LockLeftIfNotFirst() {
            // Sets the flag whatever the position; IsLockedLeft reports it.
            isLockedLeft = true;
        }

        public override void LockRightIfNotLast() {
            isLockedRight = true;
        }

        public void Merge(ValueAdornmentRect other) {
            // Has effect only when the location supports merging, and it leaves MaxLineSpan
            // unchanged.
            var mergeableLocation = ElementLocation as IMergeableValueLocation;
            mergeableLocation?.Merge(other.ElementLocation);
        }

        public void ClearMergedValues() {
            var mergeableLocation = ElementLocation as IMergeableValueLocation;
            mergeableLocation?.ClearMergedLocations();
            // Restores MaxLineSpan from the location, discarding any widening done by the
            // ExpandLeft or ExpandRight methods.
            MaxLineSpan = ElementLocation.MaxLineSpan;
        }
    }
}
