/*
 * Shows a topmost hint window that lists pending replacements in a tree and lets the user commit,
 * cancel, disable confirmation for the current feature, or switch to another dialog mode. Start
 * fills and starts the tree and shows the hint, and the links, the Enter and Esc keys and the tree
 * events lead into Commit, Cancel or Disable, each of which raises its event and closes. The size
 * is loaded from option storage on construction, or else derived from the active text view, and a
 * user resize is written back on closing. Two timers gate behaviour: one delays key handling after
 * showing, the other pulls focus back while a preview runs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using EnvDTE;
using DevExpress.CodeRush.Core.Replacement;

namespace CybeNia {
	public class ConfirmChangesHint : MessageHintBase, IConfirmChangesWindow, IVSDependentUI {
		/// <summary>
		/// InitializeComponent must run first, because SetDragControls registers its controls and
		/// ValidateHintBounds measures bottomPanel1 through GetPrefferedSize.
		/// </summary>
		public ConfirmChangesHint() {
			InitializeComponent();
			SetDragControls();
			ValidateHintBounds();
		}
		#region Constants
		/// <summary>
		/// Win32 hit-test codes that WndProc returns so the window's edges act as resize borders.
		/// </summary>
		private const int WM_NCHITTEST = 0x0084;
		private const int HTLEFT = 10;
		private const int HTRIGHT = 11;
		private const int HTTOP = 12;
		private const int HTTOPLEFT = 13;
		private const int HTTOPRIGHT = 14;
		private const int HTBOTTOM = 15;
		private const int HTBOTTOMLEFT = 16;
		private const int HTBOTTOMRIGHT = 17;

		/// <summary>
		/// Section and value names under which the user-chosen size is kept in option storage.
		/// </summary>
		private const string STR_ConfirmChangesHint = "Confirm Changes Hint";
		private const string STR_UserDefinedSizeValid = "User Defined Size Valid";
		private const string STR_UserDefinedHeight = "User Defined Height";
		private const string STR_UserDefinedWidth = "User Defined Width";
		#endregion
		#region Fields
		/// <summary>
		/// Set by Activated and cleared by Deactivate; key handling needs it true, and tmrActivate
		/// keeps calling Activate until it is.
		/// </summary>
		private bool _IsActive;
		/// <summary>
		/// Stays false until tmrKeyPreview ticks once, 300 ms after Shown, and is reset on closing,
		/// so Enter and Esc are ignored in that window.
		/// </summary>
		private bool _CanProcessKeys;
		/// <summary>
		/// False while the tree runs a preview; losing activation then starts tmrActivate.
		/// </summary>
		private bool _CanDeactivate = true;
		/// <summary>
		/// True only inside SetSize, so the Resize handler does not record sizes the code sets
		/// itself.
		/// </summary>
		private bool _InnerChange;
		private int _UserDefinedWidth;
		private int _UserDefinedHeight;
		private bool _UserDefinedSizeValid;
		/// <summary>
		/// Only a user resize sets this, and SaveUserPreDefines writes nothing without it.
		/// </summary>
		private bool _SizeChangedByUser;
		#endregion
		#region VisualDevider Code
		/// <summary>
		/// Recolours the caption, the four links and the text labels from the current hint
		/// appearance.
		/// </summary>
		protected override void OnHintsAppearanceChanged(HintAppearance appearance) {
			base.OnHintsAppearanceChanged(appearance);
			Color headerColor = appearance.Messages.TitleText;
			Color linkColor = appearance.Messages.Link;
			Color textColor = appearance.Messages.Description;
			lblCaption.ForeColor = headerColor;
			lnkCancel.ForeColor = linkColor;
			lnkCommit.ForeColor = linkColor;
			lnkDisableForProvider.ForeColor = linkColor;
			lnkOptions.ForeColor = linkColor;
			label3.ForeColor = textColor;
			label4.ForeColor = textColor;
			labelControl1.ForeColor = textColor;
			lblFor.ForeColor = textColor;
			lbFileExtension.ForeColor = textColor;
		}
		#endregion
		#region Designer Generated Code
		private System.Windows.Forms.ImageList buttonImages;
		private System.Windows.Forms.Panel bottomPanel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private DevExpress.CodeRush.UserControls.DoubleLineLink lnkCancel;
		private System.Windows.Forms.Label lblFor;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private DevExpress.CodeRush.UserControls.DoubleLineLink lnkCommit;
		private System.Windows.Forms.Timer tmrActivate;
		private DevExpress.CodeRush.UserControls.DoubleLineLink lnkDisableForProvider;
		private DevExpress.CodeRush.UserControls.DoubleLineLink lnkOptions;
		private System.Windows.Forms.Label lblProviderName;
		private System.Windows.Forms.Label lbFileExtension;
		private System.Windows.Forms.FlowLayoutPanel bottomPanel2;
		private System.Windows.Forms.FlowLayoutPanel bottomPanel1;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblCaption;
		private System.Windows.Forms.TableLayoutPanel topPanel;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl1;
		private System.Windows.Forms.Panel panel1;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblClose;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblCollapse;
		private CybeNia.ReplacementsTree replacementsTree;
		private System.Windows.Forms.Timer tmrKeyPreview;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfirmChangesHint));
			this.buttonImages = new System.Windows.Forms.ImageList(this.components);
			this.lnkOptions = new DevExpress.CodeRush.UserControls.DoubleLineLink();
			this.lblProviderName = new System.Windows.Forms.Label();
			this.lnkDisableForProvider = new DevExpress.CodeRush.UserControls.DoubleLineLink();
			this.lblFor = new System.Windows.Forms.Label();
			this.bottomPanel = new System.Windows.Forms.Panel();
			this.bottomPanel2 = new System.Windows.Forms.FlowLayoutPanel();
			this.lbFileExtension = new System.Windows.Forms.Label();
			this.bottomPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.labelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lnkCommit = new DevExpress.CodeRush.UserControls.DoubleLineLink();
			this.label3 = new System.Windows.Forms.Label();
			this.lnkCancel = new DevExpress.CodeRush.UserControls.DoubleLineLink();
			this.label4 = new System.Windows.Forms.Label();
			this.tmrActivate = new System.Windows.Forms.Timer(this.components);
			this.tmrKeyPreview = new System.Windows.Forms.Timer(this.components);
			this.lblCaption = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.topPanel = new System.Windows.Forms.TableLayoutPanel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.lblClose = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblCollapse = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.replacementsTree = new CybeNia.ReplacementsTree();
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			this.bottomPanel.SuspendLayout();
			this.bottomPanel2.SuspendLayout();
			this.bottomPanel1.SuspendLayout();
			this.topPanel.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonImages
			// 
			this.buttonImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("buttonImages.ImageStream")));
			this.buttonImages.TransparentColor = System.Drawing.Color.Lime;
			this.buttonImages.Images.SetKeyName(0, "");
			this.buttonImages.Images.SetKeyName(1, "");
			// 
			// lnkOptions
			// 
			this.lnkOptions.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.lnkOptions.Appearance.Font = new System.Drawing.Font("Arial", 9F);
			this.lnkOptions.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(131)))), ((int)(((byte)(133)))), ((int)(((byte)(235)))));
			this.lnkOptions.Appearance.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			this.lnkOptions.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lnkOptions.ImageAlignToText = DevExpress.ZenmeRix.Controls.XtraEditors.ImageAlignToText.LeftTop;
			this.lnkOptions.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(131)))), ((int)(((byte)(133)))), ((int)(((byte)(235)))));
			this.lnkOptions.Location = new System.Drawing.Point(311, 27);
			this.lnkOptions.Margin = new System.Windows.Forms.Padding(0, 0, 0, 2);
			this.lnkOptions.Name = "lnkOptions";
			this.lnkOptions.Padding = new System.Windows.Forms.Padding(0, 0, 0, 1);
			this.lnkOptions.Selected = false;
			this.lnkOptions.SelectedForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(55)))), ((int)(((byte)(241)))));
			this.lnkOptions.Size = new System.Drawing.Size(43, 16);
			this.lnkOptions.TabIndex = 18;
			this.lnkOptions.Text = "Options";
			this.lnkOptions.Click += new System.EventHandler(this.lnkOptions_Click);
			// 
			// lblProviderName
			// 
			this.lblProviderName.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.lblProviderName.AutoSize = true;
			this.lblProviderName.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblProviderName.Location = new System.Drawing.Point(64, 1);
			this.lblProviderName.Margin = new System.Windows.Forms.Padding(0);
			this.lblProviderName.Name = "lblProviderName";
			this.lblProviderName.Size = new System.Drawing.Size(103, 15);
			this.lblProviderName.TabIndex = 17;
			this.lblProviderName.Text = "\"Provider Name\"";
			// 
			// lnkDisableForProvider
			// 
			this.lnkDisableForProvider.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.lnkDisableForProvider.Appearance.Font = new System.Drawing.Font("Arial", 9F);
			this.lnkDisableForProvider.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(131)))), ((int)(((byte)(133)))), ((int)(((byte)(235)))));
			this.lnkDisableForProvider.Appearance.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			this.lnkDisableForProvider.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lnkDisableForProvider.ImageAlignToText = DevExpress.ZenmeRix.Controls.XtraEditors.ImageAlignToText.LeftTop;
			this.lnkDisableForProvider.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(131)))), ((int)(((byte)(133)))), ((int)(((byte)(235)))));
			this.lnkDisableForProvider.Location = new System.Drawing.Point(0, 0);
			this.lnkDisableForProvider.Margin = new System.Windows.Forms.Padding(0, 0, 0, 2);
			this.lnkDisableForProvider.Name = "lnkDisableForProvider";
			this.lnkDisableForProvider.Padding = new System.Windows.Forms.Padding(0, 0, 0, 1);
			this.lnkDisableForProvider.Selected = false;
			this.lnkDisableForProvider.SelectedForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(55)))), ((int)(((byte)(241)))));
			this.lnkDisableForProvider.Size = new System.Drawing.Size(43, 16);
			this.lnkDisableForProvider.TabIndex = 16;
			this.lnkDisableForProvider.Text = "Disable";
			this.lnkDisableForProvider.ToolTip = "Don\'t show for active refactoring";
			this.lnkDisableForProvider.Click += new System.EventHandler(this.lnkDisableForProvider_Click);
			// 
			// lblFor
			// 
			this.lblFor.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.lblFor.AutoSize = true;
			this.lblFor.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblFor.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.lblFor.Location = new System.Drawing.Point(43, 1);
			this.lblFor.Margin = new System.Windows.Forms.Padding(0);
			this.lblFor.Name = "lblFor";
			this.lblFor.Size = new System.Drawing.Size(21, 15);
			this.lblFor.TabIndex = 11;
			this.lblFor.Text = "for";
			// 
			// bottomPanel
			// 
			this.bottomPanel.AutoSize = true;
			this.bottomPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.bottomPanel.Controls.Add(this.bottomPanel2);
			this.bottomPanel.Controls.Add(this.bottomPanel1);
			this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.bottomPanel.Location = new System.Drawing.Point(8, 236);
			this.bottomPanel.Margin = new System.Windows.Forms.Padding(0);
			this.bottomPanel.Name = "bottomPanel";
			this.bottomPanel.Size = new System.Drawing.Size(354, 36);
			this.bottomPanel.TabIndex = 9;
			// 
			// bottomPanel2
			// 
			this.bottomPanel2.AutoSize = true;
			this.bottomPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.bottomPanel2.Controls.Add(this.lnkDisableForProvider);
			this.bottomPanel2.Controls.Add(this.lblFor);
			this.bottomPanel2.Controls.Add(this.lblProviderName);
			this.bottomPanel2.Controls.Add(this.lbFileExtension);
			this.bottomPanel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.bottomPanel2.Location = new System.Drawing.Point(0, 18);
			this.bottomPanel2.Margin = new System.Windows.Forms.Padding(0);
			this.bottomPanel2.Name = "bottomPanel2";
			this.bottomPanel2.Size = new System.Drawing.Size(354, 18);
			this.bottomPanel2.TabIndex = 20;
			// 
			// lbFileExtension
			// 
			this.lbFileExtension.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.lbFileExtension.AutoSize = true;
			this.lbFileExtension.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lbFileExtension.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.lbFileExtension.Location = new System.Drawing.Point(167, 1);
			this.lbFileExtension.Margin = new System.Windows.Forms.Padding(0);
			this.lbFileExtension.Name = "lbFileExtension";
			this.lbFileExtension.Size = new System.Drawing.Size(70, 15);
			this.lbFileExtension.TabIndex = 18;
			this.lbFileExtension.Text = "in *.cs files.";
			// 
			// bottomPanel1
			// 
			this.bottomPanel1.AutoSize = true;
			this.bottomPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.bottomPanel1.Controls.Add(this.labelControl1);
			this.bottomPanel1.Controls.Add(this.lnkCommit);
			this.bottomPanel1.Controls.Add(this.label3);
			this.bottomPanel1.Controls.Add(this.lnkCancel);
			this.bottomPanel1.Controls.Add(this.label4);
			this.bottomPanel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.bottomPanel1.Location = new System.Drawing.Point(0, 0);
			this.bottomPanel1.Margin = new System.Windows.Forms.Padding(0);
			this.bottomPanel1.Name = "bottomPanel1";
			this.bottomPanel1.Size = new System.Drawing.Size(354, 18);
			this.bottomPanel1.TabIndex = 19;
			// 
			// labelControl1
			// 
			this.labelControl1.Appearance.Font = new System.Drawing.Font("Arial", 9F);
			this.labelControl1.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.labelControl1.Location = new System.Drawing.Point(0, 0);
			this.labelControl1.Margin = new System.Windows.Forms.Padding(0);
			this.labelControl1.Name = "labelControl1";
			this.labelControl1.Size = new System.Drawing.Size(110, 15);
			this.labelControl1.TabIndex = 19;
			this.labelControl1.Text = "Press \"Enter\" key to ";
			// 
			// lnkCommit
			// 
			this.lnkCommit.Appearance.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lnkCommit.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(131)))), ((int)(((byte)(133)))), ((int)(((byte)(235)))));
			this.lnkCommit.Appearance.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			this.lnkCommit.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lnkCommit.ImageAlignToText = DevExpress.ZenmeRix.Controls.XtraEditors.ImageAlignToText.LeftTop;
			this.lnkCommit.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(131)))), ((int)(((byte)(133)))), ((int)(((byte)(235)))));
			this.lnkCommit.Location = new System.Drawing.Point(110, 0);
			this.lnkCommit.Margin = new System.Windows.Forms.Padding(0, 0, 0, 2);
			this.lnkCommit.Name = "lnkCommit";
			this.lnkCommit.Padding = new System.Windows.Forms.Padding(0, 0, 0, 1);
			this.lnkCommit.Selected = false;
			this.lnkCommit.SelectedForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(55)))), ((int)(((byte)(241)))));
			this.lnkCommit.Size = new System.Drawing.Size(45, 16);
			this.lnkCommit.TabIndex = 15;
			this.lnkCommit.Text = "Commit";
			this.lnkCommit.ToolTip = "Commit changes";
			this.lnkCommit.Click += new System.EventHandler(this.lnkApply_Click);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.label3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.label3.Location = new System.Drawing.Point(155, 0);
			this.label3.Margin = new System.Windows.Forms.Padding(0);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(114, 15);
			this.label3.TabIndex = 13;
			this.label3.Text = "changes or \"Esc\" to";
			// 
			// lnkCancel
			// 
			this.lnkCancel.Appearance.Font = new System.Drawing.Font("Arial", 9F);
			this.lnkCancel.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(131)))), ((int)(((byte)(133)))), ((int)(((byte)(235)))));
			this.lnkCancel.Appearance.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			this.lnkCancel.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lnkCancel.ImageAlignToText = DevExpress.ZenmeRix.Controls.XtraEditors.ImageAlignToText.LeftTop;
			this.lnkCancel.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(131)))), ((int)(((byte)(133)))), ((int)(((byte)(235)))));
			this.lnkCancel.Location = new System.Drawing.Point(269, 0);
			this.lnkCancel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 2);
			this.lnkCancel.Name = "lnkCancel";
			this.lnkCancel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 1);
			this.lnkCancel.Selected = false;
			this.lnkCancel.SelectedForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(55)))), ((int)(((byte)(241)))));
			this.lnkCancel.Size = new System.Drawing.Size(39, 16);
			this.lnkCancel.TabIndex = 1;
			this.lnkCancel.Text = "Cancel";
			this.lnkCancel.ToolTip = "Cancel changes";
			this.lnkCancel.Click += new System.EventHandler(this.lnkCancel_Click);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.label4.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.label4.Location = new System.Drawing.Point(308, 0);
			this.label4.Margin = new System.Windows.Forms.Padding(0);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(38, 15);
			this.label4.TabIndex = 14;
			this.label4.Text = "them.";
			// 
			// tmrActivate
			// 
			this.tmrActivate.Interval = 30;
			this.tmrActivate.Tick += new System.EventHandler(this.tmrActivate_Tick);
			// 
			// tmrKeyPreview
			// 
			this.tmrKeyPreview.Interval = 300;
			this.tmrKeyPreview.Tick += new System.EventHandler(this.tmrKeyPreview_Tick);
			// 
			// lblCaption
			// 
			this.lblCaption.Appearance.Font = new System.Drawing.Font("Arial", 14.5F, System.Drawing.FontStyle.Bold);
			this.lblCaption.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(206)))), ((int)(((byte)(146)))), ((int)(((byte)(90)))));
			this.lblCaption.Location = new System.Drawing.Point(0, 0);
			this.lblCaption.Margin = new System.Windows.Forms.Padding(0);
			this.lblCaption.Name = "lblCaption";
			this.lblCaption.Padding = new System.Windows.Forms.Padding(0, 4, 0, 0);
			this.lblCaption.Size = new System.Drawing.Size(162, 26);
			this.lblCaption.TabIndex = 12;
			this.lblCaption.Text = "Confirm Changes";
			// 
			// topPanel
			// 
			this.topPanel.AutoSize = true;
			this.topPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.topPanel.ColumnCount = 2;
			this.topPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.topPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.topPanel.Controls.Add(this.lblCaption, 0, 0);
			this.topPanel.Controls.Add(this.lnkOptions, 1, 1);
			this.topPanel.Controls.Add(this.panel1, 1, 0);
			this.topPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.topPanel.Location = new System.Drawing.Point(8, 1);
			this.topPanel.Margin = new System.Windows.Forms.Padding(0);
			this.topPanel.Name = "topPanel";
			this.topPanel.RowCount = 2;
			this.topPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 57.14286F));
			this.topPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 42.85714F));
			this.topPanel.Size = new System.Drawing.Size(354, 45);
			this.topPanel.TabIndex = 21;
			// 
			// panel1
			// 
			this.panel1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.panel1.AutoSize = true;
			this.panel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.panel1.Controls.Add(this.lblClose);
			this.panel1.Controls.Add(this.lblCollapse);
			this.panel1.Location = new System.Drawing.Point(219, 0);
			this.panel1.Margin = new System.Windows.Forms.Padding(0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(135, 20);
			this.panel1.TabIndex = 19;
			// 
			// lblClose
			// 
			this.lblClose.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.lblClose.Appearance.ImageIndex = 0;
			this.lblClose.Appearance.ImageList = this.buttonImages;
			this.lblClose.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.None;
			this.lblClose.Location = new System.Drawing.Point(118, 0);
			this.lblClose.Margin = new System.Windows.Forms.Padding(0);
			this.lblClose.Name = "lblClose";
			this.lblClose.Size = new System.Drawing.Size(20, 20);
			this.lblClose.TabIndex = 8;
			this.lblClose.Click += new System.EventHandler(this.lblClose_Click);
			// 
			// lblCollapse
			// 
			this.lblCollapse.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.lblCollapse.Appearance.ImageIndex = 255;
			this.lblCollapse.Appearance.ImageList = this.Images16x16;
			this.lblCollapse.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.None;
			this.lblCollapse.Location = new System.Drawing.Point(98, 0);
			this.lblCollapse.Margin = new System.Windows.Forms.Padding(0);
			this.lblCollapse.Name = "lblCollapse";
			this.lblCollapse.Size = new System.Drawing.Size(20, 20);
			this.lblCollapse.TabIndex = 7;
			this.lblCollapse.Click += new System.EventHandler(this.lblCollapse_Click);
			// 
			// replacementsTree
			// 
			this.replacementsTree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.replacementsTree.Location = new System.Drawing.Point(8, 46);
			this.replacementsTree.Margin = new System.Windows.Forms.Padding(0);
			this.replacementsTree.Name = "replacementsTree";
			this.replacementsTree.ParentedByHint = true;
			this.replacementsTree.Size = new System.Drawing.Size(354, 190);
			this.replacementsTree.TabIndex = 22;
			this.replacementsTree.StartPreview += new System.EventHandler(this.replacementsTree_StartPreview);
			this.replacementsTree.StopPreview += new System.EventHandler(this.replacementsTree_StopPreview);
			this.replacementsTree.ChangeWindowTipe += new System.EventHandler(this.replacementsTree_ChangeWindowTipe);
			// 
			// ConfirmChangesHint
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(205)))), ((int)(((byte)(205)))), ((int)(((byte)(175)))));
			this.ClientSize = new System.Drawing.Size(370, 280);
			this.Controls.Add(this.replacementsTree);
			this.Controls.Add(this.topPanel);
			this.Controls.Add(this.bottomPanel);
			this.MinimizeBox = false;
			this.Name = "ConfirmChangesHint";
			this.Padding = new System.Windows.Forms.Padding(8, 1, 8, 8);
			this.ShowIcon = false;
			this.TopMost = true;
			this.Activated += new System.EventHandler(this.PreviewChangesHint_Activated);
			this.Deactivate += new System.EventHandler(this.PreviewChangesHint_Deactivate);
			this.Shown += new System.EventHandler(this.PreviewChangesHint_Shown);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PreviewChangesHint_KeyDown);
			this.Resize += new System.EventHandler(this.ConfirmChangesHint_Resize);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			this.bottomPanel.ResumeLayout(false);
			this.bottomPanel.PerformLayout();
			this.bottomPanel2.ResumeLayout(false);
			this.bottomPanel2.PerformLayout();
			this.bottomPanel1.ResumeLayout(false);
			this.bottomPanel1.PerformLayout();
			this.topPanel.ResumeLayout(false);
			this.topPanel.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Personalize hint size
		/// <summary>
		/// The stored width and height default to -1, and the flag survives only if both are
		/// positive; a stored width of 0 therefore falls back to the computed size.
		/// </summary>
		private void LoadUserPreDefines() {
			using(DecoupledStorage storage = OptReplacement.Storage) {
				_UserDefinedSizeValid = storage.ReadBoolean(STR_ConfirmChangesHint, STR_UserDefinedSizeValid, false);
				if(_UserDefinedSizeValid) {
					_UserDefinedWidth = storage.ReadInt32(STR_ConfirmChangesHint, STR_UserDefinedWidth, -1);
					_UserDefinedHeight = storage.ReadInt32(STR_ConfirmChangesHint, STR_UserDefinedHeight, -1);
					_UserDefinedSizeValid = _UserDefinedWidth > 0 && _UserDefinedHeight > 0;
				}
			}
		}
		/// <summary>
		/// Writes the dimensions only when the flag being written is true.
		/// </summary>
		private void SaveUserPreDefines() {
			if(!_SizeChangedByUser)
				return;
			using(DecoupledStorage storage = OptReplacement.Storage) {
				storage.WriteBoolean(STR_ConfirmChangesHint, STR_UserDefinedSizeValid, _UserDefinedSizeValid);
				if(_UserDefinedSizeValid) {
					storage.WriteInt32(STR_ConfirmChangesHint, STR_UserDefinedWidth, _UserDefinedWidth);
					storage.WriteInt32(STR_ConfirmChangesHint, STR_UserDefinedHeight, _UserDefinedHeight);
				}
			}
		}
		/// <summary>
		/// Example: view 1000x500 and point.X 600 give width 400 and height 300; with a preferred
		/// size of 370x370, 400/300 is 1, so width stays, and the final size is the larger of each
		/// pair, 400x370.
		/// </summary>
		private void ValidateHintBounds() {
			LoadUserPreDefines();
			if(_UserDefinedSizeValid) {
				SetSize(_UserDefinedWidth, _UserDefinedHeight);
				return;
			}
			TextView active = CodeRush.TextViews.Active;
			if(active == null)
				return;
			Point point = active.GetBottomRightPoint(new SourceRange(active.TopLine, 1, active.BottomLine, 1));
			int width = active.Width - point.X;
			int height = (active.Height * 3) / 5;
			Size prefferedSize = GetPrefferedSize();
			// If the free space is narrower than preferred, a quarter of the view width is used
			// instead; a width at least twice the height is cut to 1.5 times the height.
			if(width < prefferedSize.Width)
				width = active.Width / 4;
			else if((width / height) >= 2)
				width = (height * 3) / 2;
			height = prefferedSize.Height < height ? height : prefferedSize.Height;
			width = prefferedSize.Width < width ? width : prefferedSize.Width;
			SetSize(width, height);
		}
		/// <summary>
		/// The finally block clears _InnerChange even if setting a dimension throws, so later user
		/// resizes are still recorded.
		/// </summary>
		private void SetSize(int width, int height) {
			_InnerChange = true;
			try {
				this.Width = width;
				this.Height = height;
			}
			finally {
				_InnerChange = false;
			}
		}
		#endregion
		#region WithOtherMenu
		/// <summary>
		/// The event is raised before Close, so handlers run while the window is still open; Close
		/// then leads to OnClosing, which stops the timers and saves the size.
		/// </summary>
		private void Commit() {
			if(Committed != null)
				Committed(this, EventArgs.Empty);
			Close();
		}
		private void Disable() {
			if(Disabled != null)
				Disabled(this, EventArgs.Empty);
			Close();
		}
		private void Cancel() {
			if(Canceled != null)
				Canceled(this, EventArgs.Empty);
			Close();
		}
		#endregion
		#region SetDragControls
		/// <summary>
		/// Panels and plain labels become drag handles, while the three action links are excluded
		/// so their clicks still reach their handlers.
		/// </summary>
		private void SetDragControls() {
			AddDragControl(lblCaption);
			AddDragControl(topPanel);
			AddDragControl(bottomPanel);
			AddDragControl(bottomPanel1);
			AddDragControl(bottomPanel2);
			AddDragControl(panel1);
			foreach(Control control in bottomPanel1.Controls) 
				if(control != null && control != lnkCommit && control != lnkCancel && control != lnkDisableForProvider)
					AddDragControl(control);
			foreach(Control control in bottomPanel2.Controls) 
				if(control != null && control != lnkCommit && control != lnkCancel && control != lnkDisableForProvider)
					AddDragControl(control);
		}
		#endregion
		#region SetUpControls
		/// <summary>
		/// With a name, it is quoted and the language text and position are set; with a null or
		/// empty name, the disable link and its surrounding labels are hidden.
		/// </summary>
		private void SetUpControls(string providerName) {
			bool providerExists = string.IsNullOrEmpty(providerName) == false;
			if(providerExists) {
				lblProviderName.Text = "\"" + providerName + "\"";
				SetUpLanguage();
				SetUpControlsPositions();
				return;
			}
			lnkDisableForProvider.Visible = providerExists;
			lblProviderName.Visible = providerExists;
			lblFor.Visible = providerExists;
			lbFileExtension.Visible = providerExists;
		}
		private void SetUpControlsPositions() {
			// The provider name's width varies, so the extension label is placed right after it.
			lbFileExtension.Left = lblProviderName.Right;
		}
		/// <summary>
		/// Prefers the language of the active source element, then the active language; if both are
		/// empty, the label is hidden, otherwise it reads "in {id} language.".
		/// </summary>
		private void SetUpLanguage() {
			LanguageElement activeElement = CodeRush.Source.Active;
			string future = null;
			if(activeElement != null)
				future = CodeRush.Language.GetLanguageID(activeElement);
			if(string.IsNullOrEmpty(future))
				future = CodeRush.Language.Active;
			if(string.IsNullOrEmpty(future)) {
				lbFileExtension.Visible = false;
				return;
			}
			lbFileExtension.Text = string.Format("in {0} language.", future);
		}
		#endregion
		/// <summary>
		/// Stops key handling, both timers and the tree, then saves a user-chosen size.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
			base.OnClosing(e);
			_CanProcessKeys = false;
			tmrKeyPreview.Stop();
			tmrActivate.Stop();
			replacementsTree.Stop();
			SaveUserPreDefines();
		}
		/// <summary>
		/// The base result is kept except within 5 px of a client edge, where the matching edge or
		/// corner code is returned.
		/// </summary>
		protected override void WndProc(ref Message m) {
			base.WndProc(ref m);
			if(m.Msg == WM_NCHITTEST) {
				// LParam packs screen X in the low 16 bits and Y in the high 16; the short casts
				// keep negative coordinates on monitors left of or above the primary one.
				Point pos = new Point((short)((long)m.LParam & 0xFFFF), (short)(((long)m.LParam >> 16) & 0xFFFF));
				pos = this.PointToClient(pos);
				// Example: with a 370x280 client area, point (2, 278) has X <= 5 and Y >= 275,
				// giving HTBOTTOMLEFT.
				if(pos.X <= 5) {
					if(pos.Y <= 5)
						m.Result = (IntPtr)HTTOPLEFT;
					else if(pos.Y >= (ClientSize.Height - 5))
						m.Result = (IntPtr)HTBOTTOMLEFT;
					else
						m.Result = (IntPtr)HTLEFT;
				}
				else if(pos.X >= (ClientSize.Width - 5)) {
					if(pos.Y <= 5)
						m.Result = (IntPtr)HTTOPRIGHT;
					else if(pos.Y >= (ClientSize.Height - 5))
						m.Result = (IntPtr)HTBOTTOMRIGHT;
					else
						m.Result = (IntPtr)HTRIGHT;
				}
				else if(pos.Y <= 5)
					m.Result = (IntPtr)HTTOP;
				else if(pos.Y >= (ClientSize.Height - 5))
					m.Result = (IntPtr)HTBOTTOM;
			}
		}

		#region IConfirmChangesWindow Members
		/// <summary>
		/// The controls are set up before the tree is loaded and started, and the hint is shown
		/// last.
		/// </summary>
		public void Start(ReplacementsInfo info) {
			SetUpControls(CodeRush.ConfirmChanges.CurrentFeature);
			replacementsTree.SetInfo(info);
			replacementsTree.Start();
			CodeRush.Hints.ShowHint(this);
		}
		public string ActiveNodeFilePath { get { return replacementsTree.GetActiveNodeFilePath(); } }
		public bool IsContextMenuActive { get { return replacementsTree != null && replacementsTree.IsContextMenuActive; } }
		public event System.EventHandler Committed;
		public event System.EventHandler Canceled;
		public event EventHandler<ChangeDialogModeEventArgs> ChangeDialogMode;
		public event System.EventHandler Disabled;
		#endregion
		#region event handlers
		private void lnkApply_Click(object sender, EventArgs e) {
			Commit();
		}
		private void lnkCancel_Click(object sender, EventArgs e) {
			Cancel();
		}
		private void PreviewChangesHint_Activated(object sender, EventArgs e) {
			_IsActive = true;
		}
		/// <summary>
		/// While a preview runs, tmrActivate ticks every 30 ms and calls Activate until Activated
		/// sets _IsActive, then stops itself.
		/// </summary>
		private void PreviewChangesHint_Deactivate(object sender, EventArgs e) {
			_IsActive = false;
			if(_CanDeactivate == false)
				tmrActivate.Start();
		}
		private void tmrActivate_Tick(object sender, EventArgs e) {
			if(_IsActive == false)
				Activate();
			else
				tmrActivate.Stop();
		}
		private void replacementsTree_StartPreview(object sender, EventArgs e) {
			_CanDeactivate = false;
		}
		private void replacementsTree_StopPreview(object sender, EventArgs e) {
			_CanDeactivate = true;
		}
		private void PreviewChangesHint_Shown(object sender, EventArgs e) {
			tmrKeyPreview.Start();
		}
		/// <summary>
		/// Stopping first makes this a one-shot delay.
		/// </summary>
		private void tmrKeyPreview_Tick(object sender, EventArgs e) {
			tmrKeyPreview.Stop();
			_CanProcessKeys = true;
		}
		/// <summary>
		/// With a ChangeDialogMode subscriber, the hint hides and asks for tool-window mode;
		/// without one, the changes are cancelled.
		/// </summary>
		private void replacementsTree_ChangeWindowTipe(object sender, EventArgs e) {
			if(ChangeDialogMode != null) {
				Hide();
				ChangeDialogMode(this, new ChangeDialogModeEventArgs(DialogMode.ToolWindow, DialogMode.ToolWindow));
			}
			else
				Cancel();
		}
		private void lnkDisableForProvider_Click(object sender, System.EventArgs e) {
			Disable();
		}
		private void lnkOptions_Click(object sender, EventArgs e) {
			CodeRush.Options.Show(typeof(OptReplacement));
		}
		/// <summary>
		/// The default mode is set before Commit, so it is in place when Committed handlers run.
		/// </summary>
		private void lnkDisableForAll_Click(object sender, EventArgs e) {
			CodeRush.ConfirmChanges.SetDefaultMode(ConfirmChangesMode.ChangePreview);
			Commit();
		}
		/// <summary>
		/// Only Escape and Enter are handled, and only while the window is active, visible and past
		/// the key delay.
		/// </summary>
		private void PreviewChangesHint_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			if(!_IsActive || !this.Visible || !_CanProcessKeys)
				return;
			switch(e.KeyCode) {
				case Keys.Escape:
					Cancel();
					break;
				case Keys.Enter:
					Commit();
					break;
			}
		}
		/// <summary>
		/// Shows the popup not focused.
		/// </summary>
		public void ShowNotFocused() {
			// Shows the hint, then hands focus back to the active text view if there is one.
			CodeRush.Hints.ShowHint(this);
			TextView textView = CodeRush.TextViews.Active;
			if(textView != null)
				textView.SetFocus();
		}
		/// <summary>
		/// Preferred control size
		/// </summary>
		public Size GetPrefferedSize() {
			// Example: if the Enter/Esc sentence row is 354 wide and the padding is 8 on each
			// side, the result is 370x370, since the height is set equal to the width.
			Size result = bottomPanel1.GetPreferredSize(Size.Empty);
			result.Width += Padding.Left + Padding.Right;
			result.Height = result.Width;
			return result;
		}
		#endregion
		#region IVisibilityProcessor Members
		/// <summary>
		/// Can show this instance.
		/// </summary>
		public bool CanShow(Window activeDteWindow, Window focused) {
			// The hint may be shown only while hidden and when the active DTE window is the
			// focused one.
			return this.Visible == false && activeDteWindow == focused;
		}
		#endregion

		private void lblClose_Click(object sender, EventArgs e) {
			Close();
		}

		private void lblCollapse_Click(object sender, EventArgs e) {
			if(ChangeDialogMode != null) {
				// Requests smart-hint mode anchored at the window's top-right corner; without a
				// subscriber the click does nothing.
				ChangeDialogMode(this, new ChangeDialogModeEventArgs(DialogMode.SmartHint, new Point(Right, Top), DialogMode.Hint));
			}
		}

		/// <summary>
		/// Resizes made outside SetSize count as the user's choice and are marked for saving on
		/// close.
		/// </summary>
		private void ConfirmChangesHint_Resize(object sender, EventArgs e) {
			if(_InnerChange)
				return;
			_UserDefinedSizeValid = true;
			_SizeChangedByUser = true;
			_UserDefinedHeight = this.Height;
			_UserDefinedWidth = this.Width;
		}

		#region IVSDependentUI Members
		/// <summary>
		/// The explicit interface member forwards to the form's own Close, so OnClosing runs as
		/// usual.
		/// </summary>
		void IVSDependentUI.Close() {
			Close();
		}
		#endregion
	}
}
