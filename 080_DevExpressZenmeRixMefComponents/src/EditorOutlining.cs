/*
 * Names the outlining layer CR_Outlining; its drawing comes from the name-keyed visualizer in
 * EditorLayerBase.
 */
namespace DevExpress.ZenmeRix.MefComponents
{
	public class EditorOutlining : EditorLayerBase
	{
		public const string LayerName = "CR_Outlining";

		public EditorOutlining(WpfTextViewExtensionManager manager)
			: base(manager)
		{ }
		public override string Name
		{
			get { return LayerName; }
		}
	}
}
