/*
 * Stacks a caption label above a highlighting code view, with a small button that collapses the
 * control down to the caption and expands it again. Collapse stores the current height in
 * _SavedHeight and shrinks the control, and Expand puts that height back and clears it. The
 * IsCollapsible property shows or hides the toggle button. Double-click and active-highlighting
 * events from the inner code view are raised again from this control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.CodeRush.PlugInCore;

namespace CR_DuplicateCodeUI
{
	public class CaptionCodeView : ZenmeRixUserControl
	{
		public CaptionCodeView() : base()
		{
			this.InitializeComponent();
			// Starts expanded, which matches the "-" text the designer gives the button.
			_IsExpanded = true;
		}

		void ToggleState()
		{
			if (_IsExpanded)
				Collapse();
			else
				Expand();
		}

		/// <summary>
		/// Restores the height saved by Collapse and then clears it; if no height was saved, the
		/// current height is kept.
		/// </summary>
		void Expand()
		{
			if (_IsExpanded)
				return;
			_IsExpanded = true;
			btnExpandCollapse.Text = "-";
			_InnerSizeChange = false;
			if (_SavedHeight != null)
			{
				SetHeight(this._SavedHeight.Value);
			}
			this._SavedHeight = null;
		}

		void Collapse()
		{
			if (!_IsExpanded)
				return;
			_IsExpanded = false;
			btnExpandCollapse.Text = "+";
			// Saves the height before shrinking so Expand can restore it; codeView.Location.Y + 1
			// leaves only the caption and one pixel row, e.g. 23 + 1 = 24 with the designer sizes.
			this._SavedHeight = this.Height;
			_InnerSizeChange = true;
			SetHeight(this.codeView.Location.Y + 1);
		}

		/// <summary>
		/// Sets _InnerSizeChange around the height change so the Resize handler can tell its own
		/// resizes from outside ones; the finally clears the flag even if setting Height throws.
		/// </summary>
		void SetHeight(int newHeight)
		{
			this._InnerSizeChange = true;
			try
			{
				this.Height = newHeight;
			}
			finally
			{
				this._InnerSizeChange = false;
			}
		}

		void codeView_DoubleClick(object sender, EventArgs e)
		{
			this.OnDoubleClick(e);
		}

		void codeView_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.OnMouseDoubleClick(e);
		}

		/// <summary>
		/// Width comes from the code view alone, and the caption label's height is added on top.
		/// </summary>
		public Size GetIdealSize()
		{
			Size result = this.CodeView.GetIdealSize();
			result.Height += this.lbCaption.Height;
			return result;
		}

		#region Public Properties
		public string Caption
		{
			get
			{
				return lbCaption.Text;
			}
			set
			{
				lbCaption.Text = value;
			}
		}

		public HighlightingCodeView CodeView
		{
			get
			{
				return codeView;
			}
		}

		public LabelControl CaptionLabel
		{
			get
			{
				return lbCaption;
			}
		}

		public bool IsCollapsed
		{
			get
			{
				return !_IsExpanded;
			}
		}

		public bool IsCollapsible
		{
			get
			{
				return _IsCollapsible;
			}
			set
			{
				_IsCollapsible = value;
				// Hiding the button only removes the toggle; a control that is already collapsed
				// stays collapsed.
				this.btnExpandCollapse.Visible = IsCollapsible;
			}
		}

		public bool DrawLinks
		{
			get
			{
				// Reads return false, and writes are ignored, while codeView does not exist.
				if (this.codeView == null)
					return false;
				return codeView.NeedDrawLinks;
			}
			set
			{
				if (this.codeView == null)
					return;
				codeView.NeedDrawLinks = value;
			}
		}
		#endregion

		bool _IsCollapsible;
		bool _IsExpanded;
		/// <summary>
		/// Null while expanded; holds the height from before the last Collapse.
		/// </summary>
		int? _SavedHeight;
		bool _InnerSizeChange;

		void codeView_ActiveHighlightingChanged(object sender, ActiveHighlightingChangedEventArgs args)
		{
			// Passes the inner view's args on unchanged, but with this control as the sender.
			if (ActiveHighlightingChanged != null)
				ActiveHighlightingChanged(this, args);
		}

		void btnExpandCollapse_Click(object sender, EventArgs e)
		{
			this.ToggleState();
		}

		void CaptionCodeView_Resize(object sender, EventArgs e)
		{
			if (_InnerSizeChange)
				return;
		}

		public event ActiveHighlightingChangedEventHandler ActiveHighlightingChanged;


		#region Component Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lbCaption = new LabelControl();
			this.btnExpandCollapse = new SimpleButton();
			this.codeView = new HighlightingCodeView();
			((ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.codeView)).BeginInit();
			this.SuspendLayout();
			this.lbCaption.AllowHtmlString = true;
			this.lbCaption.Appearance.TextOptions.Trimming = DevExpress.ZenmeRix.Controls.Utils.Trimming.EllipsisCharacter;
			this.lbCaption.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.NoWrap;
			this.lbCaption.AutoEllipsis = true;
			this.lbCaption.Dock = DockStyle.Top;
			this.lbCaption.Location = new Point(0, 0);
			this.lbCaption.Name = "lbCaption";
			this.lbCaption.Padding = new System.Windows.Forms.Padding(5);
			this.lbCaption.Size = new Size(73, 23);
			this.lbCaption.TabIndex = 1;
			this.lbCaption.Text = "labelControl1";
			this.btnExpandCollapse.AllowFocus = false;
			this.btnExpandCollapse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnExpandCollapse.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.Flat;
			this.btnExpandCollapse.Location = new Point(413, 0);
			this.btnExpandCollapse.Name = "btnExpandCollapse";
			this.btnExpandCollapse.Size = new Size(24, 24);
			this.btnExpandCollapse.TabIndex = 2;
			this.btnExpandCollapse.Text = "-";
			this.btnExpandCollapse.Click += new System.EventHandler(this.btnExpandCollapse_Click);
			this.codeView.BorderColor = Color.Empty;
			this.codeView.Dock = DockStyle.Fill;
			this.codeView.LanguageID = null;
			this.codeView.LeftPixel = 0;
			this.codeView.Location = new Point(0, 23);
			this.codeView.Name = "codeView";
			this.codeView.NeedDrawLinks = true;
			this.codeView.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.codeView.Size = new Size(437, 201);
			this.codeView.TabIndex = 0;
			this.codeView.TextChangeEffect = DevExpress.CodeRush.UserControls.TextChangeEffect.None;
			this.codeView.TopLine = 0;
			this.codeView.TransitionTime = 900;
			this.codeView.UseEditorFont = false;
			this.codeView.ActiveHighlightingChanged += new ActiveHighlightingChangedEventHandler(this.codeView_ActiveHighlightingChanged);
			this.codeView.DoubleClick += new System.EventHandler(codeView_DoubleClick);
			this.codeView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(codeView_MouseDoubleClick);
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.btnExpandCollapse);
			this.Controls.Add(this.codeView);
			this.Controls.Add(this.lbCaption);
			this.Name = "CaptionCodeView";
			this.Size = new Size(437, 224);
			this.Resize += new System.EventHandler(this.CaptionCodeView_Resize);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.codeView)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.ComponentModel.IContainer components;
		private LabelControl lbCaption;
		private HighlightingCodeView codeView;
		private SimpleButton btnExpandCollapse;
		#endregion		
	}
}
