/*
 * An options page that edits the shared CodeEmphasisSettings.Instance (emphasis style, the two
 * contrast blend percents, highlight colors, border and shadows) and shows a live C# sample with
 * one span emphasized. Each control event writes its value into the settings and then refreshes
 * the page in a fixed order: UpdateControls reads the settings back into the controls,
 * EnableControls enables them from their check states, and UpdatePreview redraws the sample. The
 * _InnerChanging flag makes handlers ignore the change events that these refreshes raise.
 * PreparePage subscribes to global color changes and Dispose unsubscribes, while commit, cancel
 * and restore go straight to the settings object.
 */
using DevExpress.CodeRush.Core;

namespace DX_CodeDifference
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.ZenmeRix.Controls.XtraEditors;
    using DevExpress.CodeRush.UserControls;

    public class OptCodePreviews : OptionsPage, IColorSamplePreviewProvider
	{
		private const string STR_PlainText = "Plain Text";
		/// <summary>
		/// Group and setting names used both to bind the highlight colors to the editor's own
		/// colors and, in UpdateControls, to recognise that such a binding is in place.
		/// </summary>
		private const string STR_TextEditor = "Text Editor";
		private const string STR_Background = "Background";
		private const string STR_Foreground = "Foreground";

		private System.ComponentModel.Container components = null;
		TrackBarControl trkLineContrast;
		LabelControl lblBorder;
		LabelControl lblCode;
		CheckEdit chkDrawShadows;
		CodeView codeView1;
		LabelControl label1;
		LabelControl lblSample;
		DevExpress.CodeRush.UserControls.ColorSwatch clrBackground;
		CheckEdit rbnHighlight;
		CheckEdit rbnAdjustContrast;
		CheckEdit rbnUseDefaultBackground;
		CheckEdit rbnCustomBackgroundColor;
		LabelControl label2;
		LabelControl label3;
		DevExpress.CodeRush.UserControls.ColorSwatch clrText;
		DevExpress.CodeRush.UserControls.ColorSwatch clrBorder;
		CheckEdit rbnCustomTextColor;
		CheckEdit rbnUseDefaultText;
		TrackBarControl trkContrast;
		CheckEdit chkDrawBorder;
		LabelControl label4;
		private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl pnlBackground;
		private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl pnlText;
		private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl pnlBorder;
		/// <summary>
		/// True while the page itself is writing into controls or settings, so that every handler
		/// guarded by it returns at once instead of feeding the change back.
		/// </summary>
		bool _InnerChanging = false;

		#region IColorSamplePreviewProvider Members

		/// <summary>
		/// Builds a new docked CodeView showing the same sample and emphasized range as
		/// UpdatePreview. It returns null when no C# language settings exist or when building the
		/// view throws.
		/// </summary>
		public Control GetPreview(ColorSetting setting)
		{
			string LanguageID = "CSharp";
			if(CodeRush.VSSettings.GetLanguageSettings(LanguageID) == null)
				return null;
			try
			{
				#region Sample code
				string Code = @"		private void EnableControls()
		{
			bool highlightChecked = rbnHighlight.Checked;
			pnlBackground.Enabled = highlightChecked;
			pnlText.Enabled = highlightChecked;
			pnlBorder.Enabled = highlightChecked;
			trkContrast.Enabled = rbnAdjustContrast.Checked;
		}
";
				#endregion
				CodeView codeView = new CodeView();
				codeView.Dock = DockStyle.Fill;
				codeView.BorderColor = Color.Empty;
				codeView.LanguageID = "CSharp";
				codeView.LeftPixel = 0;
				codeView.ScrollBars = System.Windows.Forms.ScrollBars.Both;
				codeView.TextChangeEffect = TextChangeEffect.None;
				codeView.TopLine = 0;
				codeView.TransitionTime = 900;
				codeView.BorderStyle = BorderStyle.None;

				// Emphasized span on the third line of the sample; UpdatePreview uses the same
				// range, so change both together.
				SourceRange theRange = new SourceRange(3, 28, 3, 48); 
				codeView.ShowCode(SourcePoint.Empty, Code, LanguageID, new SourceRange[] { theRange });
				return codeView;	
			}
			catch
			{
				return null;
			}
		}

		#endregion

		#region Constructor, Initialize
		public OptCodePreviews()
		{
			// Required for Windows.Forms Class Composition Designer support
			InitializeComponent();
		}

        protected override void Initialize()
		{
			base.Initialize ();
		}
		#endregion
		#region Options Page
		public static  string GetCategory()
		{
			return @"Editor\Painting";
		}
		public static string GetPageName()
		{
			return "Code Previews";
		}
		/// <summary>
		/// The storage key comes from GetCategory and GetPageName, so renaming either string moves
		/// where this page's options are stored.
		/// </summary>
		public static DecoupledStorage Storage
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
		/// <summary>
		/// Opens the options dialog on this page through its full path, which is
		/// "Editor\Painting\Code Previews".
		/// </summary>
		public static void Show()
		{
			CodeRush.Command.Execute("Options", FullPath);
		}
		public static string FullPath
		{
			get
			{
				return GetCategory() + @"\" + GetPageName();
			}
		}
		#endregion
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.clrBackground = new DevExpress.CodeRush.UserControls.ColorSwatch();
			this.codeView1 = new DevExpress.CodeRush.UserControls.CodeView();
			this.label1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.rbnHighlight = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbnAdjustContrast = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblSample = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.rbnUseDefaultBackground = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.pnlBackground = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
			this.label2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.rbnCustomBackgroundColor = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.pnlText = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
			this.label3 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.clrText = new DevExpress.CodeRush.UserControls.ColorSwatch();
			this.rbnCustomTextColor = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbnUseDefaultText = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.pnlBorder = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
			this.label4 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.chkDrawBorder = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.clrBorder = new DevExpress.CodeRush.UserControls.ColorSwatch();
			this.trkContrast = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
			this.trkLineContrast = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
			this.lblBorder = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblCode = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.chkDrawShadows = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.clrBackground.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.codeView1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnHighlight.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnAdjustContrast.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnUseDefaultBackground.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlBackground)).BeginInit();
			this.pnlBackground.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.rbnCustomBackgroundColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlText)).BeginInit();
			this.pnlText.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.clrText.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnCustomTextColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnUseDefaultText.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlBorder)).BeginInit();
			this.pnlBorder.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkDrawBorder.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.clrBorder.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trkContrast)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trkContrast.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trkLineContrast)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trkLineContrast.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkDrawShadows.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// clrBackground
			// 
			this.clrBackground.Color = System.Drawing.SystemColors.Control;
			this.clrBackground.Cursor = System.Windows.Forms.Cursors.Hand;
			this.clrBackground.DropDownOnMouseHover = false;
			this.clrBackground.InternalCloseOnLostFocus = true;
			this.clrBackground.InternalCloseOnOuterMouseClick = true;
			this.clrBackground.Location = new System.Drawing.Point(184, 47);
			this.clrBackground.Name = "clrBackground";
			this.clrBackground.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Down)});
			this.clrBackground.Properties.PopupSizeable = false;
			this.clrBackground.Properties.ShowPopupCloseButton = false;
			this.clrBackground.ShowColorName = false;
			this.clrBackground.Size = new System.Drawing.Size(194, 20);
			this.clrBackground.TabIndex = 3;
			this.clrBackground.ToolTip = null;
			this.clrBackground.ColorChange += new System.EventHandler(this.clrBackground_ColorChange);
			// 
			// codeView1
			// 
			this.codeView1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.codeView1.BorderColor = System.Drawing.Color.White;
			this.codeView1.LanguageID = "CSharp";
			this.codeView1.LeftPixel = 0;
			this.codeView1.Location = new System.Drawing.Point(16, 343);
			this.codeView1.Name = "codeView1";
			this.codeView1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.codeView1.Size = new System.Drawing.Size(499, 122);
			this.codeView1.TabIndex = 11;
			this.codeView1.TextChangeEffect = DevExpress.CodeRush.UserControls.TextChangeEffect.None;
			this.codeView1.TopLine = 0;
			this.codeView1.TransitionTime = 900;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(6, 35);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Emphasis:";
			// 
			// rbnHighlight
			// 
			this.rbnHighlight.Location = new System.Drawing.Point(16, 112);
			this.rbnHighlight.Name = "rbnHighlight";
			this.rbnHighlight.Properties.Caption = "Highlight";
			this.rbnHighlight.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Default;
			this.rbnHighlight.Properties.RadioGroupIndex = 0;
			this.rbnHighlight.Size = new System.Drawing.Size(127, 18);
			this.rbnHighlight.TabIndex = 6;
			this.rbnHighlight.TabStop = false;
			this.rbnHighlight.CheckedChanged += new System.EventHandler(this.EmphasisChanged);
			// 
			// rbnAdjustContrast
			// 
			this.rbnAdjustContrast.Location = new System.Drawing.Point(16, 51);
			this.rbnAdjustContrast.Name = "rbnAdjustContrast";
			this.rbnAdjustContrast.Properties.Caption = "Adjust contrast";
			this.rbnAdjustContrast.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Default;
			this.rbnAdjustContrast.Properties.RadioGroupIndex = 0;
			this.rbnAdjustContrast.Size = new System.Drawing.Size(167, 18);
			this.rbnAdjustContrast.TabIndex = 1;
			this.rbnAdjustContrast.TabStop = false;
			this.rbnAdjustContrast.CheckedChanged += new System.EventHandler(this.EmphasisChanged);
			// 
			// lblSample
			// 
			this.lblSample.Location = new System.Drawing.Point(6, 327);
			this.lblSample.Name = "lblSample";
			this.lblSample.Size = new System.Drawing.Size(38, 13);
			this.lblSample.TabIndex = 10;
			this.lblSample.Text = "Sample:";
			// 
			// rbnUseDefaultBackground
			// 
			this.rbnUseDefaultBackground.Location = new System.Drawing.Point(15, 21);
			this.rbnUseDefaultBackground.Name = "rbnUseDefaultBackground";
			this.rbnUseDefaultBackground.Properties.Caption = "Use default background color";
			this.rbnUseDefaultBackground.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Default;
			this.rbnUseDefaultBackground.Properties.RadioGroupIndex = 1;
			this.rbnUseDefaultBackground.Size = new System.Drawing.Size(278, 18);
			this.rbnUseDefaultBackground.TabIndex = 1;
			this.rbnUseDefaultBackground.TabStop = false;
			this.rbnUseDefaultBackground.CheckedChanged += new System.EventHandler(this.BackgroundColorChanged);
			// 
			// pnlBackground
			// 
			this.pnlBackground.Controls.Add(this.label2);
			this.pnlBackground.Controls.Add(this.clrBackground);
			this.pnlBackground.Controls.Add(this.rbnCustomBackgroundColor);
			this.pnlBackground.Controls.Add(this.rbnUseDefaultBackground);
			this.pnlBackground.Location = new System.Drawing.Point(34, 142);
			this.pnlBackground.Name = "pnlBackground";
			this.pnlBackground.Size = new System.Drawing.Size(420, 71);
			this.pnlBackground.TabIndex = 7;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(4, 4);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(60, 13);
			this.label2.TabIndex = 0;
			this.label2.Text = "Background:";
			// 
			// rbnCustomBackgroundColor
			// 
			this.rbnCustomBackgroundColor.Location = new System.Drawing.Point(15, 45);
			this.rbnCustomBackgroundColor.Name = "rbnCustomBackgroundColor";
			this.rbnCustomBackgroundColor.Properties.Caption = "Use custom color:";
			this.rbnCustomBackgroundColor.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Default;
			this.rbnCustomBackgroundColor.Properties.RadioGroupIndex = 1;
			this.rbnCustomBackgroundColor.Size = new System.Drawing.Size(156, 18);
			this.rbnCustomBackgroundColor.TabIndex = 2;
			this.rbnCustomBackgroundColor.TabStop = false;
			this.rbnCustomBackgroundColor.CheckedChanged += new System.EventHandler(this.BackgroundColorChanged);
			// 
			// pnlText
			// 
			this.pnlText.Controls.Add(this.label3);
			this.pnlText.Controls.Add(this.clrText);
			this.pnlText.Controls.Add(this.rbnCustomTextColor);
			this.pnlText.Controls.Add(this.rbnUseDefaultText);
			this.pnlText.Location = new System.Drawing.Point(34, 219);
			this.pnlText.Name = "pnlText";
			this.pnlText.Size = new System.Drawing.Size(420, 71);
			this.pnlText.TabIndex = 8;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(4, 5);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(26, 13);
			this.label3.TabIndex = 0;
			this.label3.Text = "Text:";
			// 
			// clrText
			// 
			this.clrText.Color = System.Drawing.SystemColors.Control;
			this.clrText.Cursor = System.Windows.Forms.Cursors.Hand;
			this.clrText.DropDownOnMouseHover = false;
			this.clrText.InternalCloseOnLostFocus = true;
			this.clrText.InternalCloseOnOuterMouseClick = true;
			this.clrText.Location = new System.Drawing.Point(184, 47);
			this.clrText.Name = "clrText";
			this.clrText.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Down)});
			this.clrText.Properties.PopupSizeable = false;
			this.clrText.Properties.ShowPopupCloseButton = false;
			this.clrText.ShowColorName = false;
			this.clrText.Size = new System.Drawing.Size(194, 20);
			this.clrText.TabIndex = 3;
			this.clrText.ToolTip = null;
			this.clrText.ColorChange += new System.EventHandler(this.clrText_ColorChange);
			// 
			// rbnCustomTextColor
			// 
			this.rbnCustomTextColor.Location = new System.Drawing.Point(15, 45);
			this.rbnCustomTextColor.Name = "rbnCustomTextColor";
			this.rbnCustomTextColor.Properties.Caption = "Use custom color:";
			this.rbnCustomTextColor.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Default;
			this.rbnCustomTextColor.Properties.RadioGroupIndex = 2;
			this.rbnCustomTextColor.Size = new System.Drawing.Size(156, 18);
			this.rbnCustomTextColor.TabIndex = 2;
			this.rbnCustomTextColor.TabStop = false;
			this.rbnCustomTextColor.CheckedChanged += new System.EventHandler(this.TextColorChanged);
			// 
			// rbnUseDefaultText
			// 
			this.rbnUseDefaultText.Location = new System.Drawing.Point(15, 21);
			this.rbnUseDefaultText.Name = "rbnUseDefaultText";
			this.rbnUseDefaultText.Properties.Caption = "Use default text color";
			this.rbnUseDefaultText.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Default;
			this.rbnUseDefaultText.Properties.RadioGroupIndex = 2;
			this.rbnUseDefaultText.Size = new System.Drawing.Size(253, 18);
			this.rbnUseDefaultText.TabIndex = 1;
			this.rbnUseDefaultText.TabStop = false;
			this.rbnUseDefaultText.CheckedChanged += new System.EventHandler(this.TextColorChanged);
			// 
			// pnlBorder
			// 
			this.pnlBorder.Controls.Add(this.label4);
			this.pnlBorder.Controls.Add(this.chkDrawBorder);
			this.pnlBorder.Controls.Add(this.clrBorder);
			this.pnlBorder.Location = new System.Drawing.Point(34, 296);
			this.pnlBorder.Name = "pnlBorder";
			this.pnlBorder.Size = new System.Drawing.Size(420, 28);
			this.pnlBorder.TabIndex = 9;
			// 
			// label4
			// 
			this.label4.Appearance.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Near;
			this.label4.Appearance.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
			this.label4.Location = new System.Drawing.Point(105, 6);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(29, 13);
			this.label4.TabIndex = 1;
			this.label4.Text = "Color:";
			// 
			// chkDrawBorder
			// 
			this.chkDrawBorder.Location = new System.Drawing.Point(2, 4);
			this.chkDrawBorder.Name = "chkDrawBorder";
			this.chkDrawBorder.Properties.Caption = "Draw Border";
			this.chkDrawBorder.Size = new System.Drawing.Size(104, 18);
			this.chkDrawBorder.TabIndex = 0;
			this.chkDrawBorder.CheckedChanged += new System.EventHandler(this.DrawBorderChanged);
			// 
			// clrBorder
			// 
			this.clrBorder.Color = System.Drawing.SystemColors.Control;
			this.clrBorder.Cursor = System.Windows.Forms.Cursors.Hand;
			this.clrBorder.DropDownOnMouseHover = false;
			this.clrBorder.InternalCloseOnLostFocus = true;
			this.clrBorder.InternalCloseOnOuterMouseClick = true;
			this.clrBorder.Location = new System.Drawing.Point(184, 4);
			this.clrBorder.Name = "clrBorder";
			this.clrBorder.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Down)});
			this.clrBorder.Properties.PopupSizeable = false;
			this.clrBorder.Properties.ShowPopupCloseButton = false;
			this.clrBorder.ShowColorName = false;
			this.clrBorder.Size = new System.Drawing.Size(194, 20);
			this.clrBorder.TabIndex = 2;
			this.clrBorder.ToolTip = null;
			this.clrBorder.ColorChange += new System.EventHandler(this.clrBorder_ColorChange);
			// 
			// trkContrast
			// 
			this.trkContrast.EditValue = null;
			this.trkContrast.Location = new System.Drawing.Point(74, 73);
			this.trkContrast.Name = "trkContrast";
			this.trkContrast.Properties.Maximum = 100;
			this.trkContrast.Properties.TickFrequency = 5;
			this.trkContrast.Size = new System.Drawing.Size(153, 45);
			this.trkContrast.TabIndex = 3;
			this.trkContrast.ValueChanged += new System.EventHandler(this.trkContrast_Scroll);
			// 
			// trkLineContrast
			// 
			this.trkLineContrast.EditValue = null;
			this.trkLineContrast.Location = new System.Drawing.Point(300, 73);
			this.trkLineContrast.Name = "trkLineContrast";
			this.trkLineContrast.Properties.Maximum = 100;
			this.trkLineContrast.Properties.TickFrequency = 5;
			this.trkLineContrast.Size = new System.Drawing.Size(153, 45);
			this.trkLineContrast.TabIndex = 5;
			this.trkLineContrast.ValueChanged += new System.EventHandler(this.trkContrast_Scroll);
			// 
			// lblBorder
			// 
			this.lblBorder.Location = new System.Drawing.Point(248, 82);
			this.lblBorder.Name = "lblBorder";
			this.lblBorder.Size = new System.Drawing.Size(36, 13);
			this.lblBorder.TabIndex = 4;
			this.lblBorder.Text = "Border:";
			// 
			// lblCode
			// 
			this.lblCode.Location = new System.Drawing.Point(33, 82);
			this.lblCode.Name = "lblCode";
			this.lblCode.Size = new System.Drawing.Size(29, 13);
			this.lblCode.TabIndex = 2;
			this.lblCode.Text = "Code:";
			// 
			// chkDrawShadows
			// 
			this.chkDrawShadows.Location = new System.Drawing.Point(9, 15);
			this.chkDrawShadows.Name = "chkDrawShadows";
			this.chkDrawShadows.Properties.Caption = "Draw shadows";
			this.chkDrawShadows.Size = new System.Drawing.Size(96, 18);
			this.chkDrawShadows.TabIndex = 3;
			this.chkDrawShadows.CheckedChanged += new System.EventHandler(this.chkDrawShadows_CheckedChanged);
			// 
			// OptCodePreviews
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.rbnHighlight);
			this.Controls.Add(this.chkDrawShadows);
			this.Controls.Add(this.lblCode);
			this.Controls.Add(this.lblBorder);
			this.Controls.Add(this.trkLineContrast);
			this.Controls.Add(this.trkContrast);
			this.Controls.Add(this.pnlBorder);
			this.Controls.Add(this.pnlText);
			this.Controls.Add(this.pnlBackground);
			this.Controls.Add(this.lblSample);
			this.Controls.Add(this.rbnAdjustContrast);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.codeView1);
			this.Name = "OptCodePreviews";
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptCodePreviews_CommitChanges);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptCodePreviews_PreparePage);
			this.CancelChanges += new DevExpress.CodeRush.Core.OptionsPage.CancelChangesEventHandler(this.OptCodePreviews_CancelChanges);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptCodePreviews_RestoreDefaults);
			((System.ComponentModel.ISupportInitialize)(this.clrBackground.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.codeView1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnHighlight.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnAdjustContrast.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnUseDefaultBackground.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlBackground)).EndInit();
			this.pnlBackground.ResumeLayout(false);
			this.pnlBackground.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.rbnCustomBackgroundColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlText)).EndInit();
			this.pnlText.ResumeLayout(false);
			this.pnlText.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.clrText.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnCustomTextColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnUseDefaultText.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlBorder)).EndInit();
			this.pnlBorder.ResumeLayout(false);
			this.pnlBorder.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkDrawBorder.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clrBorder.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trkContrast.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trkContrast)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trkLineContrast.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trkLineContrast)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkDrawShadows.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The subscription made in PreparePage is removed here whether or not disposing is
			// true.
			EventNexus.ColorSettingsChanged -= new ColorSettingsChangedEventHandler(ehColorSettingsChanged);
			
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Private methods
		/// <summary>
		/// Fallback when the sample can't be rendered: the label and code view are hidden rather
		/// than left showing stale or empty code.
		/// </summary>
		private void DisableSampleControls()
		{
			lblSample.Visible = false;
			codeView1.Visible = false;
		}
		/// <summary>
		/// Redraws codeView1 after each settings change. A missing C# language setup or any
		/// exception while rendering hides the sample instead of failing the page.
		/// </summary>
		public void UpdatePreview()
		{
			string LanguageID = "CSharp";
			if(CodeRush.VSSettings.GetLanguageSettings(LanguageID) == null)
			{
				DisableSampleControls();
				return;
			}
			try
			{	
				#region Sample code
				string Code = @"		private void EnableControls()
		{
			bool highlightChecked = rbnHighlight.Checked;
			pnlBackground.Enabled = highlightChecked;
			pnlText.Enabled = highlightChecked;
			pnlBorder.Enabled = highlightChecked;
			trkContrast.Enabled = rbnAdjustContrast.Checked;
		}
";
				#endregion
				SourceRange theRange = new SourceRange(3, 28, 3, 48); 
				codeView1.ShowCode(SourcePoint.Empty, Code, LanguageID, new SourceRange[] { theRange });
			}
			catch
			{
				DisableSampleControls();
			}			
		}
		/// <summary>
		/// Reads only the current check states, not the settings, so it must run after
		/// UpdateControls has synced the controls. Background and text panels and the border panel
		/// follow Highlight; both trackbars and their labels follow Adjust contrast.
		/// </summary>
		private void EnableControls()
		{
			bool highlightChecked = rbnHighlight.Checked;
			pnlBackground.Enabled = highlightChecked;
			pnlText.Enabled = highlightChecked;
			pnlBorder.Enabled = highlightChecked;
			bool adjustChecked = rbnAdjustContrast.Checked;
			trkContrast.Enabled = adjustChecked;
			trkLineContrast.Enabled = adjustChecked;	
			lblBorder.Enabled = adjustChecked;
			lblCode.Enabled = adjustChecked;
			clrBackground.Enabled = rbnCustomBackgroundColor.Checked;
			clrText.Enabled = rbnCustomTextColor.Checked;
			clrBorder.Enabled = chkDrawBorder.Checked;
		}
		/// <summary>
		/// Both style options share radio group 0, so a click can raise this for both. Any state
		/// where Adjust contrast is not checked maps to Highlight.
		/// </summary>
		private void EmphasisChanged(object sender, System.EventArgs e)
		{
			if(_InnerChanging)
				return;
			if(rbnAdjustContrast.Checked)
				CodeEmphasisSettings.Instance.Style = EmphasisStyle.UseContrast;
			else if(rbnHighlight.Checked)
				CodeEmphasisSettings.Instance.Style = EmphasisStyle.Highlight;
			else
                CodeEmphasisSettings.Instance.Style = EmphasisStyle.Highlight;
			UpdateControls();
			EnableControls();
			UpdatePreview();
		}
		/// <summary>
		/// Custom color copies the swatch's current color. Default binds to the editor's Background
		/// setting, and if that lookup returns null the setting is left as it was, which the
		/// following UpdateControls then shows.
		/// </summary>
		private void BackgroundColorChanged(object sender, System.EventArgs e)
		{
			if(_InnerChanging)
				return;
			clrBackground.Enabled = rbnCustomBackgroundColor.Checked;
			if(rbnCustomBackgroundColor.Checked)
				CodeEmphasisSettings.Instance.BackgroundHighlightColor = clrBackground.Color;
			else
			{
				ColorSetting cs = CodeRush.Color.GetColorSetting(STR_TextEditor, STR_Background);
				if(cs != null)				
					CodeEmphasisSettings.Instance.BackgroundHighlightColorSetting.Binding = cs;
			}
			UpdateControls();
			UpdatePreview();
		}
		/// <summary>
		/// Same scheme as BackgroundColorChanged, applied to the foreground highlight color and the
		/// editor's Foreground setting.
		/// </summary>
		private void TextColorChanged(object sender, System.EventArgs e)
		{
			if(_InnerChanging)
				return;
			clrText.Enabled = rbnCustomTextColor.Checked;
			if(rbnCustomTextColor.Checked)
				CodeEmphasisSettings.Instance.ForegroundHighlightColor = clrText.Color;
			else
			{
				ColorSetting cs = CodeRush.Color.GetColorSetting(STR_TextEditor, STR_Foreground);
				if(cs != null)
					CodeEmphasisSettings.Instance.ForegroundHighlightColorSetting.Binding = cs;
			}
			UpdateControls();
			UpdatePreview();
		}
		/// <summary>
		/// Unchecking also clears the border color to Color.Empty, which UpdateControls reads as no
		/// border; checking copies the swatch's color back and moves focus to the swatch.
		/// </summary>
		private void DrawBorderChanged(object sender, System.EventArgs e)
		{
			if(_InnerChanging)
				return;
			clrBorder.Enabled = chkDrawBorder.Checked;
			if(clrBorder.Enabled)
				clrBorder.Focus();
			CodeEmphasisSettings.Instance.DrawBorder = chkDrawBorder.Checked;
			if(chkDrawBorder.Checked == false)
				CodeEmphasisSettings.Instance.BorderHighlightColor = Color.Empty;
			else
				CodeEmphasisSettings.Instance.BorderHighlightColor = clrBorder.Color;
			UpdateControls();
			UpdatePreview();
		}
		/// <summary>
		/// Shared by both trackbars, so each event writes both values. A Maximum of 100 keeps the
		/// cast to byte in range.
		/// </summary>
		private void trkContrast_Scroll(object sender, System.EventArgs e)
		{
			if(_InnerChanging)
				return;
			CodeEmphasisSettings.Instance.LowContrastBlendPercent = (byte)trkContrast.Value;
			CodeEmphasisSettings.Instance.EvenLowerContrastBlendPercent = (byte)trkLineContrast.Value;
			UpdateControls();
			UpdatePreview();
		}
		/// <summary>
		/// The flag is held only around the write so that any guarded handler reached during it
		/// returns early; the page is then refreshed once explicitly.
		/// </summary>
		private void clrBackground_ColorChange(object sender, System.EventArgs e)
		{
			if(_InnerChanging)
				return;
			_InnerChanging = true;
			CodeEmphasisSettings.Instance.BackgroundHighlightColor = clrBackground.Color;
			_InnerChanging = false;
			EnableControls();
			UpdateControls();
			UpdatePreview();
		}
		private void clrText_ColorChange(object sender, System.EventArgs e)
		{
			if(_InnerChanging)
				return;
			_InnerChanging = true;
			CodeEmphasisSettings.Instance.ForegroundHighlightColor = clrText.Color;
			_InnerChanging = false;
			EnableControls();
			UpdateControls();
			UpdatePreview();
		}
		private void clrBorder_ColorChange(object sender, System.EventArgs e)
		{
			if(_InnerChanging)
				return;
			_InnerChanging = true;
			CodeEmphasisSettings.Instance.BorderHighlightColor = clrBorder.Color;
			_InnerChanging = false;
			EnableControls();
			UpdateControls();
			UpdatePreview();
		}
		/// <summary>
		/// Only stores the flag; unlike the other handlers it neither refreshes the controls nor
		/// redraws the sample.
		/// </summary>
		private void chkDrawShadows_CheckedChanged(object sender, System.EventArgs e)
		{
			if(_InnerChanging)
				return;
			CodeEmphasisSettings.Instance.DrawShadows = chkDrawShadows.Checked;
		}
		/// <summary>
		/// Copies the settings into the controls with the flag set, so the change events this
		/// raises are ignored; finally clears the flag even if a step throws.
		/// </summary>
		private void UpdateControls()
		{
			if(_InnerChanging)
				return;
			_InnerChanging = true;
			try
			{
				rbnHighlight.Checked = CodeEmphasisSettings.Instance.Style == EmphasisStyle.Highlight;
				rbnAdjustContrast.Checked = CodeEmphasisSettings.Instance.Style == EmphasisStyle.UseContrast;
				// A style that is neither Highlight nor UseContrast still leaves one option
				// checked, Highlight.
				if(!rbnAdjustContrast.Checked && !rbnHighlight.Checked)
					rbnHighlight.Checked = true;
				trkContrast.Value = CodeEmphasisSettings.Instance.LowContrastBlendPercent;
                trkLineContrast.Value = CodeEmphasisSettings.Instance.EvenLowerContrastBlendPercent;
				ColorSetting cs = CodeEmphasisSettings.Instance.BackgroundHighlightColorSetting;
				// Default background is detected only by a binding to the Text Editor group's
				// Background setting; any other binding counts as custom.
				rbnUseDefaultBackground.Checked = cs != null && cs.Binding != null && cs.Binding.Name == STR_Background && cs.Binding.ParentGroup.Name == STR_TextEditor;
                clrBackground.Color = CodeEmphasisSettings.Instance.BackgroundHighlightColor;
				cs = CodeEmphasisSettings.Instance.ForegroundHighlightColorSetting;
				rbnUseDefaultText.Checked = cs != null && cs.Binding != null && cs.Binding.Name == STR_Foreground && cs.Binding.ParentGroup.Name == STR_TextEditor;
				clrText.Color = cs.Color;
				rbnCustomBackgroundColor.Checked = !rbnUseDefaultBackground.Checked;
				rbnCustomTextColor.Checked = !rbnUseDefaultText.Checked;
                clrBorder.Color = CodeEmphasisSettings.Instance.BorderHighlightColor;
				// Checked only when a border color is set and DrawBorder is true. For example,
				// DrawBorder true with Color.Empty shows unchecked.
				chkDrawBorder.Checked = CodeEmphasisSettings.Instance.BorderHighlightColor != Color.Empty && CodeEmphasisSettings.Instance.DrawBorder == true;
				chkDrawShadows.Checked = CodeEmphasisSettings.Instance.DrawShadows;
			}	
			finally
			{
				_InnerChanging = false;
			}
		}
		#endregion
		/// <summary>
		/// Reloads the settings from storage and invalidates the painter's pens so new colors are
		/// used, then refreshes the page in the usual order.
		/// </summary>
		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
		{
			CodeEmphasisSettings.Instance.Load();
			SyntaxPainter.InvalidatePens();
		    UpdateControls();
			EnableControls();
			UpdatePreview();
		}
		#region Events
		private void OptCodePreviews_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			// Subscribed on each prepare and removed in Dispose.
			EventNexus.ColorSettingsChanged += new ColorSettingsChangedEventHandler(ehColorSettingsChanged);
			CodeEmphasisSettings.Instance.OnPrepareOptionsPage();
			UpdateControls();
			EnableControls();
			UpdatePreview();
		}

		private void OptCodePreviews_CommitChanges(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
		{
			CodeEmphasisSettings.Instance.CommitChanges();	
		}

		private void OptCodePreviews_CancelChanges(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
		{
			CodeEmphasisSettings.Instance.CancelChanges();
		}

		private void OptCodePreviews_RestoreDefaults(object sender, DevExpress.CodeRush.Core.OptionsPageEventArgs ea)
		{
			// Held across the reset so that guarded handlers triggered during it do nothing; the
			// page is refreshed once afterwards.
			_InnerChanging = true;
			try
			{
				CodeEmphasisSettings.Instance.RestoreDefaults();
            }
			finally
			{
				_InnerChanging = false;
			}
			UpdateControls();
			EnableControls();
			UpdatePreview();		
		}
		#endregion

		/// <summary>
		/// Refreshes the page when color settings change outside its own updates; changes made
		/// while the flag is set are skipped.
		/// </summary>
		private void ehColorSettingsChanged(ColorSettingsChangedEventArgs ea)
		{
			if(_InnerChanging)
				return;	
			UpdateControls();
			EnableControls();
			UpdatePreview();
		}
	}
}
