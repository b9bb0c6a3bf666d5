// Stand-in for the Windows Forms control suite that can't be had: the layout of a spin editor.
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo {
	/// <summary>The layout of a spin editor's buttons.</summary>
	public class BaseSpinEditViewInfo : ButtonEditViewInfo {
		public BaseSpinEditViewInfo(RepositoryItem item) : base(item) { }
	}
}
