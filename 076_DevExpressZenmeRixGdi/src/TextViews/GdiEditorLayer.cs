/*
 * Fixes the editor layer's name, which selects its adornments holder and keys its manager
 * registration.
 */
#pragma warning disable 1591

using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Gdi.Drawing;

namespace DevExpress.ZenmeRix.Gdi.TextViews {
	internal class GdiEditorLayer : GdiLayerBase {
		public GdiEditorLayer(TextView textView) : base (textView){}
		public override string Name { get { return "CR_Editor"; } }
	}
}
