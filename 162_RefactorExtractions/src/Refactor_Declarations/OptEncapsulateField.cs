/*
 * An options page for the Encapsulate Field refactoring that moves settings between radio-style
 * CheckEdit controls and CodeRush option storage under the "Editor\Refactoring" / "Encapsulate
 * Field" key. PreparePage and HandleOptionsChanged load an EncapsulateFieldOptions from the
 * storage they receive and push it into the controls through TransferOptionsToUI. CommitChanges
 * builds a fresh options object from the controls with GetOptionsFromUI and saves it.
 * RestoreDefaults only refills the controls from EncapsulateFieldOptions.Default, so the defaults
 * are written only at the next commit. RadioGroupIndex 1 holds the insert position, 2 the
 * reference replacement, 3 the property visibility and 4 the field visibility.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Parser;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Declarations {
	public class OptEncapsulateField : OptionsPage {
        private System.ComponentModel.Container components = null;
        private CheckEdit rbUsePicker;
        private CheckEdit rbBelow;
        private CheckEdit rbAbove;
        private System.Windows.Forms.Label label1;
        private CheckEdit rbNone;
        private CheckEdit rbManual;
        private CheckEdit rbAutomatic;
        private System.Windows.Forms.Label lblReplace;
        private CheckEdit cbChangeFieldVisibility;
        private System.Windows.Forms.Label label2;
        private CheckEdit cbUseSourceVisibility;
        private CheckEdit cbDoNotChange;
        private LabelControl lblcbFieldVisibilityOptions;
        private HyperLinkEdit btnFieldVisibilityCodeStyle;
        private LabelControl lblFieldVisibilityMatch;
        private LabelControl lblPublicPropertyOptions;
        private HyperLinkEdit btnPublicPropertyCodeStyle;
        private LabelControl lblPublicPropertyMatch;
        private CheckEdit cbPublicProperty;
        private CheckEdit cbFieldVisibilityAccordingOptions;
        private System.Windows.Forms.Label lblInsertCode;

        public OptEncapsulateField() {
            InitializeComponent();
        }
        protected override void Initialize() {
            base.Initialize();
            // Gives the borderless Code Style links the page's background colour.
            btnFieldVisibilityCodeStyle.BackColor = this.BackColor;
            btnPublicPropertyCodeStyle.BackColor = this.BackColor;
        }
        public static string GetCategory() {
            return @"Editor\Refactoring";
        }
        public static string GetPageName() {
            return "Encapsulate Field";
        }
        /// <summary>
        /// Each access calls GetStorage again, and the caller disposes the result, as the static
        /// LoadOptions() does with using.
        /// </summary>
        public static DecoupledStorage Storage {
            get {
                return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
            }
        }
        public override string Category { get { return GetCategory(); } }
        public override string PageName { get { return GetPageName(); } }

        private void InitializeComponent() {
            this.rbUsePicker = new CheckEdit();
            this.rbBelow = new CheckEdit();
            this.rbAbove = new CheckEdit();
            this.lblInsertCode = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.rbNone = new CheckEdit();
            this.rbManual = new CheckEdit();
            this.rbAutomatic = new CheckEdit();
            this.lblReplace = new System.Windows.Forms.Label();
            this.cbChangeFieldVisibility = new CheckEdit();
            this.label2 = new System.Windows.Forms.Label();
            this.cbUseSourceVisibility = new CheckEdit();
            this.cbDoNotChange = new CheckEdit();
            this.lblcbFieldVisibilityOptions = new LabelControl();
            this.btnFieldVisibilityCodeStyle = new HyperLinkEdit();
            this.lblFieldVisibilityMatch = new LabelControl();
            this.lblPublicPropertyOptions = new LabelControl();
            this.btnPublicPropertyCodeStyle = new HyperLinkEdit();
            this.lblPublicPropertyMatch = new LabelControl();
            this.cbPublicProperty = new CheckEdit();
            this.cbFieldVisibilityAccordingOptions = new CheckEdit();
            ((ISupportInitialize)(this.rbUsePicker.Properties)).BeginInit();
            ((ISupportInitialize)(this.rbBelow.Properties)).BeginInit();
            ((ISupportInitialize)(this.rbAbove.Properties)).BeginInit();
            ((ISupportInitialize)(this.rbNone.Properties)).BeginInit();
            ((ISupportInitialize)(this.rbManual.Properties)).BeginInit();
            ((ISupportInitialize)(this.rbAutomatic.Properties)).BeginInit();
            ((ISupportInitialize)(this.cbChangeFieldVisibility.Properties)).BeginInit();
            ((ISupportInitialize)(this.cbUseSourceVisibility.Properties)).BeginInit();
            ((ISupportInitialize)(this.cbDoNotChange.Properties)).BeginInit();
            ((ISupportInitialize)(this.btnFieldVisibilityCodeStyle.Properties)).BeginInit();
            ((ISupportInitialize)(this.btnPublicPropertyCodeStyle.Properties)).BeginInit();
            ((ISupportInitialize)(this.cbPublicProperty.Properties)).BeginInit();
            ((ISupportInitialize)(this.cbFieldVisibilityAccordingOptions.Properties)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // rbUsePicker
            // 
            this.rbUsePicker.EditValue = true;
            this.rbUsePicker.Location = new Point(24, 96);
            this.rbUsePicker.Name = "rbUsePicker";
            this.rbUsePicker.Properties.Caption = "At the location I choose with the target picker";
            this.rbUsePicker.Properties.CheckStyle = CheckStyles.Radio;
            this.rbUsePicker.Properties.RadioGroupIndex = 1;
            this.rbUsePicker.Size = new Size(392, 18);
            this.rbUsePicker.TabIndex = 3;
            // 
            // rbBelow
            // 
            this.rbBelow.Location = new Point(24, 64);
            this.rbBelow.Name = "rbBelow";
            this.rbBelow.Properties.Caption = "Below the field";
            this.rbBelow.Properties.CheckStyle = CheckStyles.Radio;
            this.rbBelow.Properties.RadioGroupIndex = 1;
            this.rbBelow.Size = new Size(392, 18);
            this.rbBelow.TabIndex = 2;
            this.rbBelow.TabStop = false;
            // 
            // rbAbove
            // 
            this.rbAbove.Location = new Point(24, 32);
            this.rbAbove.Name = "rbAbove";
            this.rbAbove.Properties.Caption = "At the top of the parent code block";
            this.rbAbove.Properties.CheckStyle = CheckStyles.Radio;
            this.rbAbove.Properties.RadioGroupIndex = 1;
            this.rbAbove.Size = new Size(392, 18);
            this.rbAbove.TabIndex = 1;
            this.rbAbove.TabStop = false;
            // 
            // lblInsertCode
            // 
            this.lblInsertCode.AutoSize = true;
            this.lblInsertCode.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            this.lblInsertCode.Location = new Point(8, 8);
            this.lblInsertCode.Name = "lblInsertCode";
            this.lblInsertCode.Size = new Size(120, 13);
            this.lblInsertCode.TabIndex = 0;
            this.lblInsertCode.Text = "Insert new property:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            this.label1.Location = new Point(8, 248);
            this.label1.Name = "label1";
            this.label1.Size = new Size(107, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "Property visibility:";
            // 
            // rbNone
            // 
            this.rbNone.Location = new Point(24, 152);
            this.rbNone.Name = "rbNone";
            this.rbNone.Properties.Caption = "Do not replace anything";
            this.rbNone.Properties.CheckStyle = CheckStyles.Radio;
            this.rbNone.Properties.RadioGroupIndex = 2;
            this.rbNone.Size = new Size(392, 18);
            this.rbNone.TabIndex = 6;
            this.rbNone.TabStop = false;
            // 
            // rbManual
            // 
            this.rbManual.EditValue = true;
            this.rbManual.Location = new Point(24, 216);
            this.rbManual.Name = "rbManual";
            this.rbManual.Properties.Caption = "Replace only the references I choose";
            this.rbManual.Properties.CheckStyle = CheckStyles.Radio;
            this.rbManual.Properties.RadioGroupIndex = 2;
            this.rbManual.Size = new Size(392, 18);
            this.rbManual.TabIndex = 8;
            // 
            // rbAutomatic
            // 
            this.rbAutomatic.Location = new Point(24, 184);
            this.rbAutomatic.Name = "rbAutomatic";
            this.rbAutomatic.Properties.Caption = "Replace all references with a reference to the property";
            this.rbAutomatic.Properties.CheckStyle = CheckStyles.Radio;
            this.rbAutomatic.Properties.RadioGroupIndex = 2;
            this.rbAutomatic.Size = new Size(392, 18);
            this.rbAutomatic.TabIndex = 7;
            this.rbAutomatic.TabStop = false;
            // 
            // lblReplace
            // 
            this.lblReplace.AutoSize = true;
            this.lblReplace.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            this.lblReplace.Location = new Point(8, 128);
            this.lblReplace.Name = "lblReplace";
            this.lblReplace.Size = new Size(203, 13);
            this.lblReplace.TabIndex = 5;
            this.lblReplace.Text = "When references to the field exist:";
            // 
            // cbChangeFieldVisibility
            // 
            this.cbChangeFieldVisibility.EditValue = true;
            this.cbChangeFieldVisibility.Location = new Point(24, 360);
            this.cbChangeFieldVisibility.Name = "cbChangeFieldVisibility";
            this.cbChangeFieldVisibility.Properties.Caption = "Make the field private (if it matches the property's default visibility)";
            this.cbChangeFieldVisibility.Properties.CheckStyle = CheckStyles.Radio;
            this.cbChangeFieldVisibility.Properties.RadioGroupIndex = 4;
            this.cbChangeFieldVisibility.Size = new Size(416, 18);
            this.cbChangeFieldVisibility.TabIndex = 16;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            this.label2.Location = new Point(8, 336);
            this.label2.Name = "label2";
            this.label2.Size = new Size(87, 13);
            this.label2.TabIndex = 15;
            this.label2.Text = "Field visibility:";
            // 
            // cbUseSourceVisibility
            // 
            this.cbUseSourceVisibility.Location = new Point(24, 304);
            this.cbUseSourceVisibility.Name = "cbUseSourceVisibility";
            this.cbUseSourceVisibility.Properties.Caption = "Match the field's visibility";
            this.cbUseSourceVisibility.Properties.CheckStyle = CheckStyles.Radio;
            this.cbUseSourceVisibility.Properties.RadioGroupIndex = 3;
            this.cbUseSourceVisibility.Size = new Size(416, 18);
            this.cbUseSourceVisibility.TabIndex = 14;
            this.cbUseSourceVisibility.TabStop = false;
            // 
            // cbDoNotChange
            // 
            this.cbDoNotChange.Location = new Point(24, 424);
            this.cbDoNotChange.Name = "cbDoNotChange";
            this.cbDoNotChange.Properties.Caption = "Do not change field visibility";
            this.cbDoNotChange.Properties.CheckStyle = CheckStyles.Radio;
            this.cbDoNotChange.Properties.RadioGroupIndex = 4;
            this.cbDoNotChange.Size = new Size(416, 18);
            this.cbDoNotChange.TabIndex = 21;
            this.cbDoNotChange.TabStop = false;
            // 
            // lblcbFieldVisibilityOptions
            // 
            this.lblcbFieldVisibilityOptions.Location = new Point(133, 395);
            this.lblcbFieldVisibilityOptions.Name = "lblcbFieldVisibilityOptions";
            this.lblcbFieldVisibilityOptions.Size = new Size(37, 13);
            this.lblcbFieldVisibilityOptions.TabIndex = 20;
            this.lblcbFieldVisibilityOptions.Text = "Options";
            // 
            // btnFieldVisibilityCodeStyle
            // 
            this.btnFieldVisibilityCodeStyle.EditValue = "Code Style";
            this.btnFieldVisibilityCodeStyle.Location = new Point(75, 393);
            this.btnFieldVisibilityCodeStyle.Name = "btnFieldVisibilityCodeStyle";
            this.btnFieldVisibilityCodeStyle.Properties.BorderStyle = BorderStyles.NoBorder;
            this.btnFieldVisibilityCodeStyle.Size = new Size(56, 18);
            this.btnFieldVisibilityCodeStyle.TabIndex = 19;
            this.btnFieldVisibilityCodeStyle.OpenLink += new OpenLinkEventHandler(this.btnCodeStyle_OpenLink);
            // 
            // lblFieldVisibilityMatch
            // 
            this.lblFieldVisibilityMatch.Location = new Point(44, 395);
            this.lblFieldVisibilityMatch.Name = "lblFieldVisibilityMatch";
            this.lblFieldVisibilityMatch.Size = new Size(29, 13);
            this.lblFieldVisibilityMatch.TabIndex = 18;
            this.lblFieldVisibilityMatch.Text = "Match";
            // 
            // lblPublicPropertyOptions
            // 
            this.lblPublicPropertyOptions.Location = new Point(133, 275);
            this.lblPublicPropertyOptions.Name = "lblPublicPropertyOptions";
            this.lblPublicPropertyOptions.Size = new Size(37, 13);
            this.lblPublicPropertyOptions.TabIndex = 13;
            this.lblPublicPropertyOptions.Text = "Options";
            // 
            // btnPublicPropertyCodeStyle
            // 
            this.btnPublicPropertyCodeStyle.EditValue = "Code Style";
            this.btnPublicPropertyCodeStyle.Location = new Point(75, 273);
            this.btnPublicPropertyCodeStyle.Name = "btnPublicPropertyCodeStyle";
            this.btnPublicPropertyCodeStyle.Properties.BorderStyle = BorderStyles.NoBorder;
            this.btnPublicPropertyCodeStyle.Size = new Size(56, 18);
            this.btnPublicPropertyCodeStyle.TabIndex = 12;
            this.btnPublicPropertyCodeStyle.OpenLink += new OpenLinkEventHandler(this.btnCodeStyle_OpenLink);
            // 
            // lblPublicPropertyMatch
            // 
            this.lblPublicPropertyMatch.Location = new Point(44, 275);
            this.lblPublicPropertyMatch.Name = "lblPublicPropertyMatch";
            this.lblPublicPropertyMatch.Size = new Size(29, 13);
            this.lblPublicPropertyMatch.TabIndex = 11;
            this.lblPublicPropertyMatch.Text = "Match";
            // 
            // cbPublicProperty
            // 
            this.cbPublicProperty.EditValue = true;
            this.cbPublicProperty.Location = new Point(24, 273);
            this.cbPublicProperty.Name = "cbPublicProperty";
            this.cbPublicProperty.Properties.Caption = "";
            this.cbPublicProperty.Properties.CheckStyle = CheckStyles.Radio;
            this.cbPublicProperty.Properties.RadioGroupIndex = 3;
            this.cbPublicProperty.Size = new Size(18, 18);
            this.cbPublicProperty.TabIndex = 10;
            // 
            // cbFieldVisibilityAccordingOptions
            // 
            this.cbFieldVisibilityAccordingOptions.Location = new Point(24, 392);
            this.cbFieldVisibilityAccordingOptions.Name = "cbFieldVisibilityAccordingOptions";
            this.cbFieldVisibilityAccordingOptions.Properties.Caption = "";
            this.cbFieldVisibilityAccordingOptions.Properties.CheckStyle = CheckStyles.Radio;
            this.cbFieldVisibilityAccordingOptions.Properties.RadioGroupIndex = 4;
            this.cbFieldVisibilityAccordingOptions.Size = new Size(18, 18);
            this.cbFieldVisibilityAccordingOptions.TabIndex = 22;
            this.cbFieldVisibilityAccordingOptions.TabStop = false;
            // 
            // OptEncapsulateField
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.Controls.Add(this.cbFieldVisibilityAccordingOptions);
            this.Controls.Add(this.lblPublicPropertyOptions);
            this.Controls.Add(this.btnPublicPropertyCodeStyle);
            this.Controls.Add(this.lblPublicPropertyMatch);
            this.Controls.Add(this.cbPublicProperty);
            this.Controls.Add(this.lblcbFieldVisibilityOptions);
            this.Controls.Add(this.btnFieldVisibilityCodeStyle);
            this.Controls.Add(this.cbDoNotChange);
            this.Controls.Add(this.lblFieldVisibilityMatch);
            this.Controls.Add(this.cbUseSourceVisibility);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cbChangeFieldVisibility);
            this.Controls.Add(this.rbNone);
            this.Controls.Add(this.rbManual);
            this.Controls.Add(this.rbAutomatic);
            this.Controls.Add(this.lblReplace);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.rbUsePicker);
            this.Controls.Add(this.rbBelow);
            this.Controls.Add(this.rbAbove);
            this.Controls.Add(this.lblInsertCode);
            this.Name = "OptEncapsulateField";
            this.CommitChanges += new OptionsPage.CommitChangesEventHandler(this.OptEncapsulateField_CommitChanges);
            this.PreparePage += new OptionsPage.PreparePageEventHandler(this.OptEncapsulateField_PreparePage);
            this.RestoreDefaults += new OptionsPage.RestoreDefaultsEventHandler(this.OptEncapsulateField_RestoreDefaults);
            ((ISupportInitialize)(this.rbUsePicker.Properties)).EndInit();
            ((ISupportInitialize)(this.rbBelow.Properties)).EndInit();
            ((ISupportInitialize)(this.rbAbove.Properties)).EndInit();
            ((ISupportInitialize)(this.rbNone.Properties)).EndInit();
            ((ISupportInitialize)(this.rbManual.Properties)).EndInit();
            ((ISupportInitialize)(this.rbAutomatic.Properties)).EndInit();
            ((ISupportInitialize)(this.cbChangeFieldVisibility.Properties)).EndInit();
            ((ISupportInitialize)(this.cbUseSourceVisibility.Properties)).EndInit();
            ((ISupportInitialize)(this.cbDoNotChange.Properties)).EndInit();
            ((ISupportInitialize)(this.btnFieldVisibilityCodeStyle.Properties)).EndInit();
            ((ISupportInitialize)(this.btnPublicPropertyCodeStyle.Properties)).EndInit();
            ((ISupportInitialize)(this.cbPublicProperty.Properties)).EndInit();
            ((ISupportInitialize)(this.cbFieldVisibilityAccordingOptions.Properties)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Refreshes the controls from the changed storage the same way PreparePage does.
        /// </summary>
        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
            TransferOptionsToUI(LoadOptions(ea.Storage));
        }
        private void TransferOptionsToUI(EncapsulateFieldOptions options) {
            if (options == null) throw new ArgumentNullException("options");
            // A value outside the three listed cases matches nothing and leaves the position
            // radios as they were.
            switch (options.PropertyPosition) {
                case MemberPosition.Above: rbAbove.Checked = true; break;
                case MemberPosition.Below: rbBelow.Checked = true; break;
                case MemberPosition.AskUser: rbUsePicker.Checked = true; break;
            }
            switch (options.ReplaceMethod) {
                case ReplaceMethod.NoReplace: rbNone.Checked = true; break;
                case ReplaceMethod.Manual: rbManual.Checked = true; break;
                case ReplaceMethod.Automatic: rbAutomatic.Checked = true; break;
            }
            cbUseSourceVisibility.Checked = options.UseSourceVisibility;
            // Group 3 holds only this pair, so one stored flag drives both, and exactly one of
            // them ends up checked.
            cbPublicProperty.Checked = !options.UseSourceVisibility;
            cbChangeFieldVisibility.Checked = options.ChangeFieldVisibility;
            cbDoNotChange.Checked = !options.ChangeFieldVisibility;
            // Group 4 has three radios, and this one is assigned last of the three.
            cbFieldVisibilityAccordingOptions.Checked = options.FieldVisibilityAccordingOptions;
        }
        private EncapsulateFieldOptions GetOptionsFromUI() {
            EncapsulateFieldOptions options = new EncapsulateFieldOptions();
            // If no position radio is checked, PropertyPosition keeps the value the
            // EncapsulateFieldOptions constructor gives it.
            if (rbAbove.Checked) options.PropertyPosition = MemberPosition.Above;
            else if (rbBelow.Checked) options.PropertyPosition = MemberPosition.Below;
            else if (rbUsePicker.Checked) options.PropertyPosition = MemberPosition.AskUser;
            if (rbNone.Checked) options.ReplaceMethod = ReplaceMethod.NoReplace;
            else if (rbManual.Checked) options.ReplaceMethod = ReplaceMethod.Manual;
            else if (rbAutomatic.Checked) options.ReplaceMethod = ReplaceMethod.Automatic;
            // Only one radio of each pair is read. cbPublicProperty and cbDoNotChange are not
            // stored and are recovered as the negation on load.
            options.UseSourceVisibility = cbUseSourceVisibility.Checked;
            options.ChangeFieldVisibility = cbChangeFieldVisibility.Checked;
            options.FieldVisibilityAccordingOptions = cbFieldVisibilityAccordingOptions.Checked;
            return options;
        }
        /// <summary>
        /// Rejects a null storage before EncapsulateFieldOptions.LoadFrom runs.
        /// </summary>
        static private EncapsulateFieldOptions LoadOptions(DecoupledStorage storage) {
            if (storage == null) throw new ArgumentNullException("storage");
            return EncapsulateFieldOptions.LoadFrom(storage);
        }
        /// <summary>
        /// Lets code outside the page read the saved settings; the storage is disposed when the
        /// using block ends.
        /// </summary>
        static public EncapsulateFieldOptions LoadOptions() {
            using (DecoupledStorage storage = Storage) {
                return LoadOptions(storage);
            }
        }
        private void OptEncapsulateField_CommitChanges(object sender, OptionsPageStorageEventArgs ea) {
            GetOptionsFromUI().Save(ea.Storage);
        }
        private void OptEncapsulateField_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
            TransferOptionsToUI(LoadOptions(ea.Storage));
        }
        /// <summary>
        /// Changes only the controls; nothing is saved until CommitChanges runs.
        /// </summary>
        private void OptEncapsulateField_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
            TransferOptionsToUI(EncapsulateFieldOptions.Default);
        }

        /// <summary>
        /// Both Code Style links share this handler and open the Code Style Scope options page.
        /// </summary>
        private void btnCodeStyle_OpenLink(object sender, DevExpress.ZenmeRix.Controls.XtraEditors.Controls.OpenLinkEventArgs e) {
            CodeRush.Options.Show(@"Editor\Code Style\Scope");
        }
    }
}
