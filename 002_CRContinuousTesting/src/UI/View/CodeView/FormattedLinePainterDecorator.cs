/*
 * A base for painters that wrap another painter: position, context, transform and background all
 * read and write through to the wrapped painter, and the lifecycle and span-drawing calls are
 * forwarded. RenderLine is inherited unchanged and runs on the decorator, so its cursor updates
 * land in the wrapped painter while its span drawing goes through the virtual RenderFormattedText,
 * which subclasses can intercept. The owner is taken from the wrapped painter.
 */
#region using
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
#endregion using
namespace CR_ContinuousTesting.UI.View.CodeView {
    public abstract class FormattedLinePainterDecorator : FormattedLinePainter {
        #region Fields and Properties
        public IFormattedLinePainter DecoratedPainter { get; private set; }
        public override double StartY { get { return DecoratedPainter.StartY; } set { DecoratedPainter.StartY = value; } }
        public override double StartX { get { return DecoratedPainter.StartX; } set { DecoratedPainter.StartX = value; } }
        public override DrawingContext Context { get { return DecoratedPainter.Context; } }
        public override Transform RenderTransform { get { return DecoratedPainter.RenderTransform; } set { DecoratedPainter.RenderTransform = value; } }
        public override Brush Background { get { return DecoratedPainter.Background; } set { DecoratedPainter.Background = value; } }
        #endregion Fields and Properties

        #region Constructors
        /// <summary>
        /// The wrapped painter must already exist, since its Owner feeds the base constructor.
        /// </summary>
        public FormattedLinePainterDecorator(IFormattedLinePainter painterForDecorate)
            : base(painterForDecorate.Owner) {
            this.DecoratedPainter = painterForDecorate;
        }
        #endregion Constructors

        #region Methods
        public override void BeforeRender(DrawingContext context) {
            DecoratedPainter.BeforeRender(context);
        }
        public override void RenderFormattedText(FormattedTextSpan text, Point point, IFormattedLine line) {
            DecoratedPainter.RenderFormattedText(text, point, line);
        }
        public override void AfterRender() {
            DecoratedPainter.AfterRender();
        }
        #endregion Methods
    }
}
