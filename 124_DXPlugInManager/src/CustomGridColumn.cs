/*
 * A grid column that shows one fading message hint for itself, titled with the column's ToolTip
 * text and filled with ToolTipDescription. CustomGridView calls ShowToolTipIfNeeded while the
 * pointer is over the header and calls ClearToolTip to hide the hint. The hint stays in one field
 * until it is cleared, and disposing the column clears it as well.
 */
using System;
using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
using DevExpress.ZenmeRix.Controls.XtraGrid;
using DevExpress.CodeRush.Core;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace DX_PlugInManager
{
	class CustomGridColumn : GridColumn
	{
		private string _ToolTipDescription;
		private MessageHint _ToolTipHint;

		public CustomGridColumn() : base()
		{
		}

		MessageHint CreateToolTip(Point location, string title, string text)
		{
			// No hint is built for an empty point or for a missing title or text, so a column
			// without both ToolTip and ToolTipDescription never shows one.
			if (location == Point.Empty || String.IsNullOrEmpty(title) || String.IsNullOrEmpty(text))
				return null;

			int iWidth = 160;

			MessageHint toolTip = MessageHint.Create(location, title, text, null);
			toolTip.Width = iWidth;
			toolTip.FadeIn = true;
			toolTip.FadeOut = true;
			toolTip.BestLayout();
			toolTip.FadeInTime = 200;

			return toolTip;
		}

		public void ClearToolTip()
		{
			if (_ToolTipHint != null)
			{
				_ToolTipHint.Hide();
				_ToolTipHint = null;
			}
		}

		public bool ShowToolTipIfNeeded(Rectangle toolTipObjectBounds, GridControl gridControl)
		{
			if (DesignMode)
				return false;

			// A hint that is already showing counts as shown, so repeated hover calls do not stack
			// new hints.
			if (_ToolTipHint != null)
				return true;

			Point screenPoint = Cursor.Position;

			// With known header bounds the hint sits just below the header at the cursor's X
			// position; otherwise it appears at the cursor itself.
			if (toolTipObjectBounds != Rectangle.Empty && gridControl != null)
			{
				Point toolTipObjectScreenLocation = gridControl.PointToScreen(toolTipObjectBounds.Location);
				screenPoint = new Point(Cursor.Position.X, toolTipObjectScreenLocation.Y + toolTipObjectBounds.Height);
			}

			_ToolTipHint = CreateToolTip(screenPoint, ToolTip, _ToolTipDescription);

			if (_ToolTipHint != null)
			{
				_ToolTipHint.ShowAt(screenPoint);
				return true;
			}

			return false;
		}

		protected override void Dispose(bool disposing)
		{
			ClearToolTip();
			base.Dispose(disposing);
		}

		[Browsable(false)]
		public MessageHint ToolTipHint
		{
			get { return _ToolTipHint; }
			set { _ToolTipHint = value; }
		}

		public string ToolTipDescription
		{
			get { return _ToolTipDescription; }
			set { _ToolTipDescription = value; }
		}
	}
}
