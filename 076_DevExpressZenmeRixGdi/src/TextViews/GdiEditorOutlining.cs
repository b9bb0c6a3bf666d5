/*
 * Fixes the outlining layer's name, which selects its adornments holder and keys its layer-manager
 * registration.
 */
#pragma warning disable 1591

using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Gdi.Drawing;

namespace DevExpress.ZenmeRix.Gdi.TextViews {
	internal class GdiEditorOutlining : GdiLayerBase {
		public GdiEditorOutlining(TextView textView)
			: base(textView) {
		}
		public override string Name { get { return "CR_Outlining"; } }
       }
}
