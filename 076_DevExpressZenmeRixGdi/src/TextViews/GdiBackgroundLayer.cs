/*
 * Fixes the background layer's name, which selects its adornments holder and keys its
 * layer-manager registration.
 */
#pragma warning disable 1591

using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Gdi.Drawing;

namespace DevExpress.ZenmeRix.Gdi.TextViews {
	internal class GdiBackgroundLayer : GdiLayerBase {
		public GdiBackgroundLayer(TextView textView) : base(textView) { }
		public override string Name { get { return "CR_EditorBackground"; } }
	}
}
