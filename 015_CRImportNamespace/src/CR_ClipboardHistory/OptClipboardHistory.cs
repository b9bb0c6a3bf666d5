/*
 * Options page for clipboard history settings: whether history persists, a selector color, and a
 * grid size in rows and columns. Settings are loaded into the controls on prepare and on outside
 * option changes, written back on commit, and reset by restore defaults. Slider and color changes
 * repaint a preview panel and refresh the columns-x-rows label. Static members reach the same
 * storage and open this page without needing an instance.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.VSCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.UserControls;

namespace CR_ClipboardHistory
{
	[UserLevel(UserLevel.NewUser)]
	public partial class OptClipboardHistory : OptionsPage
	{
		private System.ComponentModel.IContainer components = null;

		DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit ckbPersistHistory;
		System.Windows.Forms.Label label1;
		DevExpress.CodeRush.UserControls.ColorSwatch clrSelector;
		Panel pnlPreview;
		DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl trkColumnCount;
		DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl trkRowCount;
		Label label2;
		Label label3;
		Label lblDimensions;

		protected override void Initialize()
		{
			base.Initialize();
		}

		static public string GetCategory()
		{
			return "Editor\\Clipboard";
		}

		static public string GetPageName()
		{
			return @"History";
		}

		private int NumRows
		{
			get
			{
				// The vertical row slider is read inverted, so with Maximum 8 a slider value of 8
				// gives 1 row and 1 gives 8 rows.
				return 1 + trkRowCount.Properties.Maximum - trkRowCount.Value;
			}
			set
			{
				// Applies the inverse mapping, so setting 3 rows puts the slider at 6.
				trkRowCount.Value = 1 + trkRowCount.Properties.Maximum - value;
			}
		}

		private int NumColumns
		{
			get
			{
				return trkColumnCount.Value;
			}
			set
			{
				trkColumnCount.Value = value;
			}
		}

		private void pnlPreview_Paint(object sender, PaintEventArgs e)
		{
			// With the sliders at their minimum of 1, neither divisor can be zero. Example: width
			// 357 with 3 columns gives 119 - 2 = 117 per cell.
			int itemWidth = (pnlPreview.ClientRectangle.Width / NumColumns) - 2;
			int itemHeight = (pnlPreview.ClientRectangle.Height / NumRows) - 2;
			for (int row = 0; row < NumRows; row++)
			{
				for (int col = 0; col < NumColumns; col++)
				{
					// Cells step by the full item size but are drawn 2 pixels smaller, leaving
					// gaps. For example, column 1 starts at x = 2 + 117 = 119.
					Rectangle itemRect = new Rectangle(2 + col * itemWidth, 2 + row * itemHeight, itemWidth - 2, itemHeight - 2);
					e.Graphics.FillRectangle(Brushes.White, itemRect);
					itemRect.Inflate(-1, -1);
					using (Pen br = new Pen(Color.LightGray, 2.0f))
					{
						e.Graphics.DrawRectangle(br, itemRect);
					}
				}
			}
			// Outlines the first cell in the chosen color to preview the selector.
			Rectangle r = new Rectangle(2, 2, itemWidth - 2, itemHeight - 2);
			using (Pen lr = new Pen(clrSelector.Color, 2.0f))
			{
				e.Graphics.DrawRectangle(lr, r);
			}
		}
		private void UpdateDimensions()
		{
			// Shows columns before rows, for example "4x2".
			lblDimensions.Text = String.Format("{0}x{1}", NumColumns, NumRows); ;
		}
		/// <summary>
		/// Both sliders' ValueChanged events are wired here.
		/// </summary>
		private void DimensionsChanged(object sender, EventArgs e)
		{
			pnlPreview.Refresh();
			UpdateDimensions();
		}
		private void clrSelector_ColorChange(object sender, EventArgs e)
		{
			pnlPreview.Refresh();
		}
		private void OptClipboardHistory_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
		{
			// The section and key names must match the reads in OnPreparePage, and the static
			// Storage gives other code access to the same values.
			ea.Storage.WriteBoolean("Settings", "PersistClipboardHistory", ckbPersistHistory.Checked);
			ea.Storage.WriteColor("Settings", "SelectorColor", clrSelector.Color);
			ea.Storage.WriteInt32("Settings", "RowCount", NumRows);
			ea.Storage.WriteInt32("Settings", "ColumnCount", NumColumns);
		}

		private void OptClipboardHistory_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			OnPreparePage(ea);
		}
		private void OnPreparePage(OptionsPageStorageEventArgs ea)
		{
			// These fallbacks (false, cursor color, 3, 3) match
			// OptClipboardHistory_RestoreDefaults, so both places must change together.
			ckbPersistHistory.Checked = ea.Storage.ReadBoolean("Settings", "PersistClipboardHistory", false);
			clrSelector.Color = ea.Storage.ReadColor("Settings", "SelectorColor", Defaults.CursorColor);
			NumRows = ea.Storage.ReadInt32("Settings", "RowCount", 3);
			NumColumns = ea.Storage.ReadInt32("Settings", "ColumnCount", 3);
			// Needed because assigning values that equal the sliders' current values may not raise
			// ValueChanged.
			UpdateDimensions();
		}

		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
		{
			// Reloads the controls when the stored options change elsewhere.
			OnPreparePage(ea);
		}

		private void OptClipboardHistory_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			ckbPersistHistory.Checked = false;
			clrSelector.Color = Defaults.CursorColor;
			NumRows = 3;
			NumColumns = 3;
			UpdateDimensions();
		}

		#region Shortcuts
		static public DecoupledStorage Storage
		{
			get
			{
				return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
			}
		}
		public override string Category
		{
			get
			{
				return GetCategory();
			}
		}
		public override string PageName
		{
			get
			{
				return GetPageName();
			}
		}
		static public string FullPath
		{
			get
			{
				// Gives "Editor\Clipboard\History", which Show passes to the Options command to
				// open this page.
				return GetCategory() + "\\" + GetPageName();
			}
		}
		static public void Show()
		{
			CodeRush.Command.Execute("Options", FullPath);
		}
		#endregion

		public OptClipboardHistory()
		{
			InitializeComponent();
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

	}
}
