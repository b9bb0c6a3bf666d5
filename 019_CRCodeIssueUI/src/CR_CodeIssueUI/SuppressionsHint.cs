using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace CR_CodeIssueUI {
	/// <summary>
	/// The code fix hint's menu of suppressions for one issue: a row per
	/// scope the issue's element lies in (the suppression plug-in's scope items), shown beside the control the
	/// hint picked; a row's click suppresses (or enables again) the issue's provider in that scope.
	/// </summary>
	internal class SuppressionsHint {
		static SuppressionsHint _Instance;
		ContextMenuStrip _Menu;

		public event EventHandler SuppressionsShow;
		public event EventHandler SuppressionsHide;

		public static SuppressionsHint Instance {
			get {
				if (_Instance == null)
					_Instance = new SuppressionsHint();
				return _Instance;
			}
		}

		public void Show(Control control, CodeIssue issue) {
			if (control == null || issue == null)
				return;
			HideSupressionMenuIfNeeded();
			SuppressionItem item = IssueSuppressionPlugIn.GetSuppresionItem(issue);
			if (item == null)
				return;
			ContextMenuStrip menu = new ContextMenuStrip();
			foreach (SmartTagItem subItem in item.Items) {
				ScopeSuppressionItem scopeItem = subItem as ScopeSuppressionItem;
				if (scopeItem == null)
					continue;
				ToolStripMenuItem row = new ToolStripMenuItem(scopeItem.Caption, scopeItem.Image);
				row.ToolTipText = scopeItem.HintText;
				row.Click += delegate { scopeItem.Apply(); };
				menu.Items.Add(row);
			}
			if (menu.Items.Count == 0) {
				menu.Dispose();
				return;
			}
			menu.Opened += delegate { if (SuppressionsShow != null) SuppressionsShow(this, EventArgs.Empty); };
			menu.Closed += delegate { if (SuppressionsHide != null) SuppressionsHide(this, EventArgs.Empty); };
			_Menu = menu;
			menu.Show(control, new Point(control.Width, 0));
		}

		public void HideSupressionMenuIfNeeded() {
			if (_Menu == null)
				return;
			ContextMenuStrip menu = _Menu;
			_Menu = null;
			if (menu.Visible)
				menu.Close();
			menu.Dispose();
		}

		public bool IsActive {
			get { return _Menu != null && _Menu.Visible; }
		}
		public Rectangle Bounds {
			get { return _Menu == null ? Rectangle.Empty : _Menu.Bounds; }
		}
	}
}
