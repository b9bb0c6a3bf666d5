using System.ComponentModel;

namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// The bar popup menu that PopupMenu hosts. MakeTransparent and MakeOpaque hide and show the open
	/// menu without closing it, so showing it again restores the same state. (132's JalmeVo menu of the
	/// same name also owner-draws its links over the bars suite's internal forms.)
	/// </summary>
	class HidablePopupMenu : DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu
	{
		public HidablePopupMenu(IContainer container)
			: base(container)
		{
		}

		public void MakeOpaque()
		{
			if (SubControl != null && SubControl.Form != null)
				SubControl.Form.Opacity = 1;
		}

		public void MakeTransparent()
		{
			if (SubControl != null && SubControl.Form != null)
				SubControl.Form.Opacity = 0;
		}
	}
}
