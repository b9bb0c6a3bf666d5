/*
 * Supplies a right margin part of size 15 in the container named CR_RightMarginContainer and
 * removes it on Close, before the base layer closes. Every adornment counts as in view, and
 * individual visuals are not positioned here. Zoom changes are ignored, while layout and holder
 * changes pass straight to the base class.
 */
using System.Windows;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.CodeRush.Core;
using Microsoft.VisualStudio.Text.Editor;

namespace DevExpress.ZenmeRix.MefComponents
{ 
  public class RightMarginLayer : MarginLayerBase
  {
    public RightMarginLayer(WpfTextViewExtensionManager manager) : base(manager)
    {
      // Runs after the base constructor has resolved the container; if no matching margin exists,
      // nothing is added.
      AddMarginPart(15);
    }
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
      // make no sense
    }
    protected override void OnLayoutChanged(object sender, TextViewLayoutChangedEventArgs e)
    {
      base.OnLayoutChanged(sender, e);
    }
    protected override void OnHolderChanged(object sender, NamedDataDictionaryChangedEventArgs<TextViewAdornment> args)
    {
      base.OnHolderChanged(sender, args);
    }
    protected override void OnZoomLevelChanged(object sender, ZoomLevelChangedEventArgs e)
    {
    }
    #region Public API
    public override string Name
    {
      get { return "CR_RightMargin"; }
    }
    public override string MarginsContainerName
    {
      get { return "CR_RightMarginContainer"; }
    }
    #endregion
  }
}
