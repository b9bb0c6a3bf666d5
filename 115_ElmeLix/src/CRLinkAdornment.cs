/*
 * Draws the marker for one bound identifier in the editor. The link behaviour given at
 * construction and the active, enabled, empty and inside-text-field flags decide how it looks.
 * Render computes the frame geometry, converts it with ToLocation and passes it to one renderer,
 * and that renderer picks its colors from the registered color properties. Each of the eight
 * colors is a named ColorProperty with a white default, read and written by name through GetValue
 * and SetValue.
 */
using DevExpress.ZenmeRix.Platform.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Adornments;

namespace ElmeLix {
  // adornment that underlines identifer (for nav fields it draw color hints and "glows to letters")
  public class CRLinkAdornment : VisualObjectAdornment {
    /// <summary>
    /// These names are the keys for registering each ColorProperty and for looking up its value in
    /// the Color accessors below, so renaming one moves where that color is stored.
    /// </summary>
    public const string NavFieldColorPropertyName = "NavFieldColor";
    public const string InactiveNavFieldMainColorPropertyName = "InactiveNavFieldMainColor";
    public const string InactiveNavFieldAccentColorPropertyName = "InactiveNavFieldAccentColor";
    public const string NavLinkColorPropertyName = "NavLinkColor";
    public const string LinkFillColorPropertyName = "FillColor";
    public const string LinkColorPropertyName = "PenColor";
    public const string DisabledLinkFillColorPropertyName = "DisabledFillColor";
    public const string DisabledLinkColorPropertyName = "DisabledPenColor";

    /// <summary>
    /// These handles come from RegisterProperty through an "as" cast, so a field is null if a
    /// registration returns something other than a ColorProperty.
    /// </summary>
    public ColorProperty LinkFillColorProperty;
    public ColorProperty LinkColorProperty;
    public ColorProperty DisabledLinkFillColorProperty;
    public ColorProperty DisabledLinkColorProperty;
    public ColorProperty NavFieldColorProperty;
    public ColorProperty InactiveNavFieldMainColorProperty;
    public ColorProperty InactiveNavFieldAccentColorProperty;
    public ColorProperty NavLinkColorProperty;
    bool _IsActive;
    /// <summary>
    /// The constructor never sets this, so it starts false and every renderer uses the disabled
    /// colors until IsEnabled is set to true.
    /// </summary>
    bool _IsEnabled;
    bool _InsideTextField; //if this adornment is inside text field when it returns true. In this case we don't need to draw anything
    bool _IsEmpty;
    /// <summary>
    /// This is fixed for the object's lifetime and picks the renderer in Render; UsualLink and any
    /// other value fall through to RenderLink.
    /// </summary>
    LinkBehaviour _LinkBehaviour;
    public CRLinkAdornment(IElementFrame binding, LinkBehaviour linkBehaviour)
      : this("", binding, linkBehaviour) {
    }
    public CRLinkAdornment(string feature, IElementFrame binding, LinkBehaviour linkBehaviour)
      : base(feature, binding) {
      _IsActive = false;
      _InsideTextField = false;
      _IsEmpty = false;
      _LinkBehaviour = linkBehaviour;
      // Registration runs in the constructor so the ColorProperty fields and named values exist
      // before any Color accessor or Render call uses them.
      RegisterColorProperties();
    }

    void RegisterColorProperties() {
      NavFieldColorProperty = RegisterProperty(NavFieldColorPropertyName, new ColorProperty(Colors.White)) as ColorProperty;
      InactiveNavFieldMainColorProperty = RegisterProperty(InactiveNavFieldMainColorPropertyName, new ColorProperty(Colors.White)) as ColorProperty;
      InactiveNavFieldAccentColorProperty = RegisterProperty(InactiveNavFieldAccentColorPropertyName, new ColorProperty(Colors.White)) as ColorProperty;
      NavLinkColorProperty = RegisterProperty(NavLinkColorPropertyName, new ColorProperty(Colors.White)) as ColorProperty;
      LinkFillColorProperty = RegisterProperty(LinkFillColorPropertyName, new ColorProperty(Colors.White)) as ColorProperty;
      LinkColorProperty = RegisterProperty(LinkColorPropertyName, new ColorProperty(Colors.White)) as ColorProperty;
      DisabledLinkFillColorProperty = RegisterProperty(DisabledLinkFillColorPropertyName, new ColorProperty(Colors.White)) as ColorProperty;
      DisabledLinkColorProperty = RegisterProperty(DisabledLinkColorPropertyName, new ColorProperty(Colors.White)) as ColorProperty;
    }

