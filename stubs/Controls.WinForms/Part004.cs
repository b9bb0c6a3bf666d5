// Stand-in for the Windows Forms control suite that can't be had (no registry serves it): the
// members the debugger visualizer's windows call (the tab hit test, the grid's menu items, the
// look-up editor's new values, the font editor).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraTab.ViewInfo;

namespace DevExpress.ZenmeRix.Controls.XtraTab {
	public enum XtraTabHitTest { None, PageHeader, PageClient }

	public partial class XtraTabControl {
		/// <summary>What lies at the point (client coordinates): a page's header, the page, or nothing.</summary>
		public XtraTabHitInfo CalcHitInfo(Point point) {
			XtraTabHitInfo info = new XtraTabHitInfo { HitPoint = point };
			for(int i = 0; i < TabPagesCore.Count; i++)
				if(GetTabRect(i).Contains(point)) {
					info.HitTest = XtraTabHitTest.PageHeader;
					info.Page = TabPagesCore[i] as XtraTabPage;
					return info;
				}
			if(DisplayRectangle.Contains(point)) {
				info.HitTest = XtraTabHitTest.PageClient;
				info.Page = SelectedTabPage;
			}
			return info;
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraTab.ViewInfo {
	public class BaseTabHitInfo {
		public Point HitPoint { get; set; }
		public XtraTabHitTest HitTest { get; set; }
		public XtraTabPage Page { get; set; }
	}
	public class XtraTabHitInfo : BaseTabHitInfo { }
}

namespace DevExpress.ZenmeRix.Controls.Utils.Menu {
	/// <summary>An item of a context menu: its caption and what a click does.</summary>
	public class DXMenuItem : ToolStripMenuItem {
		public DXMenuItem() { }
		public DXMenuItem(string caption) : base(caption) { }
		public DXMenuItem(string caption, EventHandler click) : base(caption, null, click) { }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Controls {
	/// <summary>A text typed into a look-up editor that matches none of its records; Handled takes it.</summary>
	public class ProcessNewValueEventArgs : EventArgs {
		public ProcessNewValueEventArgs(object displayValue) { DisplayValue = displayValue; }
		public object DisplayValue { get; set; }
		public bool Handled { get; set; }
	}
	public delegate void ProcessNewValueEventHandler(object sender, ProcessNewValueEventArgs e);
}

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Repository {
	public partial class RepositoryItemLookUpEdit {
		public event ProcessNewValueEventHandler ProcessNewValue;
		internal ProcessNewValueEventArgs RaiseProcessNewValue(object sender, object displayValue) {
			ProcessNewValueEventArgs args = new ProcessNewValueEventArgs(displayValue);
			if(ProcessNewValue != null) ProcessNewValue(sender, args);
			return args;
		}
	}

	/// <summary>The font editor's properties: the names of the installed font families.</summary>
	public class RepositoryItemFontEdit : RepositoryItemComboBox {
		public RepositoryItemFontEdit() {
			foreach(FontFamily family in FontFamily.Families)
				Items.Add(family.Name);
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	public partial class LookUpEdit {
		/// <summary>Leaving the editor with a typed text that no record shows offers it to ProcessNewValue.</summary>
		protected override void OnValidating(CancelEventArgs e) {
			if(comboBox.DropDownStyle == ComboBoxStyle.DropDown && comboBox.SelectedIndex < 0 && !string.IsNullOrEmpty(comboBox.Text)) {
				ProcessNewValueEventArgs args = Properties.RaiseProcessNewValue(this, comboBox.Text);
				if(args.Handled) comboBox.Text = Convert.ToString(args.DisplayValue);
			}
			base.OnValidating(e);
		}
	}

	/// <summary>An editor of a font name, picked from the installed font families.</summary>
	public class FontEdit : ComboBoxEdit {
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemFontEdit(); }
		public new RepositoryItemFontEdit Properties { get { return (RepositoryItemFontEdit)base.Properties; } }
	}
}
