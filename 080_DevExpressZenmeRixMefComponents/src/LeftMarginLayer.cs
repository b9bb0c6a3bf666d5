/*
 * Hosts a left margin part of size 4 in CR_LeftMarginContainer and places each adornment's visual
 * at the bounds of its computed geometry. On a layout change it translates the margin to follow
 * the view. Right after a zoom, OnZoomLevelChanged puts the zoom's scale transform on the
 * container and raises a flag, so the next layout change skips exactly one translation.
 */
using System.Windows;
using System.Windows.Media;
using Microsoft.VisualStudio.Text.Editor;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using Microsoft.VisualStudio.Text.Tagging;
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.MefComponents
{
  public class LeftMarginLayer : MarginLayerBase
  {
    bool SkipTranslationAfterZoom;

    public LeftMarginLayer(WpfTextViewExtensionManager manager) : base(manager)
    {
      AddMarginPart(4);
    }
    public override void Close()
    {
      RemoveMarginPart();
      base.Close();
    }
    protected override void SetVisualLocation(IWpfTextView view, TextViewAdornment adornment, UIElement visual)
    {
      if (adornment == null)
        return;

      // Without a ComplexMarginPart visualizer, the visual is left where it is.
      ComplexMarginPart visualizerPart = this.Visualizer as ComplexMarginPart;

      if (visualizerPart == null)
        return;
      DevExpress.ZenmeRix.Platform.Drawing.Rect bounds = adornment.CalculateGeometry().Bounds;
      visualizerPart.SetLocation(visual, bounds);
    }
    #region Public API
    /// <summary>
    /// Collects, into a separate list, every adornment that IsInView reports as outside the view
    /// but that still has a visual; the input sequence itself is not changed.
    /// </summary>
    private IEnumerable<TextViewAdornment> GetAdornmentsToRemove(IWpfTextView view, IEnumerable<TextViewAdornment> adornments)
    {
      List<TextViewAdornment> toRemove = new List<TextViewAdornment>();
      foreach (TextViewAdornment adornment in adornments)
      {
        if ((!this.IsInView(view, adornment)) && base.HasVisual(adornment))
          toRemove.Add(adornment);
      }
      return toRemove;
    }
    protected override void OnLayoutChanged(object sender, TextViewLayoutChangedEventArgs e)
    {
      if(!SkipTranslationAfterZoom)
        Margin.TranslateMargin(e, View);
      // The flag is cleared on every layout change, so only the first layout pass after a zoom
      // skips the translation.
      SkipTranslationAfterZoom = false;
      base.OnLayoutChanged(sender, e);
    }
    protected override void OnHolderChanged(object sender, DevExpress.CodeRush.Core.NamedDataDictionaryChangedEventArgs<DevExpress.ZenmeRix.Adornments.TextViewAdornment> args)
    {
      base.OnHolderChanged(sender, args);
    }
    protected override void OnZoomLevelChanged(object sender, ZoomLevelChangedEventArgs e)
    {
      ComplexMargin container = MarginContainer;
      if (container == null || container.VisualElement == null)
        return;
          
      // Only a ScaleTransform zoom is applied; any other transform leaves both the container and
      // the flag unchanged.
      ScaleTransform transform = e.ZoomTransform as ScaleTransform;
      if (transform == null)
        return;

      SkipTranslationAfterZoom = true;
      container.VisualElement.LayoutTransform = transform;
    }
    public override string Name
    {
      get { return "CR_LeftMargin"; }
    }
    public override string MarginsContainerName
    {
      get { return "CR_LeftMarginContainer"; }
    }
    #endregion
  }
}
