using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.CodeRush.UserControls;

namespace CR_XmlDocCommentPainter
{
    public partial class OptXmlCommentPainter
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblFontName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel2;
        private ListBoxControl lstTags;
        private System.Windows.Forms.Label label3;
        private DevExpress.CodeRush.UserControls.PreviewPanel pnlPreview;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private CheckEdit chkEnabled;
        private ColorSwatch clrBackground;
        private CheckEdit rbnItalicStyle;
        private CheckEdit rbnBoldStyle;
        private CheckEdit rbnRegularStyle;
        private ColorSwatch clrFontColor;
        private ComboBoxEdit cmbNameFont;
        private CheckEdit chkQuickEnable;

        private void InitializeComponent()
        {
            this.clrFontColor = new DevExpress.CodeRush.UserControls.ColorSwatch();
            this.pnlPreview = new DevExpress.CodeRush.UserControls.PreviewPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.lblFontName = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.chkQuickEnable = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.cmbNameFont = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
            this.rbnItalicStyle = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbnBoldStyle = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbnRegularStyle = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.lstTags = new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl();
            this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.label3 = new System.Windows.Forms.Label();
            this.clrBackground = new DevExpress.CodeRush.UserControls.ColorSwatch();
            this.label4 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.clrFontColor.Properties)).BeginInit();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmbNameFont.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnItalicStyle.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnBoldStyle.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnRegularStyle.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lstTags)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrBackground.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // clrFontColor
            // 
            this.clrFontColor.Color = System.Drawing.SystemColors.Control;
            this.clrFontColor.Cursor = System.Windows.Forms.Cursors.Hand;
            this.clrFontColor.DropDownOnMouseHover = false;
            this.clrFontColor.EditValue = "colorSwatch1";
            this.clrFontColor.InternalCloseOnLostFocus = true;
            this.clrFontColor.InternalCloseOnOuterMouseClick = true;
            this.clrFontColor.Location = new System.Drawing.Point(103, 140);
            this.clrFontColor.Name = "clrFontColor";
            this.clrFontColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.clrFontColor.Properties.PopupSizeable = false;
            this.clrFontColor.Properties.ShowPopupCloseButton = false;
            this.clrFontColor.ShowColorName = false;
            this.clrFontColor.Size = new System.Drawing.Size(152, 20);
            this.clrFontColor.TabIndex = 0;
            this.clrFontColor.ToolTip = null;
            this.clrFontColor.ColorChange += new System.EventHandler(this.clrFontColor_ColorChange);
            // 
            // pnlPreview
            // 
            this.pnlPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlPreview.BorderColor = System.Drawing.SystemColors.ControlDark;
            this.pnlPreview.Location = new System.Drawing.Point(8, 252);
            this.pnlPreview.Name = "pnlPreview";
            this.pnlPreview.Size = new System.Drawing.Size(513, 220);
            this.pnlPreview.TabIndex = 1;
            this.pnlPreview.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlPreview_Paint);
            this.pnlPreview.Resize += new System.EventHandler(this.pnlPreview_Resize);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 236);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 23);
            this.label1.TabIndex = 2;
            this.label1.Text = "Preview";
            // 
            // lblFontName
            // 
            this.lblFontName.AutoSize = true;
            this.lblFontName.Location = new System.Drawing.Point(6, 23);
            this.lblFontName.Name = "lblFontName";
            this.lblFontName.Size = new System.Drawing.Size(38, 13);
            this.lblFontName.TabIndex = 8;
            this.lblFontName.Text = "Name:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 140);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(36, 13);
            this.label2.TabIndex = 12;
            this.label2.Text = "Color:";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.chkQuickEnable);
            this.panel2.Controls.Add(this.cmbNameFont);
            this.panel2.Controls.Add(this.rbnItalicStyle);
            this.panel2.Controls.Add(this.rbnBoldStyle);
            this.panel2.Controls.Add(this.rbnRegularStyle);
            this.panel2.Controls.Add(this.label5);
            this.panel2.Controls.Add(this.clrFontColor);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.label6);
            this.panel2.Controls.Add(this.lblFontName);
            this.panel2.Location = new System.Drawing.Point(185, 52);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(335, 181);
            this.panel2.TabIndex = 13;
            // 
            // chkQuickEnable
            // 
            this.chkQuickEnable.AutoSize = true;
            this.chkQuickEnable.Location = new System.Drawing.Point(35, 114);
            this.chkQuickEnable.Name = "chkQuickEnable";
            this.chkQuickEnable.Size = new System.Drawing.Size(128, 17);
            this.chkQuickEnable.TabIndex = 20;
            this.chkQuickEnable.Text = "XML comment painter";
            this.chkQuickEnable.Visible = false;
            // 
            // cmbNameFont
            // 
            this.cmbNameFont.EditValue = "Impact";
            this.cmbNameFont.Location = new System.Drawing.Point(103, 23);
            this.cmbNameFont.Name = "cmbNameFont";
            this.cmbNameFont.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbNameFont.Size = new System.Drawing.Size(204, 20);
            this.cmbNameFont.TabIndex = 19;
            this.cmbNameFont.SelectedIndexChanged += new System.EventHandler(this.cmbNameFont_SelectedIndexChanged);
            this.cmbNameFont.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.cmbNameFont_QueryPopUp);
            // 
            // rbnItalicStyle
            // 
            this.rbnItalicStyle.Location = new System.Drawing.Point(103, 104);
            this.rbnItalicStyle.Name = "rbnItalicStyle";
            this.rbnItalicStyle.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbnItalicStyle.Properties.Appearance.Options.UseFont = true;
            this.rbnItalicStyle.Properties.Caption = "Italic";
            this.rbnItalicStyle.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbnItalicStyle.Properties.RadioGroupIndex = 0;
            this.rbnItalicStyle.Size = new System.Drawing.Size(75, 18);
            this.rbnItalicStyle.TabIndex = 16;
            this.rbnItalicStyle.TabStop = false;
            this.rbnItalicStyle.CheckedChanged += new System.EventHandler(this.rbnRegularStyle_CheckedChanged);
            // 
            // rbnBoldStyle
            // 
            this.rbnBoldStyle.Location = new System.Drawing.Point(103, 80);
            this.rbnBoldStyle.Name = "rbnBoldStyle";
            this.rbnBoldStyle.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbnBoldStyle.Properties.Appearance.Options.UseFont = true;
            this.rbnBoldStyle.Properties.Caption = "Bold";
            this.rbnBoldStyle.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbnBoldStyle.Properties.RadioGroupIndex = 0;
            this.rbnBoldStyle.Size = new System.Drawing.Size(75, 18);
            this.rbnBoldStyle.TabIndex = 15;
            this.rbnBoldStyle.TabStop = false;
            this.rbnBoldStyle.CheckedChanged += new System.EventHandler(this.rbnRegularStyle_CheckedChanged);
            // 
            // rbnRegularStyle
            // 
            this.rbnRegularStyle.EditValue = true;
            this.rbnRegularStyle.Location = new System.Drawing.Point(103, 56);
            this.rbnRegularStyle.Name = "rbnRegularStyle";
            this.rbnRegularStyle.Properties.Caption = "Regular";
            this.rbnRegularStyle.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbnRegularStyle.Properties.RadioGroupIndex = 0;
            this.rbnRegularStyle.Size = new System.Drawing.Size(75, 18);
            this.rbnRegularStyle.TabIndex = 14;
            this.rbnRegularStyle.CheckedChanged += new System.EventHandler(this.rbnRegularStyle_CheckedChanged);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(6, 56);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(98, 23);
            this.label5.TabIndex = 13;
            this.label5.Text = "Style:";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(0, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(100, 23);
            this.label6.TabIndex = 18;
            this.label6.Text = "Font";
            // 
            // lstTags
            // 
            this.lstTags.Location = new System.Drawing.Point(8, 60);
            this.lstTags.Name = "lstTags";
            this.lstTags.Size = new System.Drawing.Size(160, 173);
            this.lstTags.TabIndex = 14;
            this.lstTags.SelectedIndexChanged += new System.EventHandler(this.lstTags_SelectedIndexChanged);
            // 
            // chkEnabled
            // 
            this.chkEnabled.Location = new System.Drawing.Point(8, 8);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Properties.Caption = "Enabled";
            this.chkEnabled.Size = new System.Drawing.Size(75, 18);
            this.chkEnabled.TabIndex = 15;
            this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 40);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(100, 23);
            this.label3.TabIndex = 16;
            this.label3.Text = "Tag";
            // 
            // clrBackground
            // 
            this.clrBackground.Color = System.Drawing.SystemColors.Control;
            this.clrBackground.Cursor = System.Windows.Forms.Cursors.Hand;
            this.clrBackground.DropDownOnMouseHover = false;
            this.clrBackground.EditValue = "";
            this.clrBackground.InternalCloseOnLostFocus = true;
            this.clrBackground.InternalCloseOnOuterMouseClick = true;
            this.clrBackground.Location = new System.Drawing.Point(300, 8);
            this.clrBackground.Name = "clrBackground";
            this.clrBackground.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.clrBackground.Properties.PopupSizeable = false;
            this.clrBackground.Properties.ShowPopupCloseButton = false;
            this.clrBackground.ShowColorName = false;
            this.clrBackground.Size = new System.Drawing.Size(140, 20);
            this.clrBackground.TabIndex = 17;
            this.clrBackground.ToolTip = null;
            this.clrBackground.ColorChange += new System.EventHandler(this.clrBackground_ColorChange);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(185, 10);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(95, 13);
            this.label4.TabIndex = 18;
            this.label4.Text = "Background Color:";
            // 
            // OptXmlCommentPainter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.clrBackground);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.chkEnabled);
            this.Controls.Add(this.lstTags);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.pnlPreview);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Name = "OptXmlCommentPainter";
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptXmlCommentPainter_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptXmlCommentPainter_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptXmlCommentPainter_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.clrFontColor.Properties)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmbNameFont.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnItalicStyle.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnBoldStyle.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbnRegularStyle.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lstTags)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrBackground.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
