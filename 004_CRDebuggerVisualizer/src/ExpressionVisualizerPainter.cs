using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;
using CR_DebuggerVisualizer.Options;


namespace CR_DebuggerVisualizer {
  /// <summary>
  /// Responsible for drawing the visual parts of the expression visualizer, 
  /// currently it only draws a code background, the actual code and a repeated code (shadow copy). 
  /// It doesn't draw buttons or animation.
  /// </summary>
  class ExpressionVisualizerPainter {
    /// <summary>
    /// The colors are kept in properties so they can be read directly by the drawing surface as
    /// well as set from options.
    /// </summary>
    private readonly ColorProperty _CodeColorProperty;
    private readonly ColorProperty _CodeBackgroundColorProperty;
    private readonly ColorProperty _RepeatedCodeColorProperty;

    private Color CodeColor { get { return _CodeColorProperty.Value; } set { _CodeColorProperty.Value = value; } }
    private Color CodeBackgroundColor { get { return _CodeBackgroundColorProperty.Value; } set { _CodeBackgroundColorProperty.Value = value; } }
    public Color RepeatedCodeColor { get { return _RepeatedCodeColorProperty.Value; } set { _RepeatedCodeColorProperty.Value = value; } }

    public ColorProperty CodeColorProperty { get { return _CodeColorProperty; } }
    public ColorProperty CodeBackgroundColorProperty { get { return _CodeBackgroundColorProperty; } }
    public ColorProperty RepeatedCodeColorProperty { get { return _RepeatedCodeColorProperty; } }

    public ExpressionVisualizerPainter() {
      // Colors start as Color.Zero until ReloadColors is called with options.
      _CodeColorProperty = new ColorProperty(Color.Zero);
      _CodeBackgroundColorProperty = new ColorProperty(Color.Zero);
      _RepeatedCodeColorProperty = new ColorProperty(Color.Zero);
    }

    /// <summary>
    /// Draws the current statement code.
    /// </summary>
    /// <param name="context">Drawing context.</param>
    /// <param name="code">code under breakpoint</param>
    /// <param name="rectangle">Bounds to draw the code in.</param>
    public void DrawCurrentStatementCode(IDrawingSurface context, string code, Rect rectangle) {
      // The current statement uses the editor's own current statement colors and font, not the
      // add-in's options, so it looks like the debugger's highlight.
      Color lBackgroundColor = Color.ConvertFrom(CodeRush.VSSettings.CurrentStatement.BackgroundColor);
      Color lTextColor = Color.ConvertFrom(CodeRush.VSSettings.CurrentStatement.ForegroundColor);
      System.Drawing.Font lCurrentStatementFont = CodeRush.VSSettings.Font;

      // The background is drawn first so the text is painted over it.
      context.DrawRectangle(lBackgroundColor, lBackgroundColor, rectangle);
      context.DrawString(code, lCurrentStatementFont.Name, lCurrentStatementFont.Size, lTextColor, rectangle.TopLeft);

    }

    /// <summary>
    /// Draws visualized code.
    /// </summary>
    /// <param name="context">Drawing context.</param>
    /// <param name="code">code under breakpoint</param>
    /// <param name="rectangle">Bounds to draw the code in.</param>
    public void DrawExpressionVisualizerCode(IDrawingSurface context, string code, Rect rectangle) {
      System.Drawing.Font fTextFont = CodeRush.VSSettings.Font;
      // Uses the editor font with its style, in the configurable code color.
      context.DrawString(code, fTextFont.Name, fTextFont.Size, (DevExpress.ZenmeRix.Platform.Drawing.FontStyle)fTextFont.Style, CodeColorProperty, rectangle.TopLeft);
    }

    /// <summary>
    /// Draws visualized code background.
    /// </summary>
    /// <param name="context">Drawing context.</param>
    /// <param name="rectangle">Bounds to draw the background in.</param>
    public void DrawExpressionVisualizerCodeBackground(IDrawingSurface context, Rect rectangle) {
      context.DrawRectangle(CodeBackgroundColorProperty, CodeBackgroundColorProperty, rectangle);
    }

    /// <summary>
    /// Draws visualized code.
    /// </summary>
    /// <param name="context">Drawing context.</param>
    /// <param name="code">code under breakpoint</param>
    /// <param name="rectangle">Bounds to draw the code in.</param>
    public void DrawExpressionVisualizerRepeatedCode(IDrawingSurface context, string code, Rect rectangle) {
      System.Drawing.Font fTextFont = CodeRush.VSSettings.Font;
      // Same as the code text but in the repeated code color for the shadow copy.
      context.DrawString(code, fTextFont.Name, fTextFont.Size, (DevExpress.ZenmeRix.Platform.Drawing.FontStyle)fTextFont.Style, RepeatedCodeColorProperty, rectangle.TopLeft);
    }

    /// <summary>
    /// Must be called after options change; until then the painter keeps drawing with the previous
    /// colors.
    /// </summary>
    public void ReloadColors(IColorOptions options) {
      CodeColor = options.ExpressionVisualizerCodeColor;
      CodeBackgroundColor = options.ExpressionVisualizerCodeBackgroundColor;
      RepeatedCodeColor = options.ExpressionVisualizerRepeatedCodeColor;
    }
  }
}
