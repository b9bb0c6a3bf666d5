/*
 * Defines the editor layer named CR_EditorForeground; the public LayerName lets other code refer
 * to it, and EditorLayerBase builds its visualizer from that name.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;

namespace DevExpress.ZenmeRix.MefComponents
{ 
  public class EditorForegroundLayer : EditorLayerBase
  {
    public const string LayerName = "CR_EditorForeground";

    public EditorForegroundLayer(WpfTextViewExtensionManager manager) : base(manager)
    {
    }
    public override string Name
    {
      get { return LayerName; }
    }
  }
}
