using System.Windows;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Margins;
using DevExpress.CodeRush.Core;
using Microsoft.VisualStudio.Text.Editor;

namespace DevExpress.ZenmeRix.MefComponents
{
  /// <summary>
  /// Top margin part of the size its creator asks for. Like the bottom margin, every adornment
  /// counts as in view and is never repositioned, and zoom is ignored.
  /// </summary>
  public class TopMarginLayer : MarginLayerBase
  {
    public TopMarginLayer(WpfTextViewExtensionManager manager, int size) : base(manager)
    {
      AddMarginPart(size);
    }
    /// <summary>
    /// The part is removed from the container before the base close, while Margin still resolves.
    /// </summary>
    public override void Close()
    {
      RemoveMarginPart();
      base.Close();
    }
    protected override bool IsInView(IWpfTextView view, TextViewAdornment adornment)
    {
      return true;
    }
    protected override void SetVisualLocation(IWpfTextView view, TextViewAdornment adornment, UIElement visual)
    {
    }
    protected override void OnZoomLevelChanged(object sender, ZoomLevelChangedEventArgs e)
    {
    }
    public override string Name
    {
      get { return MarginConstants.STR_TopMarginName; }
    }
    public override string MarginsContainerName
    {
      get { return MarginConstants.STR_TopMarginContainerName; }
    }
  }
}
