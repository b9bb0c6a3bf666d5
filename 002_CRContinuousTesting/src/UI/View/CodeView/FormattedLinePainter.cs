#region using
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
#endregion using
namespace CR_ContinuousTesting.UI.View.CodeView {
    using System.Windows.Media.TextFormatting;

    /// <summary>
    /// Draws formatted lines top to bottom onto a DrawingContext. BeforeRender must run first: it
    /// resets the cursor, stores the context, settles the background and fills the owner's area
    /// with it. Each RenderLine then draws the line's own background only when it differs from the
    /// painter's, draws its spans left to right, and advances StartY by the line height whether or
    /// not the line was visible. A span's background box is drawn only when it is neither the
    /// painter background nor transparent.
    /// </summary>
    public class FormattedLinePainter : IFormattedLinePainter {
        #region Fields and Properties
        /// <summary>
        /// The string form of Background, taken in BeforeRender so each span's background can be
        /// compared against it.
        /// </summary>
        string strBackground;
        public virtual Control Owner { get; protected set; }

        public virtual double StartY { get; set; }
        public virtual double StartX { get; set; }
        public virtual DrawingContext Context { get; protected set; }
        public virtual Transform RenderTransform { get; set; }
        public virtual System.Windows.Media.Brush Background { get; set; }
        #endregion Fields and Properties

        #region Constructors
        public FormattedLinePainter(Control owner) {
            this.Owner = owner;
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// A line counts as visible when its top edge or its bottom edge lies in [0, owner height).
        /// Example: with height 100, StartY 90 or StartY -10 with line height 20 both pass.
        /// </summary>
        public bool FallsWithinRenderBoundaries(IFormattedLine line) {
            double bottom = Owner.RenderSize.Height;
            if(StartY >= 0 && StartY < bottom)
                return true;

            double otherBot = StartY + line.Height;
            if(otherBot >= 0 && otherBot < bottom)
                return true;

            return false;
        }
        /// <summary>
        /// Per-span check: the span's box at point must overlap the owner's render rectangle.
        /// </summary>
        public bool FallsWithinRenderBoundaries(Point point, FormattedTextSpan span) {
            Rect rect1 = new Rect(Owner.RenderSize);
            Rect rect2 = new Rect(point, new Size(span.WidthIncludingTrailingWhitespace, span.Height));
            return rect1.IntersectsWith(rect2);
        }
        public virtual void BeforeRender(DrawingContext context) {
            this.StartY = 0.0;
            this.StartX = 0.0;
            this.Context = context;
            // Once set, the background is kept for later renders, so a later change in the parent
            // background is not picked up.
            this.Background = this.Background ?? Owner.GetParentBackground();
            this.strBackground = this.Background.ToString();
            this.RenderTransform = Transform.Identity;

            context.DrawRectangle(
                Background,
                new Pen(Brushes.Transparent, 0), new Rect(0, 0, Owner.RenderSize.Width, Owner.RenderSize.Height));
        }
        public virtual void RenderFormattedText(FormattedTextSpan text, Point point, IFormattedLine line) {
            Brush back = text.Properties.BackgroundBrush;
            if(back.EqualTo(strBackground) || back.IsTransparent()) {
                Context.DrawText(text, point);
                return;
            }
            Context.DrawRectangle(
                 back,
                 new Pen(back, 1.0),
                 new Rect(point, text.Size));
            Context.DrawText(text, point);
        }
        /// <summary>
        /// startX is a local copy, so StartX stays at the line start and each line begins at the
        /// same left edge.
        /// </summary>
        public virtual void RenderLine(IFormattedLine line) {
            double startX = StartX;
            if(FallsWithinRenderBoundaries(line)) {
                if(!line.Background.EqualTo(this.Background)) {
                    Context.DrawRectangle(
                        line.Background,
                        new Pen(Brushes.Transparent, 0), new Rect(0, StartY, Owner.RenderSize.Width, line.Height));
                }
                foreach(FormattedTextSpan text in line.FormattedText) {
                    Point point = new Point(startX, StartY);
                    if(FallsWithinRenderBoundaries(point, text)) {
                        RenderFormattedText(text, point, line);
                    }
                    // Advances by the width including trailing whitespace, which keeps the spans
                    // after a space aligned.
                    startX += text.WidthIncludingTrailingWhitespace;
                }
            }
            StartY += line.Height;
        }
        public virtual void AfterRender() {
            Context = null;
        }
        #endregion Methods
    }
}
