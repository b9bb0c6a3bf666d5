/*
 * Base for margin layers. The constructor looks up, on the view's host, the margin named by the
 * subclass's MarginsContainerName and keeps it only if it is a ComplexMargin. The layer's
 * visualizer is a ComplexMarginPart named after the layer and exposed as Margin; subclasses add
 * this part to that container and remove it again.
 */
using DevExpress.ZenmeRix.Adornments;
using Microsoft.VisualStudio.Text.Editor;

namespace DevExpress.ZenmeRix.MefComponents
{
  public abstract class MarginLayerBase : WPFLayerBase
  {
    private ComplexMargin _Container;
    public abstract string MarginsContainerName {get;}

    public MarginLayerBase(WpfTextViewExtensionManager manager) : base(manager)
    {
      // MarginsContainerName is read inside the base constructor, so overrides must not depend on
      // fields set in a subclass constructor.
      _Container = GetContainer();
    }

    private ComplexMargin GetContainer()
    {
      return VisualStudioServices.GetTextViewHost(View).GetTextViewMargin(MarginsContainerName) as ComplexMargin;
    }
    protected virtual ComplexMarginPart AddMarginPart(double size)
    {
      if (_Container == null)
        return null;
      ComplexMarginPart part = Margin;
      _Container.AddPart(part, size);
      return part;
    }
    protected virtual void RemoveMarginPart()
    {
      if (_Container != null)
        _Container.RemovePart(Margin);
    }
    #region Public API
    internal ComplexMarginPart Margin
    {
      get { return Visualizer as ComplexMarginPart; }
    }
    internal ComplexMargin MarginContainer
    {
      get { return _Container; }
    }
    #endregion
    protected override IAdornmentVisualizer GetVisualizer()
    {
      if (View == null)
        return null;
      return new ComplexMarginPart(View, this.Name);
    }
  }
}
