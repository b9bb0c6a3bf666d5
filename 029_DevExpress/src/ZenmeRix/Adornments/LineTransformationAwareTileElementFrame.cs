/*
 * Tile frame that, when IgnoreLineTransformation is set, fits its tile to the line's content area.
 * It trims the top and bottom spacing of the view's line transformation at the range's first line
 * before the base geometry runs. Both constructors set that flag.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Adornments
{
    [System.Obsolete("Use TileElementFrame instead.")]
    public class LineTransformationAwareTileElementFrame : TileElementFrame
    {
        private TextView _TextView;

        public LineTransformationAwareTileElementFrame(TextView textView, IElementFrame frame)
            : base(frame)
        {
            _TextView = textView;
            IgnoreLineTransformation = true;
        }

        public LineTransformationAwareTileElementFrame(TextView textView, SourceRange range)
            : base(textView, range)
        {
            _TextView = textView;
            IgnoreLineTransformation = true;
        }

        public TextView TextView
        {
            get { return _TextView; }
        }

        // IgnoreLineTransformation=false =>
        // when change default line height to smaller then tile height
        // decorators does't painted
        public bool IgnoreLineTransformation { get; set; }

        /// <summary>
        /// Falls back to the base geometry when the flag is off, the range is empty, there is no
        /// view or geometry, or the line has no transformation. For example, bounds at Y 100 with
        /// height 30, TopSpace 6 and BottomSpace 4 give Y 106 and height 20.
        /// </summary>
        public override ElementFrameGeometry CalculateTileGeometry(ElementFrameGeometry frameGeometry)
        {
            if (!IgnoreLineTransformation || Range.IsEmpty || TextView == null || frameGeometry == null)
                return base.CalculateTileGeometry(frameGeometry);

            LineTransformation transform = TextView.GetLineTransformation(Range.Start.Line);
            if (transform.IsEmpty)
                return base.CalculateTileGeometry(frameGeometry);

            Rect topLineRect = frameGeometry.Bounds;
            double y = topLineRect.Y + transform.TopSpace;
            double height = topLineRect.Height - transform.TopSpace - transform.BottomSpace;
            Point topLocation = new Point(topLineRect.X, y);
            Rect bounds = new Rect(topLocation, new Size(topLineRect.Width, height));

            return base.CalculateTileGeometry(
                new ElementFrameGeometry(topLocation, bounds, bounds.BottomRight, bounds));
        }

        public override void CleanUp()
        {
            // The view reference is dropped before the base cleanup, after which
            // CalculateTileGeometry uses the base geometry.
            _TextView = null;
            base.CleanUp();
        }
    }
}
