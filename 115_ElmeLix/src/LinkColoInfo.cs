/*
 * Holds the colors for links and navigation fields and reports changes through the Changed event.
 * BeginUpdate and EndUpdate batch several changes into one notification. The two inactive nav
 * field colors are derived from NavFieldColor and the editor background and cannot be set
 * directly.
 */
using System;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Platform;
using DevExpress.CodeRush.Core;

namespace ElmeLix {
  public enum LinkBehaviour { UsualLink, NavLink, NavField }
  enum CheckActiveResult { ActiveStateChanged, ActiveStateNotChanged }
  class LinkColorInfo {
    Color _NavFieldColor,
          _InactiveNavFieldMainColor,
          _InactiveNavFieldAccentColor,
          _NavLinkColor,
          _LinkFillColor,
          _LinkColor,
          _DisabledLinkFillColor,
          _DisabledLinkColor;
    /// <summary>
    /// Nothing is raised while any update is open or when there are no subscribers.
    /// </summary>
    protected void OnChanged() {
      if (Updating || Changed == null)
        return;
      Changed(this, new EventArgs());
    }
    int _UpdateCount;
    public void BeginUpdate() {
      _UpdateCount++;
    }
    /// <summary>
    /// The count never goes below zero, so an EndUpdate with no matching BeginUpdate still raises
    /// Changed.
    /// </summary>
    public void EndUpdate() {
      if (_UpdateCount > 0)
        _UpdateCount--;
      if (_UpdateCount == 0)
        OnChanged();
    }
    public event EventHandler Changed;
    protected bool Updating { get { return _UpdateCount > 0; } }
    /// <summary>
    /// The constructor sets fields directly without raising Changed, and computes the derived
    /// colors last because they depend on _NavFieldColor.
    /// </summary>
    public LinkColorInfo() {
      _NavFieldColor = Color.FromRgb(255, 0, 166);
      _NavLinkColor = Color.FromRgb(0, 217, 152);
      _LinkFillColor = Color.FromArgb(37, 79, 255, 185);
      _LinkColor = Color.FromRgb(0, 217, 152);
      _DisabledLinkColor = Colors.Gray;
      _DisabledLinkFillColor = Color.FromArgb(37, Colors.LightGray);
      RecalculateColors();
    }
    /// <summary>
    /// The main color is NavFieldColor blended with the editor background, and the accent blends
    /// that result with the background again. PlatformEngine converts between the platform Color
    /// type and System.Drawing.Color. The background is read only here, so a later background
    /// change applies only when NavFieldColor is set again.
    /// </summary>
    void RecalculateColors() {
      System.Drawing.Color ColorWindow = CodeRush.VSSettings.BackgroundColor;
      _InactiveNavFieldMainColor = (Color)PlatformEngine.Convert<System.Drawing.Color>(CodeRush.Color.Blend(PlatformEngine.ConvertBack<System.Drawing.Color>(_NavFieldColor), ColorWindow));
      _InactiveNavFieldAccentColor = (Color)PlatformEngine.Convert<System.Drawing.Color>(CodeRush.Color.Blend(PlatformEngine.ConvertBack<System.Drawing.Color>(_InactiveNavFieldMainColor), ColorWindow));
    }
    /// <summary>
    /// The derived colors are recalculated before Changed is raised, so subscribers see them
    /// already updated.
    /// </summary>
    public Color NavFieldColor { get { return _NavFieldColor; } set { _NavFieldColor = value; RecalculateColors(); OnChanged(); } }
    public Color InactiveNavFieldMainColor { get { return _InactiveNavFieldMainColor; } }
    public Color InactiveNavFieldAccentColor { get { return _InactiveNavFieldAccentColor; } }
    public Color NavLinkColor { get { return _NavLinkColor; } set { _NavLinkColor = value; OnChanged(); } }
    public Color LinkFillColor { get { return _LinkFillColor; } set { _LinkFillColor = value; OnChanged(); } }
    public Color LinkColor { get { return _LinkColor; } set { _LinkColor = value; OnChanged(); } }
    public Color DisabledLinkColor { get { return _DisabledLinkColor; } set { _DisabledLinkColor = value; OnChanged(); } }
    public Color DisabledLinkFillColor { get { return _DisabledLinkFillColor; } set { _DisabledLinkFillColor = value; OnChanged(); } }
  }
}
