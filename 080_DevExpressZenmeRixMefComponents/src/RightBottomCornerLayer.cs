using System.Windows;
using System.Windows.Controls;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Margins;
using Microsoft.VisualStudio.Text.Editor;

namespace DevExpress.ZenmeRix.MefComponents
{
  /// <summary>
  /// Shows the "CR_RightBottomCorner" adornments in the square where the view's horizontal and
  /// vertical scroll bars meet. Every adornment counts as in view; its visual fills the corner.
  /// </summary>
  public class RightBottomCornerLayer : WPFLayerBase
  {
    public RightBottomCornerLayer(WpfTextViewExtensionManager manager) : base(manager)
    {
    }
    protected override IAdornmentVisualizer GetVisualizer()
    {
      if (View == null)
        return null;
      IWpfTextViewHost host = VisualStudioServices.GetTextViewHost(View);
      IWpfTextViewMargin corner = host == null ? null : host.GetTextViewMargin(PredefinedMarginNames.BottomRightCorner);
      return new CornerVisualizer(corner == null ? null : corner.VisualElement as Panel);
    }
    protected override bool IsInView(IWpfTextView view, TextViewAdornment adornment)
    {
      return true;
    }
    protected override void SetVisualLocation(IWpfTextView view, TextViewAdornment adornment, UIElement visual)
    {
    }
    public override string Name
    {
      get { return MarginConstants.STR_RightBottomCornerText; }
    }

    /// <summary>
    /// Puts the visuals on the corner margin's panel; without one nothing is shown.
    /// </summary>
    class CornerVisualizer : AdornmentVisualizerBase
    {
      readonly Panel _Corner;
      public CornerVisualizer(Panel corner)
      {
        _Corner = corner;
      }
      protected override bool AddVisual(UIElement visual)
      {
        if (_Corner == null)
          return false;
        _Corner.Children.Add(visual);
        return true;
      }
      protected override void RemoveVisual(UIElement visual)
      {
        if (_Corner != null)
          _Corner.Children.Remove(visual);
      }
    }
  }
}