    /// <summary>
    /// Outlines the four-sided shape from the start rectangle's top-left to the end rectangle's
    /// top-left, then down both left edges by each rectangle's height. It passes a fully
    /// transparent color alongside the given one, and the end rectangle's right edge is not used.
    /// </summary>
    void DrawRect(IDrawingSurface context, ColorProperty color, ElementFrameGeometry geometry) {
      Rect startRect = geometry.StartRect;
      Rect endRect = geometry.EndRect;
      var colorTransparent = Color.FromArgb(0, 0, 0, 0);
      context.DrawPolygon(colorTransparent, color, new Point[]
      {
          startRect.TopLeft,
          endRect.TopLeft,
          new Point(endRect.TopLeft.X, endRect.TopLeft.Y + endRect.Height),
          new Point(startRect.TopLeft.X, startRect.TopLeft.Y + startRect.Height)
      });
    }
    /// <summary>
    /// Draws an I-beam for an identifier with no text. The vertical stroke sits midway between the
    /// two left edges, from one pixel below the start top to one pixel above the end bottom, with
    /// two-pixel ticks either side at each end. Example: left edges at X 10 and 20 give a stroke at
    /// X 15 and ticks over 13–14 and 16–17.
    /// </summary>
    void PaintEmptyIdentifier(IDrawingSurface context, ElementFrameGeometry geometry) {
      Rect startRect = geometry.StartRect;
      Rect endRect = geometry.EndRect;
      Point startMiddle = new Point((startRect.Location.X + endRect.Location.X) / 2, startRect.Location.Y);
      Point endMiddle = new Point((startRect.Location.X + endRect.Location.X) / 2, endRect.BottomRight.Y);
      ColorProperty color = LinkColorProperty;
      if (!_IsEnabled)
        color = DisabledLinkColorProperty;
      context.DrawLine(color, new Point(startMiddle.X, startMiddle.Y + 1), new Point(endMiddle.X, endMiddle.Y - 1));
      context.DrawLine(color, new Point(startMiddle.X - 2, startMiddle.Y), new Point(startMiddle.X - 1, startMiddle.Y));
      context.DrawLine(color, new Point(startMiddle.X + 1, startMiddle.Y), new Point(startMiddle.X + 2, startMiddle.Y));

      context.DrawLine(color, new Point(endMiddle.X - 2, endMiddle.Y), new Point(endMiddle.X - 1, endMiddle.Y));
      context.DrawLine(color, new Point(endMiddle.X + 1, endMiddle.Y), new Point(endMiddle.X + 2, endMiddle.Y));
    }

