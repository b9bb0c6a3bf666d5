/*
 * Paints the solution issue strip by passing a rectangle the size of the margin to each project
 * painter in SolutionPainter.ProjectPainters. Render places the size captured from the margin at
 * the geometry's start corner. PaintIssues gives each WpfProjectPainter the shared file width and
 * a flag that alternates from one project to the next.
 */
using System.Drawing;

using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Margins;


namespace CR_CodeIssueUI
{
    public class SolutionIssuesAdornment : VisualObjectAdornment
    {
        private Size _Size;
        private IComplexMarginPart _Margin;

        public SolutionIssuesAdornment(string feature, IElementFrame binding, IComplexMarginPart margin) : base(feature, binding)
        {
            _Margin = margin;
            int width = margin.Size.Width;
            int height = margin.Size.Height;
            _Size = new Size(width, height);
        }

        /// <summary>
        /// Returns when there is no painter list. Painters that are not WpfProjectPainter are
        /// skipped without flipping the flag, so the first, third and fifth WPF painters get false,
        /// and the second and fourth get true.
        /// </summary>
        private void PaintIssues(DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context, Rectangle rect)
        {
            if (SolutionPainter.ProjectPainters == null)
                return;

            double fileWidth = SolutionPainter.FileWidth;
            bool dim = false;
            foreach (ProjectPainter painter in SolutionPainter.ProjectPainters)
            {
                WpfProjectPainter wpfPainter = painter as WpfProjectPainter;
                if (wpfPainter != null)
                {
                    wpfPainter.Paint(context, rect, fileWidth, dim);
                    dim = !dim;
                }
            }
        }

        public override void Render(DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context)
        {
            DevExpress.ZenmeRix.Adornments.ElementFrameGeometry geometry = CalculateGeometry();
            geometry = geometry.ToLocation();
            if (context == null || geometry == null) return;
            DevExpress.ZenmeRix.Platform.Drawing.Rect drawRect = geometry.StartRect;

            Size size = _Size;
            // Fractional corner coordinates are truncated by the int casts, while the size comes
            // from the margin at construction.
            Rectangle viewRect = new Rectangle((int)drawRect.Left, (int)drawRect.Top, size.Width, size.Height);

            PaintIssues(context, viewRect);
        }
    }
}
