using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_DebuggerVisualizer
{
    /// <summary>
    /// Paints the editor's background over the IDE's current-statement highlight on one row, so
    /// only the parts of the statement the visualizer shows keep it. Without hideCodeBackground
    /// the cover stops at the row's text height (the line's added space below stays as it is);
    /// widthOffset widens it to the right, over the column's edge.
    /// </summary>
    class HideVSYellowBackgroundViewAdornment : VisualObjectAdornment
    {
        readonly int _StartRow;
        readonly bool _HideCodeBackground;
        readonly int _WidthOffset;

        public HideVSYellowBackgroundViewAdornment(string feature, IElementFrame frame, int startRow, bool hideCodeBackground, int widthOffset)
            : base(feature, frame)
        {
            _StartRow = startRow;
            _HideCodeBackground = hideCodeBackground;
            _WidthOffset = widthOffset;
        }

        internal TextView View { get; set; }

        public override void Render(IDrawingSurface context, ElementFrameGeometry geometry)
        {
            if (View == null)
                return;
            Rect bounds = geometry.Bounds;
            double height = _HideCodeBackground ? bounds.Height : System.Math.Min(bounds.Height, View.TextLineHeight);
            Rect cover = new Rect(bounds.TopLeft, new Size(bounds.Width + _WidthOffset, height));
            Color color = Color.ConvertFrom(CodeRush.VSSettings.BackgroundColor);
            context.DrawRectangle(color, color, cover);
        }

        protected override void OnRemovedFromHolder(AdornmentsHolder holder)
        {
            UnregisterEvents();
            base.OnRemovedFromHolder(holder);
        }

        /// <summary>The view is let go: a removed adornment draws on no view.</summary>
        public void UnregisterEvents()
        {
            View = null;
        }
    }
}
