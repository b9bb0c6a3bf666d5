using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Adornments {
  /// <summary>
  /// An adornment painted over code: it has a fill and an outline color, bound as properties, and
  /// hands its painters the frame information of the view it is bound to.
  /// </summary>
  public abstract class CodeViewAdornment : VisualObjectAdornment {
    const string STR_FillColor = "FillColor";
    const string STR_OutlineColor = "OutlineColor";
    readonly ColorProperty _FillColorProperty;
    readonly ColorProperty _OutlineColorProperty;

    protected CodeViewAdornment(IElementFrame binding)
      : this(string.Empty, binding) {
    }
    protected CodeViewAdornment(string feature, IElementFrame binding)
      : base(feature, binding) {
      _FillColorProperty = (ColorProperty)RegisterProperty(STR_FillColor, new ColorProperty(Color.Zero));
      _OutlineColorProperty = (ColorProperty)RegisterProperty(STR_OutlineColor, new ColorProperty(Color.Zero));
    }

    /// <summary>
    /// The view frame the adornment is bound to (a tile's base frame when bound to a tile), with
    /// its geometry as it is now.
    /// </summary>
    protected ViewElementFrameInfo GetViewElementFrameInfo() {
      IViewElementFrame frame = Binding as IViewElementFrame;
      if (frame == null && Binding != null)
        frame = Binding.GetBaseFrame() as IViewElementFrame;
      if (frame == null)
        return null;
      return new ViewElementFrameInfo(frame);
    }

    public ColorProperty FillColorProperty {
      get { return _FillColorProperty; }
    }
    public ColorProperty OutlineColorProperty {
      get { return _OutlineColorProperty; }
    }
    public Color FillColor {
      get { return _FillColorProperty.Value; }
      set { _FillColorProperty.Value = value; }
    }
    public Color OutlineColor {
      get { return _OutlineColorProperty.Value; }
      set { _OutlineColorProperty.Value = value; }
    }
  }
}
