/*
 * A borderless form shows a ConsolidationDocument drawn on a wide DrawingPanel, and a horizontal
 * scroll bar slides that panel left by the scroll value. SetHintSize sizes the form from the
 * document, capping the width and adding the scroll bar's height when the document is wider than
 * 500 pixels. When the form is shown, it opens a BigHint callout beside the target class. Closing
 * the form also closes that callout. Leaving the form, the panel or the scroll bar starts a timer,
 * and the timer closes the form once the cursor is outside its bounds.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.CodeRush.Core;

using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.PlugInCore;

namespace Refactor_Consolidation
{
	public class ConsolidationHintSurface : Form
	{
		private MessageHintBase _BigHint;
		private System.ComponentModel.IContainer components;
		private DevExpress.ZenmeRix.Controls.XtraEditors.HScrollBar hScrollBar;
		private DrawingPanel panel1;
		private Timer ClosingTimer;
		private BigHint bigHint1;

		public ConsolidationHintSurface(Refactor_Consolidation.ConsolidationHint.ConsolidationDocument document)
		{
			InitializeComponent();
			panel1.Document = document;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			e.Graphics.DrawRectangle(Pens.LightGray, new Rectangle(0,0, ClientSize.Width-1, ClientSize.Height-1));
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			ShowBigHintPreview();
		}

		internal void SetHintSize(Size documentSize, Point hintLocation)
		{
			int hintWidth = documentSize.Width + 2;
			int hintHeight = documentSize.Height;

			// For example, a document 800 wide and 300 high gives a form 502 wide and 300 plus the
			// scroll bar's height. A document 400 wide gives a form 402 by 300.
			if (Screen.FromPoint(hintLocation) != null && documentSize.Width > 500)
			{
				hintWidth = 500 + 2;
				hintHeight += hScrollBar.Height;
			}
			Size = new Size(hintWidth, hintHeight);
			panel1.Size = documentSize;
			// For the 800-wide example, Maximum is 800 - 502 + 5 = 303, and Value starts at 151,
			// so the panel opens scrolled to the middle.
			hScrollBar.Maximum = documentSize.Width - Size.Width + 5;
			hScrollBar.SmallChange = 5;
			hScrollBar.LargeChange = 25;
			hScrollBar.Value = hScrollBar.Maximum / 2;
			// This call places the panel even when setting Value raised no ValueChanged.
			SetPanelLocation();
		}

		private void ShowBigHintPreview()
		{
			// The callout is shown only when the document supplies non-empty hint text.
			string hintText = panel1.Document.GetHintText();
			if (!string.IsNullOrEmpty(hintText))
			{
				Point positionOfTargetClass = panel1.Document.GetUpperRightOfTargetClass();
				// The target class's corner is converted to screen coordinates, moved 16 pixels
				// right, then shifted by the panel's current X so it follows the scroll position.
				Point positionOfThisForm = this.PointToScreen(positionOfTargetClass);
				Point bigHintStartPosition = new Point(positionOfThisForm.X+16, positionOfThisForm.Y);
				bigHintStartPosition.Offset(panel1.Location.X, 0);

				bigHint1.Title = "Consolidation:";
				bigHint1.Text = hintText;
				_BigHint = bigHint1.ShowAt(bigHintStartPosition);

				if (_BigHint != null)
				{
					_BigHint.BestLayout();
					Size documentSizeOfHintType = panel1.Document.GetTargetClassSize();
					// This centres the callout on the target class's height and raises it 15
					// pixels. For example, start Y 100, class height 60 and hint height 40 give
					// 100 + 30 - 35 = 95.
					_BigHint.Location = new Point(bigHintStartPosition.X, bigHintStartPosition.Y + (documentSizeOfHintType.Height / 2) - ((_BigHint.Height / 2) + 15));
				}
			}
		}

		private void SetPanelLocation()
		{
			// A negative X moves the panel left, so a scroll value of 151 shows content from x =
			// 151.
			panel1.Location = new Point(-hScrollBar.Value, 0);
			panel1.Invalidate();
		}

		private void hScrollBar_ValueChanged(object sender, EventArgs e)
		{
			SetPanelLocation();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			// Moving onto a child control also fires MouseLeave here, so the timer checks the
			// cursor later instead of closing at once.
			ClosingTimer.Start();
		}

		#region Overrides

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing (e);
			if (_BigHint != null)
			{
				_BigHint.Close();
				// Clearing the field keeps the callout from being closed a second time.
				_BigHint = null;
			}
		}

		#endregion Overrides

		private void hScrollBar_MouseLeave(object sender, EventArgs e)
		{
			ClosingTimer.Start();
		}

		private void ClosingTimer_Tick(object sender, EventArgs e)
		{
			// Both Bounds and Cursor.Position are screen coordinates here. While the cursor is
			// inside, the timer keeps running and checks again on the next tick.
			var clientRect = Bounds;
			if (clientRect.Contains(Cursor.Position))
			{
				return;
			}
			Close();
		}

		#region Windows Form Designer generated code

		protected override void Dispose( bool disposing )
		{
			// Disposing the container also disposes bigHint1 and ClosingTimer, which were created
			// in it.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.bigHint1 = new BigHint(this.components);
			this.ClosingTimer = new System.Windows.Forms.Timer(this.components);
			this.panel1 = new Refactor_Consolidation.DrawingPanel();
			this.hScrollBar = new DevExpress.ZenmeRix.Controls.XtraEditors.HScrollBar();
			((System.ComponentModel.ISupportInitialize)(this.bigHint1)).BeginInit();
			this.SuspendLayout();
			// 
			// bigHint1
			// 
			this.bigHint1.Color = System.Drawing.Color.DarkGray;
			this.bigHint1.Feature = null;
			this.bigHint1.IsSingleton = false;
			this.bigHint1.OptionsPath = null;
			this.bigHint1.ResetDisplayCountOnStartup = false;
			this.bigHint1.Text = null;
			this.bigHint1.Title = null;
			this.bigHint1.UserGuidePage = null;
			// 
			// ClosingTimer
			// 
			this.ClosingTimer.Tick += new System.EventHandler(this.ClosingTimer_Tick);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Control;
			this.panel1.Document = null;
			this.panel1.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(3000, 2000);
			this.panel1.TabIndex = 1;
			this.panel1.MouseLeave += new System.EventHandler(this.hScrollBar_MouseLeave);
			// 
			// hScrollBar
			// 
			this.hScrollBar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.hScrollBar.Location = new System.Drawing.Point(0, 244);
			this.hScrollBar.Name = "hScrollBar";
			this.hScrollBar.ScrollBarAutoSize = true;
			this.hScrollBar.Size = new System.Drawing.Size(492, 26);
			this.hScrollBar.TabIndex = 0;
			this.hScrollBar.ValueChanged += new System.EventHandler(this.hScrollBar_ValueChanged);
			this.hScrollBar.MouseLeave += new System.EventHandler(this.hScrollBar_MouseLeave);
			// 
			// ConsolidationHintSurface
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(492, 270);
			this.Controls.Add(this.hScrollBar);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.Name = "ConsolidationHintSurface";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Consolidation:";
			((System.ComponentModel.ISupportInitialize)(this.bigHint1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
