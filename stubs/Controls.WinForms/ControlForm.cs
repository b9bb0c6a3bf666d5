// Stand-in for the control suite's popup form (not served by any registry): a borderless form
// that holds one control and shows it at a screen point without taking the focus. A click
// outside every open popup form closes the popups.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraBars.Controls;
using DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo;

namespace DevExpress.ZenmeRix.Controls.XtraBars.Forms {
	public class ControlForm : Form {
		static readonly List<ControlForm> openForms = new List<ControlForm>();
		static readonly OutsideClickFilter filter = new OutsideClickFilter();
		/// <summary>Where the form was last shown: the point asked for, where it went and its size.</summary>
		public LocationInfo locationInfo;

		public ControlForm(BarManager manager, Control containedControl) {
			Manager = manager;
			ContainedControl = containedControl;
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			TopMost = true;
			containedControl.Dock = DockStyle.Fill;
			Controls.Add(containedControl);
		}
		public BarManager Manager { get; private set; }
		public Control ContainedControl { get; private set; }
		protected override bool ShowWithoutActivation { get { return true; } }
		/// <summary>
		/// Sizes the form to its control and shows it at the location's point, moved into the
		/// working area of its screen; the location keeps the point and size it got.
		/// </summary>
		public void ShowAt(LocationInfo info) {
			Size preferred = ContainedControl.GetPreferredSize(Size.Empty);
			Size size = new Size(preferred.Width + Padding.Horizontal, preferred.Height + Padding.Vertical);
			Rectangle area = Screen.FromPoint(info.Location).WorkingArea;
			Point showPoint = new Point(Math.Max(area.Left, Math.Min(info.Location.X, area.Right - size.Width)),
				Math.Max(area.Top, Math.Min(info.Location.Y, area.Bottom - size.Height)));
			info.ShowPoint = showPoint;
			info.WindowSize = size;
			locationInfo = info;
			Bounds = new Rectangle(showPoint, size);
			Show();
		}
		protected override void OnVisibleChanged(EventArgs e) {
			base.OnVisibleChanged(e);
			if(Visible && !openForms.Contains(this)) {
				if(openForms.Count == 0) Application.AddMessageFilter(filter);
				openForms.Add(this);
			}
			else if(!Visible && openForms.Remove(this) && openForms.Count == 0)
				Application.RemoveMessageFilter(filter);
		}
		protected override void Dispose(bool disposing) {
			if(disposing && openForms.Remove(this) && openForms.Count == 0)
				Application.RemoveMessageFilter(filter);
			base.Dispose(disposing);
		}

		/// <summary>Closes the open popups on a mouse press outside all of their forms.</summary>
		class OutsideClickFilter : IMessageFilter {
			const int WM_LBUTTONDOWN = 0x201, WM_RBUTTONDOWN = 0x204, WM_MBUTTONDOWN = 0x207, WM_NCLBUTTONDOWN = 0xA1;
			public bool PreFilterMessage(ref Message m) {
				if(m.Msg != WM_LBUTTONDOWN && m.Msg != WM_RBUTTONDOWN && m.Msg != WM_MBUTTONDOWN && m.Msg != WM_NCLBUTTONDOWN)
					return false;
				Control target = Control.FromChildHandle(m.HWnd);
				Form form = target == null ? null : target.FindForm();
				if(form is ControlForm && openForms.Contains((ControlForm)form))
					return false;
				foreach(ControlForm open in openForms.ToArray()) {
					IPopup popup = open.ContainedControl as IPopup;
					if(popup != null) popup.ClosePopup();
					else open.Hide();
				}
				return false;
			}
		}
	}
}
