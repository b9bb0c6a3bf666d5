/*
 * Shows the value of an expression whose evaluation threw an exception. A new
 * ExceptionThrownValuePainter is passed to the base class, and this class reads it back through a
 * typed property. It registers the painter's background and glyph colours under fixed names and
 * draws inside the border rect that Location computes for View. The result's value text appears as
 * a tooltip only while the mouse is over the adornment.
 */
#region Using Directives
using DevExpress.ZenmeRix.Adornments;
#endregion

namespace CR_DebuggerVisualizer {
  internal class ExceptionThrownValueViewAdornment : ExpressionValueViewAdornment {
    private const string BackgroundColorPropertyName = "BackgroundColor";
    private const string GlyphColorPropertyName = "GlyphColor";

    private readonly IExpressionResult _ExpressionResult;

    /// <summary>
    /// The cast relies on the painter given to the base constructor being an
    /// ExceptionThrownValuePainter, which this class's constructor guarantees.
    /// </summary>
    private ExceptionThrownValuePainter Painter { get { return (ExceptionThrownValuePainter)base.Painter; } }

    public ExceptionThrownValueViewAdornment(string feature, IElementFrame frame, ValueAdornmentRect location, IExpressionResult expressionResult, ExpressionTreeNodeState state)
      : base(feature, frame, new ExceptionThrownValuePainter(), location, state) {

      _ExpressionResult = expressionResult;

      RegisterProperties();
    }

    private void RegisterProperties() {
      RegisterProperty(BackgroundColorPropertyName, Painter.BackgroundColorProperty);
      RegisterProperty(GlyphColorPropertyName, Painter.GlyphColorProperty);
    }

    public override void Render(DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context, ElementFrameGeometry geometry) {
      Painter.DrawExceptionThrownValue(context, Location.CalculateBorderRect(View), Location.DrawValue);
    }

    protected override string GetTooltipText() {
      // A null result means no tooltip, so one appears only while MouseOver is true.
      return MouseOver ? _ExpressionResult.Value : null;
    }
  }
}