    /// <summary>
    /// Computes its own geometry instead of taking it as an argument.
    /// </summary>
    void RenderSelection(IDrawingSurface context, ColorProperty color) {
      ElementFrameGeometry geometry = CalculateGeometry();
      geometry = geometry.ToLocation();
      DrawRect(context, color, geometry);
    }
    /// <summary>
    /// An inactive field gets a three-line band at the bottom of the start rectangle, and an active
    /// field gets the glowing underline. When disabled, every stroke keeps
    /// DisabledLinkColorProperty because the color is only replaced while _IsEnabled is true.
    /// </summary>
    void RenderNavField(IDrawingSurface context, ElementFrameGeometry geometry) {
      Rect startRect = geometry.StartRect;
      Rect endRect = geometry.EndRect;
      double X1 = startRect.Left;
      double X2 = endRect.Left;
      double Y = startRect.Top + startRect.Height;
      ColorProperty color = DisabledLinkColorProperty;
      if (!_IsActive) {
        if (_IsEnabled) color = InactiveNavFieldAccentColorProperty;
        // Only the first stroke spans the full width; the other three are one pixel shorter at
        // each end. Example: X1 10, X2 50 and Y 20 give accent 10–50 at Y 20, main 11–49 at Y 20,
        // then accent 11–49 at Y 19 and Y 21.
        context.DrawLine(color, new Point(X1, Y), new Point(X2, Y));
        X1++;
        X2--;
        if (_IsEnabled) color = InactiveNavFieldMainColorProperty;
        context.DrawLine(color, new Point(X1, Y), new Point(X2, Y));
        Y--;
        if (_IsEnabled) color = InactiveNavFieldAccentColorProperty;
        context.DrawLine(color, new Point(X1, Y), new Point(X2, Y));
        Y += 2;
        if (_IsEnabled) color = InactiveNavFieldAccentColorProperty;
        context.DrawLine(color, new Point(X1, Y), new Point(X2, Y));
      }
      else {
        if (_IsEnabled) color = NavFieldColorProperty;
        GlowingUnderline.Paint(context, color, geometry);
      }
    }
    /// <summary>
    /// Both states use the same color; only the extra false argument to GlowingUnderline.Paint
    /// marks the inactive case.
    /// </summary>
    void RenderNavLink(IDrawingSurface context, ElementFrameGeometry geometry) {
      ColorProperty color = DisabledLinkColorProperty;
      if (_IsEnabled) color = NavLinkColorProperty;
      if (_IsActive)
        GlowingUnderline.Paint(context, color, geometry);
      else
        GlowingUnderline.Paint(context, color, geometry, false);
    }
    void RenderLink(IDrawingSurface context, ElementFrameGeometry geometry) {
      Rect startRect = geometry.StartRect;
      Rect endRect = geometry.EndRect;

      // The width is the distance between the two left edges, and the height runs from the start
      // top to the end bottom, so a span over several lines gets one box covering all of them.
      Rect wholeRect = new Rect(startRect.TopLeft, new Size(endRect.Left - startRect.Left, (endRect.TopLeft.Y + endRect.Height) - startRect.TopLeft.Y));
      ColorProperty color = DisabledLinkColorProperty;
      if (_IsEnabled) color = LinkColorProperty;
      ColorProperty fillColor = DisabledLinkFillColorProperty;
      if (_IsEnabled) fillColor = LinkFillColorProperty;
      // The focused painter takes only the pen color, so the fill color matters only when
      // unfocused.
      if (_IsActive) {
        DevExpress.CodeRush.PlugInCore.TextHighlighter.PaintFocused(context, wholeRect, color);
      }
      else {
        DevExpress.CodeRush.PlugInCore.TextHighlighter.PaintUnfocused(context, wholeRect, color, fillColor);
      }
    }
    public override void Render(IDrawingSurface context) {
      ElementFrameGeometry frameGeometry = CalculateGeometry();
      frameGeometry = frameGeometry.ToLocation();
      // Inside a text field nothing is drawn, whatever the other flags say.
      if (_InsideTextField) return;

      // An empty identifier always gets the I-beam, whatever the link behaviour.
      if (!_IsEmpty) {
        switch (_LinkBehaviour) {
          case LinkBehaviour.NavLink: RenderNavLink(context, frameGeometry); break;
          case LinkBehaviour.NavField: RenderNavField(context, frameGeometry); break;
          default: RenderLink(context, frameGeometry); break;
        }
      }
      else
        PaintEmptyIdentifier(context, frameGeometry);
    }
    public override bool CheckLineTransformation { get { return true; } }
    public bool IsActive { get { return _IsActive; } set { _IsActive = value; } }
    public bool InsideTextField { get { return _InsideTextField; } set { _InsideTextField = value; } }
    public bool IsEmpty { get { return _IsEmpty; } set { _IsEmpty = value; } }
    public bool IsEnabled { get { return _IsEnabled; } set { _IsEnabled = value; } }
    /// <summary>
    /// Each accessor goes through the named value store, not the ColorProperty field, and the
    /// getter casts the stored object to Color.
    /// </summary>
    public Color NavFieldColor {
      get { return (Color)GetValue(NavFieldColorPropertyName); }
      set { SetValue(NavFieldColorPropertyName, value); }
    }
    public Color InactiveNavFieldMainColor {
      get { return (Color)GetValue(InactiveNavFieldMainColorPropertyName); }
      set { SetValue(InactiveNavFieldMainColorPropertyName, value); }
    }
    public Color InactiveNavFieldAccentColor {
      get { return (Color)GetValue(InactiveNavFieldAccentColorPropertyName); }
      set { SetValue(InactiveNavFieldAccentColorPropertyName, value); }
    }
    public Color NavLinkColor {
      get { return (Color)GetValue(NavLinkColorPropertyName); }
      set { SetValue(NavLinkColorPropertyName, value); }
    }
    public Color LinkFillColor {
      get { return (Color)GetValue(LinkFillColorPropertyName); }
      set { SetValue(LinkFillColorPropertyName, value); }
    }
    public Color LinkColor {
      get { return (Color)GetValue(LinkColorPropertyName); }
      set { SetValue(LinkColorPropertyName, value); }
    }
    public Color DisabledLinkFillColor {
      get { return (Color)GetValue(DisabledLinkFillColorPropertyName); }
      set { SetValue(DisabledLinkFillColorPropertyName, value); }
    }
    public Color DisabledLinkColor {
      get { return (Color)GetValue(DisabledLinkColorPropertyName); }
      set { SetValue(DisabledLinkColorPropertyName, value); }
    }
  }
}
