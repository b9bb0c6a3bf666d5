/*
 * View adornment for an expression that has not been evaluated. It draws through an
 * UnevaluatedValuePainter created in the constructor and registers that painter's arrow color and
 * opacity as named properties. A left click asks the shared expression engine to evaluate the
 * location as a manual refresh, and while the mouse hovers a tooltip invites that click.
 */
namespace CR_DebuggerVisualizer {
    using Property = DevExpress.ZenmeRix.Platform.Drawing.Property;
    using DevExpress.ZenmeRix.Platform.Drawing;

    using DevExpress.CodeRush.Core;
    using DevExpress.ZenmeRix.Adornments;
    using System.Windows.Forms;

    class RefreshExpressionValueViewAdornment: ExpressionValueViewAdornment {
        const string ArrowColorPropertyName = "ArrowColor";
        const string ArrowOpacityPropertyName = "ArrowOpacity";

        UnevaluatedValuePainter Painter {
            // Narrows the base painter to the type this class passes to its base constructor.
            get { return (UnevaluatedValuePainter)base.Painter; }
        }

        public RefreshExpressionValueViewAdornment(string feature, IElementFrame frame, ValueAdornmentRect location, ExpressionTreeNodeState state)
            : base(feature, frame, new UnevaluatedValuePainter(), location, state) {

            RegisterProperties();
        }
        void RegisterProperties() {
            RegisterProperty(ArrowColorPropertyName, Painter.ArrowColorProperty);
            RegisterProperty(ArrowOpacityPropertyName, Painter.ArrowOpacityProperty);
        }
        public override void Render(DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context, ElementFrameGeometry geometry) {
            // The position comes from the location's border rectangle for the current view, and
            // the location's draw value is passed to the painter.
            Painter.DrawUnevaluatedValue(context, Location.CalculateBorderRect(View), Location.DrawValue);
        }
        public override void OnMouseDown(EditorMouseEventArgs ea) {
            if((ea.Button & MouseButtons.Left) == MouseButtons.Left) {
                DebuggerVisualizerPlugIn.ExpressionVisualizerEngine.Evaluate((IElementLocation)Location.ElementLocation, EvaluateExpressionReason.ManualRefresh);
                // After evaluation is requested, the event is marked cancelled and the base
                // handler is skipped; other buttons fall through to the base handler.
                ea.Cancel = true;
                return;
            }
            base.OnMouseDown(ea);
        }
        protected override string GetTooltipText() {
            // Outside hover no text is returned, so no tooltip is offered.
            if(MouseOver)
                return "Click this button to evaluate value";
            return null;
        }

    }
}
