/*
 * Presents and saves the settings for optimizing namespace references on a CodeRush options page.
 * PreparePage and HandleOptionsChanged both go through Reload, which reads an
 * OptimizeReferencesOptions from storage and writes it into the controls. CommitChanges reads the
 * controls back through ControlsToOptions and saves them. While UpdateControls(options) writes the
 * controls it sets _InnerChange, so the change handlers skip their refresh. Outside that, the sort
 * radios and the keep-list checkbox refresh which dependent controls are enabled.
 */
namespace Refactor_OptimizeUsings
{
    using System;

    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.ZenmeRix.Controls.XtraEditors;
    using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
    using System.Collections.Generic;
    using System.Windows.Forms;

    public class OptOptimizeReferences : OptionsPage
    {
        /// <summary>
        /// Set only while UpdateControls(options) runs, so the CheckedChanged handlers fired by its
        /// own assignments return early instead of recomputing enable states partway through the
        /// update.
        /// </summary>
        private bool _InnerChange;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbAlphabetSorting;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbNotSort;
        private System.Windows.Forms.Label lblSortMode;
        private System.Windows.Forms.Label label1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbLengthSorting;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkSortSystemReferences;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkKeepReferences;
        private DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit txtReferencesToLeave;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblPublicPropertyOptions;
        private DevExpress.ZenmeRix.Controls.XtraEditors.HyperLinkEdit btnPublicPropertyCodeStyle;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblPublicPropertyMatch;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkPlaceReferences;
        private System.ComponentModel.Container components;

        /// <summary>
        /// Vital method: recommended for every option page (not automatic)
        /// </summary>
        public OptOptimizeReferences()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Optional method: Will be called once after the option page is created.
        /// Add initialization & event handling code here.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Used to return the name of the option page.  
        /// Return the full category path if the option page is not in the root.
        /// e.g.: return "Editor\\General";
        /// </summary>
        /// <returns></returns>
        public static string GetCategory()
        {
            // Storage, Category, PageName and FullPath are all built from this string and
            // GetPageName, so changing either one changes where this page's settings are stored.
            return @"Editor\Refactoring";
        }

        /// <summary>
        /// Returns the name of the option page
        /// </summary>
        /// <returns></returns>
        public static string GetPageName()
        {
            return "Optimize Namespace References";
        }

        /// <summary>
        /// Returns a <see cref="DecoupledStorage">DecoupledStorage</see> object for loading/saving values on this page
        /// such as a reference inside <see cref="OptionsPage.HandleOptionsChanged(OptionsPageStorageEventArgs)">HandleOptionsChanged</see>.  This
        /// reference is to be used in a using block:
        /// <code>
        /// using (DecoupledStorage storage = Storage)
        /// {
        ///    // Your code here...
        /// }
        /// </code>
        /// </summary>
        public static DecoupledStorage Storage
        {
            // Each read constructs a new storage object, so the caller owns it and should dispose
            // it, as the using block in the summary shows.
            get { return new DecoupledStorage(GetCategory(), GetPageName()); }
        }

        /// <summary>
        /// Standard Override:  Do not modify
        /// </summary>
        public override string Category
        {
            get { return GetCategory(); }
        }

        /// <summary>
        /// Standard Override:  Do not modify
        /// </summary>
        public override string PageName
        {
            get { return GetPageName(); }
        }

        /// <summary>
        /// Shows this option page.
        /// </summary>
        public static void Show()
        {
            CodeRush.Command.Execute("Options", FullPath);
        }

        /// <summary>
        /// Returns the full path of this option page.
        /// </summary>
        public static string FullPath
        {
            // Joins category and page name with a backslash, giving Editor\Refactoring\Optimize
            // Namespace References.
            get { return GetCategory() + "\\" + GetPageName(); }
        }

