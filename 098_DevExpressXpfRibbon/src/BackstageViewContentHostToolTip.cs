/*
 * A tooltip type that can never show: IsOpen defaults to false, and its coerce callback turns
 * every value set on it back to false.
 */
namespace DevExpress.Xpf.Ribbon {
	using System.Windows;
	using System.Windows.Controls;

	#region BackstageContentHost ToolTip
	class BackstageViewContentHostToolTip : ToolTip {
		static BackstageViewContentHostToolTip() {
			System.Windows.Controls.ToolTip.IsOpenProperty.OverrideMetadata(typeof(BackstageViewContentHostToolTip), new FrameworkPropertyMetadata(false, null, (o, v) => false));
		}
	}
	#endregion
}
