/*
 * Base for layers drawn inside the text view: the visualizer is an EditorVisualizer bound to the
 * view and the layer's Name, or null while no view is attached.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
namespace DevExpress.ZenmeRix.MefComponents
{
  public abstract class EditorLayerBase : WPFLayerBase
  {
    public EditorLayerBase(WpfTextViewExtensionManager manager) : base(manager)
    {
    }    
    protected override IAdornmentVisualizer GetVisualizer()
    {
      if (View == null)
        return null;
      return new EditorVisualizer(View, this.Name);
    }
  }
}
