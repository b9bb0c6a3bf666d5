/*
 * A grid view that puts each CustomGridColumn's own message hint in place of the usual hint over
 * its header. The header draw handler records the bounds of the header last hovered.
 * GetHintObjectInfo shows that column's hint and hides all the others. The mouse move handler
 * hides every hint once the pointer leaves the vertical span of the recorded header.
 */
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.ViewInfo;
using System.Windows.Forms;

namespace DX_PlugInManager
{
	class CustomGridView : GridView
	{
		Rectangle _ToolTipObjectBounds;
		CustomGridColumn _Column;

		public CustomGridView()
			: base()
		{
			CustomDrawColumnHeader += new ColumnHeaderCustomDrawEventHandler(CustomGridView_CustomDrawColumnHeader);
			MouseMove += new MouseEventHandler(CustomGridView_MouseMove);
		}

		protected override DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.ViewInfo.BaseHitInfo GetHintObjectInfo()
		{
			BaseHitInfo info = base.GetHintObjectInfo();
			GridHitInfo gridInfo = info as GridHitInfo;

			if (gridInfo == null || !gridInfo.InColumn)
				return info;

			CustomGridColumn columnObject = gridInfo.Column as CustomGridColumn;

			if (columnObject != null)
			{
				ClearAllToolTipsButThis(columnObject);
				_Column = columnObject;

				// While the column's own hint is up, null is returned instead of the base hit
				// info.
				if (columnObject.ShowToolTipIfNeeded(_ToolTipObjectBounds, GridControl))
					return null;
			}

			ClearToolTips();
			return info;
		}

		public void ClearAllToolTipsButThis(CustomGridColumn column)
		{
			// The foreach casts every column to CustomGridColumn, so each column in Columns must
			// be of that type.
			foreach (CustomGridColumn col in Columns)
				if (col != null && col != column)
					col.ClearToolTip();
		}

		public void ClearToolTips()
		{
			ClearAllToolTipsButThis(null);
		}

		void CustomGridView_CustomDrawColumnHeader(object sender, ColumnHeaderCustomDrawEventArgs e)
		{
			if (e.Column == _Column)
				_ToolTipObjectBounds = e.Bounds;
		}

		void CustomGridView_MouseMove(object sender, MouseEventArgs e)
		{
			if (_ToolTipObjectBounds == Rectangle.Empty)
				return;

			int mouseY = e.Y;

			// Only Y is tested, so moving sideways along the header row keeps the hint open.
			if (_ToolTipObjectBounds.Y > mouseY || _ToolTipObjectBounds.Y + _ToolTipObjectBounds.Height < mouseY)
				ClearAllToolTipsButThis(null);
		}
	}
}
