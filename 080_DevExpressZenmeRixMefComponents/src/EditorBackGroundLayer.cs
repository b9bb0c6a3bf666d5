/*
 * Defines the editor layer named CR_EditorBackground; all drawing, including the visualizer keyed
 * by that name, comes from EditorLayerBase.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;

namespace DevExpress.ZenmeRix.MefComponents
{ 
	public class EditorBackgroundLayer : EditorLayerBase
	{
		public const string LayerName = "CR_EditorBackground";

		public EditorBackgroundLayer(WpfTextViewExtensionManager manager)
			: base(manager)
		{
		}
		public override string Name
		{
			get { return LayerName; }
		}
	}
}
