/*
 * An options page that sets how many typed characters make Intellassist activate in code, in
 * strings and in comments, both as defaults and as overrides for each Intellassist extension.
 * PreparePage and HandleOptionsChanged both call Reload, which reads the defaults from the
 * "Defaults" section of storage and builds one ActivationItem per extension, with counts read from
 * a section named after that extension. Selecting a list entry copies the item's counts into the
 * override spinners, and editing those spinners writes the counts back into the item.
 * CommitChanges writes the defaults and every item's counts to storage. An override of 0 shows a
 * "(default -- n)" label that follows the current default spinner.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using System.Drawing;

namespace BelvaVo
{
    [UserLevel(UserLevel.NewUser)]
    public class OptIntellassistActivation : OptionsPage
    {
        /// <summary>
        /// Filled by string.Format with a default spinner's value, so a default of 3 shows
        /// "(default -- 3)".
        /// </summary>
        const string STR_DefaultActivationLength = "(default -- {0})";
        /// <summary>
        /// Storage section for the three default counts; extension overrides use the same three
        /// keys under a section named by ExtensionName.
        /// </summary>
        const string STR_Defaults = "Defaults";

        /// <summary>
        /// Created on the first read of the Settings property.
        /// </summary>
        IntellassistSettings _Settings;
        /// <summary>
        /// True while SetActivationItemUI fills the override spinners. Without it, setting
        /// spnInComments would fire OverrideSettingChanged, which would copy the previous item's
        /// code and string values, still in their spinners, into the newly selected item.
        /// </summary>
        bool _UpdatingInternally;
        /// <summary>
        /// The default spinners take whole numbers from 1 to 100 and report changes to
        /// DefaultValueChanging.
        /// </summary>
        private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spnActivateLengthInCode;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spnActivateLengthInComments;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spnActivateLengthInStrings;
        private System.Windows.Forms.Label lblInCode;
        private System.Windows.Forms.Label lblInComments;
        private System.Windows.Forms.Label lblInStrings;
        private System.Windows.Forms.Label lblNumCharsInstructions;
        private System.Windows.Forms.Label label4;
        private DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl lstIntellassist;
        /// <summary>
        /// The override spinners start at 0 with a maximum of 100, and a value of 0 shows the
        /// matching default label.
        /// </summary>
        private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spnInCode;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spnInComments;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spnInStrings;
        private System.Windows.Forms.Label lblInCodeDefault;
        private System.Windows.Forms.Label lblInStringsDefault;
        private System.Windows.Forms.Label lblInCommentsDefault;
        private System.Windows.Forms.Label lblInCodeOverride;
        private System.Windows.Forms.Label lblInCommentsOverride;
        private System.Windows.Forms.Label lblInStringsOverride;
        private System.Windows.Forms.Label lblDescriptionTitle;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.ComponentModel.Container components = null;

        public OptIntellassistActivation():base()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Together with GetPageName, this names the storage that the Storage property returns.
        /// </summary>
        public static string GetCategory() { return "Editor\\Auto Complete\\Intellassist"; }
        public static string GetPageName() { return "Activation"; }
        public static UserLevel GetLevel() { return CodeRush.Options.GetLevel(typeof(OptIntellassistActivation)); }
        /// <summary>
        /// Fetched again from CodeRush.Options on each access rather than cached.
        /// </summary>
        public static DecoupledStorage Storage { get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); } }
        public override string Category { get { return GetCategory(); } }
        public override string PageName { get { return GetPageName(); } }

        #region Component Designer generated code
        /// <summary>
        /// Besides the layout, this wires the default spinners to DefaultValueChanging, the
        /// override spinners to OverrideSettingChanged, the list to its selection handler, and the
        /// page's PreparePage and CommitChanges events.
        /// </summary>
        private void InitializeComponent()
        {
            this.spnActivateLengthInCode = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.spnActivateLengthInComments = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.spnActivateLengthInStrings = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.lblInCode = new System.Windows.Forms.Label();
            this.lblInComments = new System.Windows.Forms.Label();
            this.lblInStrings = new System.Windows.Forms.Label();
            this.lblNumCharsInstructions = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.spnInCode = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.spnInComments = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.spnInStrings = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.lblInCodeOverride = new System.Windows.Forms.Label();
            this.lblInCommentsOverride = new System.Windows.Forms.Label();
            this.lblInStringsOverride = new System.Windows.Forms.Label();
            this.lstIntellassist = new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl();
            this.lblInCodeDefault = new System.Windows.Forms.Label();
            this.lblInStringsDefault = new System.Windows.Forms.Label();
            this.lblInCommentsDefault = new System.Windows.Forms.Label();
            this.lblDescriptionTitle = new System.Windows.Forms.Label();
            this.lblDescription = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.spnActivateLengthInCode.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnActivateLengthInComments.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnActivateLengthInStrings.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnInCode.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnInComments.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnInStrings.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lstIntellassist)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // spnActivateLengthInCode
            // 
            this.spnActivateLengthInCode.EditValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.spnActivateLengthInCode.Location = new System.Drawing.Point(98, 19);
            this.spnActivateLengthInCode.Name = "spnActivateLengthInCode";
            this.spnActivateLengthInCode.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.spnActivateLengthInCode.Properties.IsFloatValue = false;
            this.spnActivateLengthInCode.Properties.Mask.EditMask = "n0";
            this.spnActivateLengthInCode.Properties.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.spnActivateLengthInCode.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.spnActivateLengthInCode.Size = new System.Drawing.Size(60, 22);
            this.spnActivateLengthInCode.TabIndex = 2;
            this.spnActivateLengthInCode.EditValueChanged += new System.EventHandler(this.DefaultValueChanging);
            // 
            // spnActivateLengthInComments
            // 
            this.spnActivateLengthInComments.EditValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.spnActivateLengthInComments.Location = new System.Drawing.Point(98, 75);
            this.spnActivateLengthInComments.Name = "spnActivateLengthInComments";
            this.spnActivateLengthInComments.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.spnActivateLengthInComments.Properties.IsFloatValue = false;
            this.spnActivateLengthInComments.Properties.Mask.EditMask = "n0";
            this.spnActivateLengthInComments.Properties.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.spnActivateLengthInComments.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.spnActivateLengthInComments.Size = new System.Drawing.Size(60, 22);
            this.spnActivateLengthInComments.TabIndex = 6;
            this.spnActivateLengthInComments.EditValueChanged += new System.EventHandler(this.DefaultValueChanging);
            // 
            // spnActivateLengthInStrings
            // 
            this.spnActivateLengthInStrings.EditValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.spnActivateLengthInStrings.Location = new System.Drawing.Point(98, 47);
            this.spnActivateLengthInStrings.Name = "spnActivateLengthInStrings";
            this.spnActivateLengthInStrings.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.spnActivateLengthInStrings.Properties.IsFloatValue = false;
            this.spnActivateLengthInStrings.Properties.Mask.EditMask = "n0";
            this.spnActivateLengthInStrings.Properties.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.spnActivateLengthInStrings.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.spnActivateLengthInStrings.Size = new System.Drawing.Size(60, 22);
            this.spnActivateLengthInStrings.TabIndex = 4;
            this.spnActivateLengthInStrings.EditValueChanged += new System.EventHandler(this.DefaultValueChanging);
            // 
            // lblInCode
            // 
            this.lblInCode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lblInCode.AutoSize = true;
            this.lblInCode.Location = new System.Drawing.Point(3, 16);
            this.lblInCode.Name = "lblInCode";
            this.lblInCode.Size = new System.Drawing.Size(57, 28);
            this.lblInCode.TabIndex = 1;
            this.lblInCode.Text = "In Co&de:";
            this.lblInCode.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblInComments
            // 
            this.lblInComments.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lblInComments.AutoSize = true;
            this.lblInComments.Location = new System.Drawing.Point(3, 72);
            this.lblInComments.Name = "lblInComments";
            this.lblInComments.Size = new System.Drawing.Size(89, 28);
            this.lblInComments.TabIndex = 5;
            this.lblInComments.Text = "In &Comments:";
            this.lblInComments.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblInStrings
            // 
            this.lblInStrings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lblInStrings.AutoSize = true;
            this.lblInStrings.Location = new System.Drawing.Point(3, 44);
            this.lblInStrings.Name = "lblInStrings";
            this.lblInStrings.Size = new System.Drawing.Size(68, 28);
            this.lblInStrings.TabIndex = 3;
            this.lblInStrings.Text = "In &Strings:";
            this.lblInStrings.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblNumCharsInstructions
            // 
            this.lblNumCharsInstructions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblNumCharsInstructions.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.lblNumCharsInstructions, 2);
            this.lblNumCharsInstructions.Location = new System.Drawing.Point(3, 0);
            this.lblNumCharsInstructions.Name = "lblNumCharsInstructions";
            this.lblNumCharsInstructions.Size = new System.Drawing.Size(612, 16);
            this.lblNumCharsInstructions.TabIndex = 0;
            this.lblNumCharsInstructions.Text = "Default number of characters to match before Intellassist activates:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.label4, 2);
            this.label4.Location = new System.Drawing.Point(3, 110);
            this.label4.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(366, 16);
            this.label4.TabIndex = 7;
            this.label4.Text = "Individual activation overrides for installed Intellassist plug-ins:";
            // 
            // spnInCode
            // 
            this.spnInCode.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spnInCode.Location = new System.Drawing.Point(332, 3);
            this.spnInCode.Name = "spnInCode";
            this.spnInCode.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.spnInCode.Properties.IsFloatValue = false;
            this.spnInCode.Properties.Mask.EditMask = "n0";
            this.spnInCode.Properties.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.spnInCode.Size = new System.Drawing.Size(60, 22);
            this.spnInCode.TabIndex = 10;
            this.spnInCode.EditValueChanged += new System.EventHandler(this.OverrideSettingChanged);
            // 
            // spnInComments
            // 
            this.spnInComments.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spnInComments.Location = new System.Drawing.Point(332, 59);
            this.spnInComments.Name = "spnInComments";
            this.spnInComments.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.spnInComments.Properties.IsFloatValue = false;
            this.spnInComments.Properties.Mask.EditMask = "n0";
            this.spnInComments.Properties.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.spnInComments.Size = new System.Drawing.Size(60, 22);
            this.spnInComments.TabIndex = 16;
            this.spnInComments.EditValueChanged += new System.EventHandler(this.OverrideSettingChanged);
            // 
            // spnInStrings
            // 
            this.spnInStrings.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spnInStrings.Location = new System.Drawing.Point(332, 31);
            this.spnInStrings.Name = "spnInStrings";
            this.spnInStrings.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.spnInStrings.Properties.IsFloatValue = false;
            this.spnInStrings.Properties.Mask.EditMask = "n0";
            this.spnInStrings.Properties.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.spnInStrings.Size = new System.Drawing.Size(60, 22);
            this.spnInStrings.TabIndex = 13;
            this.spnInStrings.EditValueChanged += new System.EventHandler(this.OverrideSettingChanged);
            // 
            // lblInCodeOverride
            // 
            this.lblInCodeOverride.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lblInCodeOverride.AutoSize = true;
            this.lblInCodeOverride.Enabled = false;
            this.lblInCodeOverride.Location = new System.Drawing.Point(237, 0);
            this.lblInCodeOverride.Name = "lblInCodeOverride";
            this.lblInCodeOverride.Size = new System.Drawing.Size(57, 28);
            this.lblInCodeOverride.TabIndex = 9;
            this.lblInCodeOverride.Text = "In Co&de:";
            this.lblInCodeOverride.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblInCommentsOverride
            // 
            this.lblInCommentsOverride.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lblInCommentsOverride.AutoSize = true;
            this.lblInCommentsOverride.Enabled = false;
            this.lblInCommentsOverride.Location = new System.Drawing.Point(237, 56);
            this.lblInCommentsOverride.Name = "lblInCommentsOverride";
            this.lblInCommentsOverride.Size = new System.Drawing.Size(89, 28);
            this.lblInCommentsOverride.TabIndex = 15;
            this.lblInCommentsOverride.Text = "In &Comments:";
            this.lblInCommentsOverride.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblInStringsOverride
            // 
            this.lblInStringsOverride.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lblInStringsOverride.AutoSize = true;
            this.lblInStringsOverride.Enabled = false;
            this.lblInStringsOverride.Location = new System.Drawing.Point(237, 28);
            this.lblInStringsOverride.Name = "lblInStringsOverride";
            this.lblInStringsOverride.Size = new System.Drawing.Size(68, 28);
            this.lblInStringsOverride.TabIndex = 12;
            this.lblInStringsOverride.Text = "In &Strings:";
            this.lblInStringsOverride.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lstIntellassist
            // 
            this.lstIntellassist.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lstIntellassist.Location = new System.Drawing.Point(3, 3);
            this.lstIntellassist.Name = "lstIntellassist";
            this.tableLayoutPanel2.SetRowSpan(this.lstIntellassist, 5);
            this.lstIntellassist.Size = new System.Drawing.Size(228, 453);
            this.lstIntellassist.TabIndex = 8;
            this.lstIntellassist.SelectedIndexChanged += new System.EventHandler(this.lstIntellassist_SelectedIndexChanged);
            // 
            // lblInCodeDefault
            // 
            this.lblInCodeDefault.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lblInCodeDefault.AutoSize = true;
            this.lblInCodeDefault.Enabled = false;
            this.lblInCodeDefault.Location = new System.Drawing.Point(398, 0);
            this.lblInCodeDefault.Name = "lblInCodeDefault";
            this.lblInCodeDefault.Size = new System.Drawing.Size(57, 28);
            this.lblInCodeDefault.TabIndex = 11;
            this.lblInCodeDefault.Text = "(default)";
            this.lblInCodeDefault.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblInStringsDefault
            // 
            this.lblInStringsDefault.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lblInStringsDefault.AutoSize = true;
            this.lblInStringsDefault.Enabled = false;
            this.lblInStringsDefault.Location = new System.Drawing.Point(398, 28);
            this.lblInStringsDefault.Name = "lblInStringsDefault";
            this.lblInStringsDefault.Size = new System.Drawing.Size(57, 28);
            this.lblInStringsDefault.TabIndex = 14;
            this.lblInStringsDefault.Text = "(default)";
            this.lblInStringsDefault.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblInCommentsDefault
            // 
            this.lblInCommentsDefault.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lblInCommentsDefault.AutoSize = true;
            this.lblInCommentsDefault.Enabled = false;
            this.lblInCommentsDefault.Location = new System.Drawing.Point(398, 56);
            this.lblInCommentsDefault.Name = "lblInCommentsDefault";
            this.lblInCommentsDefault.Size = new System.Drawing.Size(57, 28);
            this.lblInCommentsDefault.TabIndex = 17;
            this.lblInCommentsDefault.Text = "(default)";
            this.lblInCommentsDefault.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblDescriptionTitle
            // 
            this.lblDescriptionTitle.AutoSize = true;
            this.tableLayoutPanel2.SetColumnSpan(this.lblDescriptionTitle, 3);
            this.lblDescriptionTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDescriptionTitle.Location = new System.Drawing.Point(237, 94);
            this.lblDescriptionTitle.Margin = new System.Windows.Forms.Padding(3, 10, 3, 4);
            this.lblDescriptionTitle.Name = "lblDescriptionTitle";
            this.lblDescriptionTitle.Size = new System.Drawing.Size(71, 13);
            this.lblDescriptionTitle.TabIndex = 18;
            this.lblDescriptionTitle.Text = "Description";
            // 
            // lblDescription
            // 
            this.lblDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.tableLayoutPanel2.SetColumnSpan(this.lblDescription, 3);
            this.lblDescription.Location = new System.Drawing.Point(237, 111);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(253, 348);
            this.lblDescription.TabIndex = 19;
            this.lblDescription.Text = "Select an extension from the list to change its activation settings and to see a" +
                " description here.";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.lblNumCharsInstructions, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblInCode, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.spnActivateLengthInCode, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblInStrings, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.spnActivateLengthInStrings, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.lblInComments, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.spnActivateLengthInComments, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.label4, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 5);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 6;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(618, 591);
            this.tableLayoutPanel1.TabIndex = 20;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 4;
            this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel2, 2);
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.lstIntellassist, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.lblDescription, 1, 4);
            this.tableLayoutPanel2.Controls.Add(this.lblInCodeOverride, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.lblDescriptionTitle, 1, 3);
            this.tableLayoutPanel2.Controls.Add(this.spnInCode, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.lblInCommentsDefault, 3, 2);
            this.tableLayoutPanel2.Controls.Add(this.lblInCodeDefault, 3, 0);
            this.tableLayoutPanel2.Controls.Add(this.spnInComments, 2, 2);
            this.tableLayoutPanel2.Controls.Add(this.lblInStringsDefault, 3, 1);
            this.tableLayoutPanel2.Controls.Add(this.lblInCommentsOverride, 1, 2);
            this.tableLayoutPanel2.Controls.Add(this.lblInStringsOverride, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.spnInStrings, 2, 1);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 129);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 5;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(612, 459);
            this.tableLayoutPanel2.TabIndex = 8;
            // 
            // OptIntellassistActivation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "OptIntellassistActivation";
            this.Title = "Intellassist Activation";
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptIntellassistActivation_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptIntellassistActivation_PreparePage);
            ((System.ComponentModel.ISupportInitialize)(this.spnActivateLengthInCode.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnActivateLengthInComments.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnActivateLengthInStrings.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnInCode.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnInComments.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnInStrings.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lstIntellassist)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Clears the list first so that repeated calls from PreparePage and HandleOptionsChanged
        /// do not duplicate entries.
        /// </summary>
        private void Reload(DecoupledStorage storage)
        {
            lstIntellassist.Items.Clear();

            // Defaults.
            spnActivateLengthInCode.Value = storage.ReadInt32(STR_Defaults, "InCode", IntellassistSettings.DEFAULT_ActivateLengthInCode);
            spnActivateLengthInStrings.Value = storage.ReadInt32(STR_Defaults, "InStrings", IntellassistSettings.DEFAULT_ActivateLengthInStrings);
            spnActivateLengthInComments.Value = storage.ReadInt32(STR_Defaults, "InComments", IntellassistSettings.DEFAULT_ActivateLengthInComments);

            // Extensions in this collection that are not IntellassistExtension instances get no
            // list entry.
            foreach (PlugInExtension extension in CodeRush.PlugInExtensions["Intellassist"])
            {
                IntellassistExtension current = extension as IntellassistExtension;
                if (current == null)
                    continue;

                int codeActivationLength = IntellassistSettings.GetActivationCharCount(ActivationType.InCode, current);
                int stringActivationLength = IntellassistSettings.GetActivationCharCount(ActivationType.InString, current);
                int commentActivationLength = IntellassistSettings.GetActivationCharCount(ActivationType.InComment, current);

                // The computed count serves as the fallback, so an extension with no stored keys
                // keeps the count from GetActivationCharCount.
                codeActivationLength = storage.ReadInt32(current.ExtensionName, "InCode", codeActivationLength);
                stringActivationLength = storage.ReadInt32(current.ExtensionName, "InStrings", stringActivationLength);
                commentActivationLength = storage.ReadInt32(current.ExtensionName, "InComments", commentActivationLength);

                this.lstIntellassist.Items.Add(new ActivationItem(current.ExtensionName, current.DisplayName, current.Description,
                                                                  codeActivationLength, stringActivationLength, commentActivationLength));
            }
            // Runs after the list is rebuilt: it fills the override controls for the current
            // selection, or disables them if none is selected, then refreshes the default labels
            // with the newly read defaults.
            SetActivationItemUI(GetActivationItem());
            SetSpinDefaultLabelVisibility();
            UpdateDefaultLabels();
        }

        protected override void HandleOptionsChanged(DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

        private void OptIntellassistActivation_PreparePage(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

        /// <summary>
        /// Item counts come from the ActivationItem objects and not from the spinners, so edits
        /// made to entries that are no longer selected are saved too. The decimal-to-int casts lose
        /// nothing because the spinners hold whole numbers.
        /// </summary>
        private void OptIntellassistActivation_CommitChanges(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
        {
            ea.Storage.WriteInt32(STR_Defaults, "InCode", (int)spnActivateLengthInCode.Value);
            ea.Storage.WriteInt32(STR_Defaults, "InStrings", (int)spnActivateLengthInStrings.Value);
            ea.Storage.WriteInt32(STR_Defaults, "InComments", (int)spnActivateLengthInComments.Value);

            foreach (ActivationItem activationItem in lstIntellassist.Items)
            {
                ea.Storage.WriteInt32(activationItem.ExtensionName, "InCode", activationItem.CodeActivationCount);
                ea.Storage.WriteInt32(activationItem.ExtensionName, "InStrings", activationItem.StringActivationCount);
                ea.Storage.WriteInt32(activationItem.ExtensionName, "InComments", activationItem.CommentActivationCount);
            }
        }

        /// <summary>
        /// Hidden labels are skipped; they get current text when SetSpinDefaultLabelVisibility
        /// shows them, because it calls this method afterwards.
        /// </summary>
        private void UpdateDefaultLabels()
        {
            if (lblInCodeDefault.Visible)
                lblInCodeDefault.Text = string.Format(STR_DefaultActivationLength, spnActivateLengthInCode.Value);
            if (lblInStringsDefault.Visible)
                lblInStringsDefault.Text = string.Format(STR_DefaultActivationLength, spnActivateLengthInStrings.Value);
            if (lblInCommentsDefault.Visible)
                lblInCommentsDefault.Text = string.Format(STR_DefaultActivationLength, spnActivateLengthInComments.Value);
        }

        /// <summary>
        /// An override of 0 shows its default label, so the In Code override at 0 with a default of
        /// 2 reads "(default -- 2)".
        /// </summary>
        public void SetSpinDefaultLabelVisibility()
        {
            lblInCodeDefault.Visible = spnInCode.Value == 0M;
            lblInStringsDefault.Visible = spnInStrings.Value == 0M;
            lblInCommentsDefault.Visible = spnInComments.Value == 0M;
            UpdateDefaultLabels();
        }

        /// <summary>
        /// Affects only the override labels and spinners; the description labels keep their text.
        /// </summary>
        protected void EnableOverrideControls(bool shouldEnable)
        {
            this.lblInCodeOverride.Enabled = shouldEnable;
            this.lblInStringsOverride.Enabled = shouldEnable;
            this.lblInCommentsOverride.Enabled = shouldEnable;
            this.spnInComments.Enabled = shouldEnable;
            this.spnInCode.Enabled = shouldEnable;
            this.spnInStrings.Enabled = shouldEnable;
        }

        /// <summary>
        /// Returns null for any index outside the list, including -1 when nothing is selected.
        /// </summary>
        private ActivationItem GetActivationItem(int index)
        {
            if (index < 0 || index >= lstIntellassist.Items.Count)
                return null;
            return (ActivationItem)lstIntellassist.Items[index];
        }

        /// <summary>
        /// Linear search that returns the first item whose ExtensionName equals the argument
        /// exactly, or null.
        /// </summary>
        private ActivationItem GetActivationItem(string extensionName)
        {
            for (int i = 0; i < lstIntellassist.Items.Count; i++)
            {
                ActivationItem item = (ActivationItem)lstIntellassist.Items[i];
                if (item.ExtensionName == extensionName)
                    return item;
            }
            return null;
        }

        private ActivationItem GetActivationItem()
        {
            return GetActivationItem(this.lstIntellassist.SelectedIndex);
        }

        #region Event Handlers

        /// <summary>
        /// With no selection, the controls are disabled, but the spinners and description keep the
        /// last item's values.
        /// </summary>
        private void lstIntellassist_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            ActivationItem activationItem = GetActivationItem();
            if (activationItem == null)
            {
                EnableOverrideControls(false);
                return;
            }
            SetActivationItemUI(activationItem);
        }

        /// <summary>
        /// A null item only disables the override controls. The finally block clears the flag even
        /// if an assignment throws.
        /// </summary>
        public void SetActivationItemUI(ActivationItem activationItem)
        {
            bool allowOverrides = activationItem != null;
            EnableOverrideControls(allowOverrides);
            if (!allowOverrides)
                return;
            _UpdatingInternally = true;  // Stop generating more events until we've finished updating the UI.
            try
            {
                spnInComments.Value = activationItem.CommentActivationCount;
                spnInCode.Value = activationItem.CodeActivationCount;
                spnInStrings.Value = activationItem.StringActivationCount;
                lblDescriptionTitle.Text = activationItem.DisplayName;
                lblDescription.Text = activationItem.Description;
            }
            finally
            {
                _UpdatingInternally = false;
            }
            // Called after the flag is cleared because OverrideSettingChanged skipped its own
            // visibility update during the fill.
            SetSpinDefaultLabelVisibility();
        }

        /// <summary>
        /// Any of the three override spinners raises this event, and the handler copies all three
        /// values into the selected item.
        /// </summary>
        private void OverrideSettingChanged(object sender, EventArgs e)
        {
            if (_UpdatingInternally)
                return;

            SetSpinDefaultLabelVisibility();
            ActivationItem activationItem = GetActivationItem();
            if (activationItem == null)
                return;
            activationItem.CommentActivationCount = (int)spnInComments.Value;
            activationItem.CodeActivationCount = (int)spnInCode.Value;
            activationItem.StringActivationCount = (int)spnInStrings.Value;
        }

        /// <summary>
        /// Keeps the visible "(default -- n)" labels matching the default spinners while the user
        /// edits them.
        /// </summary>
        private void DefaultValueChanging(object sender, System.EventArgs e)
        {
            UpdateDefaultLabels();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Creates the IntellassistSettings instance on first use and returns that same instance
        /// afterwards.
        /// </summary>
        private IntellassistSettings Settings
        {
            get
            {
                if (_Settings == null)
                    _Settings = new IntellassistSettings();
                return _Settings;
            }
        }
        #endregion
    }
}
