/*
 * Anchors a link adornment to a text range given by two edit points and builds a CRLinkAdornment
 * for each view binding. CreateBinding asks the CodeRush binding manager for an edit-point binding
 * over the stored points, and returns null when there is no manager. NewAdornment creates the
 * drawn adornment and copies the four flags and eight colors into it when it runs. Flags and
 * colors set here reach the drawing only through that copy.
 */
using DevExpress.ZenmeRix.Adornments;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace ElmeLix  {
  public class DocumentLinkAdornment : TextDocumentAdornment {
    bool _IsActive;
    bool _InsideTextField;
    bool _IsEmpty;
    bool _IsEnabled;
    LinkBehaviour _LinkBehaviour;
    EditPoint _Start, _End;
    public DocumentLinkAdornment(string feature, EditPoint start, EditPoint end, LinkBehaviour linkBehaviour)
      : base(feature, new DocPoint(start.Line, 0, start.Offset, 0), new DocPoint(end.Line, 0, end.Offset, 0)) {
      _IsActive = false;
      _InsideTextField = false;
      _IsEmpty = false;
      _LinkBehaviour = linkBehaviour;
      _Start = start;
      _End = end;
    }
    protected override TextViewAdornment NewAdornment(string feature, IElementFrame binding) {
      // The behaviour is passed through unchanged and cannot be altered after construction.
      CRLinkAdornment result = new CRLinkAdornment(feature, binding, _LinkBehaviour);
      result.IsActive = _IsActive;
      result.InsideTextField = _InsideTextField;
      result.IsEmpty = _IsEmpty;
      result.IsEnabled = _IsEnabled;
      result.LinkColor = LinkColor;
      result.LinkFillColor = LinkFillColor;
      result.DisabledLinkColor = DisabledLinkColor;
      result.DisabledLinkFillColor = DisabledLinkFillColor;
      result.NavFieldColor = NavFieldColor;
      result.InactiveNavFieldAccentColor = InactiveNavFieldAccentColor;
      result.InactiveNavFieldMainColor = InactiveNavFieldMainColor;
      result.NavLinkColor = NavLinkColor;
      return result;
    }
    protected override IElementFrame CreateBinding(TextView view, DocPoint start, DocPoint end) {
      BindingManager manager = CodeRush.Adornments.BindingManager;
      return manager == null ? null : manager.CreateEditPointBinding(view, _Start, _End);
    }
    public bool IsActive { get { return _IsActive; } set { _IsActive = value; } }
    public bool InsideTextField { get { return _InsideTextField; } set { _InsideTextField = value; } }
    public bool IsEnabled { get { return _IsEnabled; } set { _IsEnabled = value; } }
    public bool IsEmpty { get { return _IsEmpty; } set { _IsEmpty = value; } }
    /// <summary>
    /// The keys are literals equal to the CRLinkAdornment name constants; LinkFillColor is stored
    /// under FillColor and LinkColor under PenColor.
    /// </summary>
    public Color NavFieldColor {
      get { return (Color)GetValue("NavFieldColor"); }
      set { SetValue("NavFieldColor", value); }
    }
    public Color InactiveNavFieldMainColor {
      get { return (Color)GetValue("InactiveNavFieldMainColor"); }
      set { SetValue("InactiveNavFieldMainColor", value); }
    }
    public Color InactiveNavFieldAccentColor {
      get { return (Color)GetValue("InactiveNavFieldAccentColor"); }
      set { SetValue("InactiveNavFieldAccentColor", value); }
    }
    public Color NavLinkColor {
      get { return (Color)GetValue("NavLinkColor"); }
      set { SetValue("NavLinkColor", value); }
    }
    public Color LinkFillColor {
      get { return (Color)GetValue("FillColor"); }
      set { SetValue("FillColor", value); }
    }
    public Color LinkColor {
      get { return (Color)GetValue("PenColor"); }
      set { SetValue("PenColor", value); }
    }
    public Color DisabledLinkColor {
      get { return (Color)GetValue("DisabledPenColor"); }
      set { SetValue("DisabledPenColor", value); }
    }
    public Color DisabledLinkFillColor {
      get { return (Color)GetValue("DisabledFillColor"); }
      set { SetValue("DisabledFillColor", value); }
    }
  }
}
