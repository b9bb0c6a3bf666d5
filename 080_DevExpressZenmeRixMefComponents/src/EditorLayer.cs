/*
 * Gives the editor layer its fixed name; all other behavior comes from its base class.
 */
using DevExpress.ZenmeRix.Adornments;

namespace DevExpress.ZenmeRix.MefComponents {
	public class EditorLayer : EditorLayerBase {
		public const string LayerName = "CR_Editor";
		public override string Name { get { return LayerName; } }
		public EditorLayer(WpfTextViewExtensionManager manager)
			: base(manager) {
		}
	}
}