        /// <summary>
        /// BeginInit/EndInit and SuspendLayout/ResumeLayout bracket the property assignments so
        /// they are applied as one batch. The three sort options share RadioGroupIndex 1, which
        /// makes them mutually exclusive, and rbNotSort starts checked. The keep-list memo starts
        /// with System, System.Collections.Generic and System.Linq on separate lines.
        /// </summary>
        private void InitializeComponent()
        {
            this.rbAlphabetSorting = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbNotSort = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbLengthSorting = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.lblSortMode = new System.Windows.Forms.Label();
            this.chkSortSystemReferences = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkKeepReferences = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.txtReferencesToLeave = new DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit();
            this.label1 = new System.Windows.Forms.Label();
            this.lblPublicPropertyOptions = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.btnPublicPropertyCodeStyle = new DevExpress.ZenmeRix.Controls.XtraEditors.HyperLinkEdit();
            this.lblPublicPropertyMatch = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.chkPlaceReferences = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbAlphabetSorting.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbNotSort.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbLengthSorting.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSortSystemReferences.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkKeepReferences.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtReferencesToLeave.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPublicPropertyCodeStyle.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPlaceReferences.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // rbAlphabetSorting
            // 
            this.rbAlphabetSorting.Location = new System.Drawing.Point(16, 38);
            this.rbAlphabetSorting.Margin = new System.Windows.Forms.Padding(2);
            this.rbAlphabetSorting.Name = "rbAlphabetSorting";
            this.rbAlphabetSorting.Properties.Caption = "Alphabetically";
            this.rbAlphabetSorting.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(((((((((((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style1 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style2)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style3)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style4)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style5)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style6)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style7)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style8)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style9)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style10)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard)));
            this.rbAlphabetSorting.Properties.RadioGroupIndex = 1;
            this.rbAlphabetSorting.Size = new System.Drawing.Size(261, 19);
            this.rbAlphabetSorting.TabIndex = 17;
            this.rbAlphabetSorting.TabStop = false;
            this.rbAlphabetSorting.CheckedChanged += new System.EventHandler(this.rbAlphabetSorting_CheckedChanged);
            // 
            // rbNotSort
            // 
            this.rbNotSort.EditValue = true;
            this.rbNotSort.Location = new System.Drawing.Point(16, 21);
            this.rbNotSort.Margin = new System.Windows.Forms.Padding(2);
            this.rbNotSort.Name = "rbNotSort";
            this.rbNotSort.Properties.Caption = "Don\'t sort";
            this.rbNotSort.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(((((((((((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style1 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style2)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style3)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style4)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style5)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style6)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style7)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style8)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style9)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style10)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard)));
            this.rbNotSort.Properties.RadioGroupIndex = 1;
            this.rbNotSort.Size = new System.Drawing.Size(261, 19);
            this.rbNotSort.TabIndex = 16;
            this.rbNotSort.CheckedChanged += new System.EventHandler(this.rbNotSort_CheckedChanged);
            // 
            // rbLengthSorting
            // 
            this.rbLengthSorting.Location = new System.Drawing.Point(16, 55);
            this.rbLengthSorting.Margin = new System.Windows.Forms.Padding(2);
            this.rbLengthSorting.Name = "rbLengthSorting";
            this.rbLengthSorting.Properties.Caption = "By length";
            this.rbLengthSorting.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(((((((((((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style1 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style2)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style3)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style4)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style5)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style6)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style7)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style8)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style9)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style10)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard)));
            this.rbLengthSorting.Properties.RadioGroupIndex = 1;
            this.rbLengthSorting.Size = new System.Drawing.Size(261, 19);
            this.rbLengthSorting.TabIndex = 18;
            this.rbLengthSorting.TabStop = false;
            this.rbLengthSorting.CheckedChanged += new System.EventHandler(this.rbLengthSorting_CheckedChanged);
            // 
            // lblSortMode
            // 
            this.lblSortMode.AutoSize = true;
            this.lblSortMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblSortMode.Location = new System.Drawing.Point(5, 5);
            this.lblSortMode.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblSortMode.Name = "lblSortMode";
            this.lblSortMode.Size = new System.Drawing.Size(166, 13);
            this.lblSortMode.TabIndex = 19;
            this.lblSortMode.Text = "Sort namespace references:";
            // 
            // chkSortSystemReferences
            // 
            this.chkSortSystemReferences.EditValue = true;
            this.chkSortSystemReferences.Location = new System.Drawing.Point(16, 83);
            this.chkSortSystemReferences.Margin = new System.Windows.Forms.Padding(2);
            this.chkSortSystemReferences.Name = "chkSortSystemReferences";
            this.chkSortSystemReferences.Properties.Caption = "Keep System namespace references on top.";
            this.chkSortSystemReferences.Size = new System.Drawing.Size(281, 19);
            this.chkSortSystemReferences.TabIndex = 21;
            // 
            // chkKeepReferences
            // 
            this.chkKeepReferences.EditValue = true;
            this.chkKeepReferences.Location = new System.Drawing.Point(16, 99);
            this.chkKeepReferences.Margin = new System.Windows.Forms.Padding(2);
            this.chkKeepReferences.Name = "chkKeepReferences";
            this.chkKeepReferences.Properties.Caption = "Never remove the following references:";
            this.chkKeepReferences.Size = new System.Drawing.Size(281, 19);
            this.chkKeepReferences.TabIndex = 22;
            this.chkKeepReferences.CheckedChanged += new System.EventHandler(this.chkKeepReferences_CheckedChanged);
            // 
            // txtReferencesToLeave
            // 
            this.txtReferencesToLeave.EditValue = "System\r\nSystem.Collections.Generic\r\nSystem.Linq";
            this.txtReferencesToLeave.Location = new System.Drawing.Point(17, 119);
            this.txtReferencesToLeave.Margin = new System.Windows.Forms.Padding(2);
            this.txtReferencesToLeave.Name = "txtReferencesToLeave";
            this.txtReferencesToLeave.Size = new System.Drawing.Size(279, 112);
            this.txtReferencesToLeave.TabIndex = 23;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.Location = new System.Drawing.Point(5, 254);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(175, 13);
            this.label1.TabIndex = 28;
            this.label1.Text = "Place namespace references:";
            // 
            // lblPublicPropertyOptions
            // 
            this.lblPublicPropertyOptions.Location = new System.Drawing.Point(126, 277);
            this.lblPublicPropertyOptions.Name = "lblPublicPropertyOptions";
            this.lblPublicPropertyOptions.Size = new System.Drawing.Size(37, 13);
            this.lblPublicPropertyOptions.TabIndex = 31;
            this.lblPublicPropertyOptions.Text = "Options";
            // 
            // btnPublicPropertyCodeStyle
            // 
            this.btnPublicPropertyCodeStyle.EditValue = "Code Style";
            this.btnPublicPropertyCodeStyle.Location = new System.Drawing.Point(68, 275);
            this.btnPublicPropertyCodeStyle.Name = "btnPublicPropertyCodeStyle";
            this.btnPublicPropertyCodeStyle.Properties.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.btnPublicPropertyCodeStyle.Size = new System.Drawing.Size(56, 18);
            this.btnPublicPropertyCodeStyle.TabIndex = 30;
            this.btnPublicPropertyCodeStyle.OpenLink += new OpenLinkEventHandler(this.btnPublicPropertyCodeStyle_OpenLink);
            // 
            // lblPublicPropertyMatch
            // 
            this.lblPublicPropertyMatch.Location = new System.Drawing.Point(37, 277);
            this.lblPublicPropertyMatch.Name = "lblPublicPropertyMatch";
            this.lblPublicPropertyMatch.Size = new System.Drawing.Size(29, 13);
            this.lblPublicPropertyMatch.TabIndex = 29;
            this.lblPublicPropertyMatch.Text = "Match";
            // 
            // chkPlaceReferences
            // 
            this.chkPlaceReferences.EditValue = true;
            this.chkPlaceReferences.Location = new System.Drawing.Point(16, 274);
            this.chkPlaceReferences.Margin = new System.Windows.Forms.Padding(2);
            this.chkPlaceReferences.Name = "chkPlaceReferences";
            this.chkPlaceReferences.Properties.Caption = "";
            this.chkPlaceReferences.Size = new System.Drawing.Size(50, 19);
            this.chkPlaceReferences.TabIndex = 32;
            this.chkPlaceReferences.Click += new System.EventHandler(this.chkPlaceReferences_Click);
            // 
            // OptOptimizeReferences
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.lblPublicPropertyOptions);
            this.Controls.Add(this.btnPublicPropertyCodeStyle);
            this.Controls.Add(this.lblPublicPropertyMatch);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtReferencesToLeave);
            this.Controls.Add(this.chkKeepReferences);
            this.Controls.Add(this.chkSortSystemReferences);
            this.Controls.Add(this.rbAlphabetSorting);
            this.Controls.Add(this.rbNotSort);
            this.Controls.Add(this.rbLengthSorting);
            this.Controls.Add(this.lblSortMode);
            this.Controls.Add(this.chkPlaceReferences);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "OptOptimizeReferences";
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptOptimizeReferences_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptOptimizeReferences_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptOptimizeReferences_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbAlphabetSorting.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbNotSort.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbLengthSorting.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSortSystemReferences.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkKeepReferences.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtReferencesToLeave.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPublicPropertyCodeStyle.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPlaceReferences.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void Reload(DecoupledStorage decoupledStorage)
        {
            // The using block disposes the storage passed in, so both callers give up ea.Storage
            // here and must not use it afterwards.
            using (decoupledStorage)
            {
                UpdateControls(OptimizeReferencesOptions.LoadFrom(decoupledStorage));
            }
        }

        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

        private void UpdateControls()
        {
            // Keeping System references on top only matters when sorting, so that checkbox is
            // disabled while Don't sort is selected; the memo can be edited only while the
            // keep-list checkbox is ticked.
            chkSortSystemReferences.Enabled = !rbNotSort.Checked;
            txtReferencesToLeave.Enabled = chkKeepReferences.Checked;
        }

        private NamespaceReferencesSortMode GetSortModeFromControls()
        {
            // Tests the radios in the order None, ByAlphabet, ByLength. With By length selected,
            // the first two tests fail and ByLength is returned. If no radio is checked, the
            // result falls back to None.
            if (rbNotSort.Checked)
                return NamespaceReferencesSortMode.None;
            if (rbAlphabetSorting.Checked)
                return NamespaceReferencesSortMode.ByAlphabet;
            if (rbLengthSorting.Checked)
                return NamespaceReferencesSortMode.ByLength;
            return NamespaceReferencesSortMode.None;
        }

        private void UpdateControls(OptimizeReferencesOptions options)
        {
            // Set before the first assignment and cleared in finally, so an exception while
            // writing the controls cannot leave the handlers muted for good.
            _InnerChange = true;
            try
            {                
                // Each radio is checked only when SortMode equals its mode; a stored ByAlphabet
                // checks rbAlphabetSorting and unchecks the other two.
                rbNotSort.Checked = options.SortMode == NamespaceReferencesSortMode.None;
                rbAlphabetSorting.Checked = options.SortMode == NamespaceReferencesSortMode.ByAlphabet;
                rbLengthSorting.Checked = options.SortMode == NamespaceReferencesSortMode.ByLength;
                chkPlaceReferences.Checked = options.UseCodeStyleToMove;
                chkSortSystemReferences.Checked = options.SortSystemReferences;
                // The handlers are muted by the guard, so these enable states must be set here
                // directly.
                chkSortSystemReferences.Enabled = !rbNotSort.Checked;
                chkKeepReferences.Checked = options.KeepReferencesList;
                txtReferencesToLeave.Enabled = chkKeepReferences.Checked;
                txtReferencesToLeave.Lines = options.ReferencesToLeaveList.ToArray();
            }
            finally
            {
                _InnerChange = false;
            }
        }

        private OptimizeReferencesOptions ControlsToOptions()
        {
            OptimizeReferencesOptions options = OptimizeReferencesOptions.Default;

            options.SortMode = GetSortModeFromControls();
            options.SortSystemReferences = chkSortSystemReferences.Checked;
            options.KeepReferencesList = chkKeepReferences.Checked;
            options.UseCodeStyleToMove = chkPlaceReferences.Checked;
            // Every other field of the Default options is overwritten from the controls, and each
            // memo line becomes one list entry, in order, with no trimming or filtering here.
            options.ReferencesToLeaveList = new List<string>(txtReferencesToLeave.Lines);
            return options;
        }

        private void OptOptimizeReferences_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            // Writes the defaults into the controls, then recomputes the enable states from the
            // checks that result.
            UpdateControls(OptimizeReferencesOptions.Default);
            UpdateControls();
        }

        private void OptOptimizeReferences_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

        private void OptOptimizeReferences_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            OptimizeReferencesOptions options = ControlsToOptions();
            // The event's storage is disposed after saving, the same way Reload handles the
            // storage it is given.
            using (ea.Storage)
            {
                options.Save(ea.Storage);
            }
        }

        private void rbNotSort_CheckedChanged(object sender, EventArgs e)
        {
            // Skips the refresh while UpdateControls(options) is writing the controls, since that
            // method sets the enable states itself.
            if (_InnerChange)
                return;
            UpdateControls();
        }

        private void rbAlphabetSorting_CheckedChanged(object sender, EventArgs e)
        {
            if (_InnerChange)
                return;
            UpdateControls();
        }

        private void rbLengthSorting_CheckedChanged(object sender, EventArgs e)
        {
            if (_InnerChange)
                return;
            UpdateControls();
        }

        private void chkKeepReferences_CheckedChanged(object sender, EventArgs e)
        {
            if (_InnerChange)
                return;
            UpdateControls();
        }

        private void chkPlaceInType_CheckedChanged(object sender, EventArgs e)
        {
            if (_InnerChange)
                return;
            UpdateControls();
        }

        private void btnPublicPropertyCodeStyle_OpenLink(object sender, OpenLinkEventArgs e)
        {
            CodeRush.Options.Show(@"Editor\Code Style\Organization");
        }

        private void chkPlaceReferences_Click(object sender, EventArgs e)
        {

        }
    }
}
