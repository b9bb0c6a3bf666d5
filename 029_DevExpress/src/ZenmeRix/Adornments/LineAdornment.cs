using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Adornments {
  /// <summary>
  /// A straight line from the start point to the end point of its binding, as AdornmentFactory
  /// makes it; its color is a bound property, blue at first.
  /// </summary>
  public class LineAdornment : VisualObjectAdornment {
    const string STR_Color = "Color";
    readonly ColorProperty _ColorProperty;

    public LineAdornment(IElementFrame binding)
      : base(binding) {
      _ColorProperty = (ColorProperty)RegisterProperty(STR_Color, new ColorProperty(Colors.Blue));
    }

    public override void Render(IDrawingSurface context, ElementFrameGeometry geometry) {
      context.DrawLine(_ColorProperty, geometry.StartPoint, geometry.EndPoint);
    }

    public Color Color {
      get { return _ColorProperty.Value; }
      set { _ColorProperty.Value = value; }
    }
  }
}
