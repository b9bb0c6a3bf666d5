/*
 * Stores one on/off flag for comment painting under the "General" section and offers two ways to
 * edit it: the checkbox shown on the options page and a hidden checkbox used as a quick setting.
 * The page's PreparePage, CommitChanges and RestoreDefaults events, wired in InitializeComponent,
 * move chkEnabled to and from the page storage. The quick-setting provider built in Initialize
 * reads and writes the same key through its own storage and then asks CodeRush to reload the
 * options. Static helpers build the "Editor\Painting" category and the page name into the storage
 * lookup and into the path used to open the page.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CR_CommentPainter
{
	[DevExpress.CodeRush.Core.UserLevel(DevExpress.CodeRush.Core.UserLevel.NewUser),
		DevExpress.CodeRush.Core.QuickSettingsSupported]
	public class CommentPainterOptionsPage : OptionsPage
	{
		/// <summary>
		/// Section name paired with STR_Enabled in every read and write of the flag here; renaming
		/// either leaves earlier saved values unread by this page.
		/// </summary>
		internal const string STR_General = "General";

		internal const string STR_Enabled = "Enabled";
		/// <summary>
		/// Fallback when storage holds no value, and the value the quick setting restores, so
		/// painting starts switched off.
		/// </summary>
		internal const bool _DefaultEnabled = false;
		
		private System.ComponentModel.IContainer components;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnabled;
		/// <summary>
		/// Hidden checkbox that serves only as the quick-setting visualizer, separate from the
		/// visible chkEnabled.
		/// </summary>
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkQuickEnable;

        protected override void Initialize()
        {
            base.Initialize();
            // Provider setup hands chkQuickEnable to the provider, so that field must already be
            // assigned when this runs.
            InitializeQuickSettingProvider();
        }
        public static string GetCategory()
        {
			// Yields Editor\Painting, which is used by Category, by the Storage lookup and as the
			// prefix of FullPath.
			return "Editor"+"\\"+"Painting";
        }
        public static string GetPageName()
        {
			return "Comment Painter";
        }
        #region ---------- event handling ------------
        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            // Rereads the flag whenever options change, so a quick-setting commit followed by a
            // reload also updates the page checkbox.
            chkEnabled.Checked = ea.Storage.ReadBoolean(STR_General, STR_Enabled, _DefaultEnabled);
        }
        #endregion

        #region ---------- quick settings-------------
        private void InitializeQuickSettingProvider()
        {
            QuickSettingProvider = new OptionsPageQuickSettingProvider();
            QuickSettingProvider.SettingVisualizer = chkQuickEnable;

            QuickSettingProvider.PrepareControls += ehPrepareQuickSettingControls;
            QuickSettingProvider.CommitChanges += ehQuickSettingProviderCommitChanges;
            QuickSettingProvider.RestoreDefaults += ehQuickSettingProviderRestoreDefaults;
            QuickSettingProvider.Category = "Visualize";
            QuickSettingProvider.Index = 9;
        }
        private void ehQuickSettingProviderRestoreDefaults(object sender, QuickSettingProviderRestoreDefaultsEventArgs args)
        {
            // The visualizer is expected to be the CheckEdit itself; any other control gives null
            // and the handler leaves settings untouched.
            CheckEdit cb = GetQuickSettingEnabledCheckBox(args.Visualizer);
            if (cb == null)
                return;

            cb.Checked = _DefaultEnabled;
        }
        private CheckEdit GetQuickSettingEnabledCheckBox(Control rootControl)
        {
            return rootControl as CheckEdit;			
        }

        private void ehQuickSettingProviderCommitChanges(object sender, QuickSettingProviderCommitChangesEventArgs args)
        {
            CheckEdit cb = GetQuickSettingEnabledCheckBox(args.Visualizer);
            if (cb == null)
                return;

            bool enableVerticalGuideline = cb.Checked;
            // The using block disposes the storage before the reload below runs.
            using (DecoupledStorage storage = CodeRush.Options.GetStorage(this))
            {
                storage.WriteBoolean(STR_General, STR_Enabled, enableVerticalGuideline);
            }
            // Reloads this page's options so the saved value is read back from storage.
            CodeRush.Options.Reload(this.FullName);
        }
        private void ehPrepareQuickSettingControls(object sender, EventArgs e)
        {
            using (DecoupledStorage storage = CodeRush.Options.GetStorage(this))
            {
                // With no storage available the quick checkbox keeps whatever state it had.
                if (storage == null)
                    return;

                chkQuickEnable.Checked = storage.ReadBoolean(STR_General, STR_Enabled, _DefaultEnabled);
            }
        }
        #endregion

        private void OptCommentHighlighter_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            // Writes into the storage supplied by the page event, under the same section and key
            // that the quick setting uses.
            ea.Storage.WriteBoolean(STR_General, STR_Enabled, this.chkEnabled.Checked);
        }

        private void OptCommentHighlighter_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            this.chkEnabled.Checked = ea.Storage.ReadBoolean(STR_General, STR_Enabled, false);
        }

        private void OptCommentHighlighter_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            // Unchecked matches _DefaultEnabled.
            this.chkEnabled.Checked = false;
        }

		public CommentPainterOptionsPage()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// components is only disposed when it has been assigned.
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region ---------- settings storage -------
        /// <summary>
        /// Each access calls GetStorage again and hands back a new reference that the caller is
        /// responsible for disposing, as the toggle action does.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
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
        #endregion

        #region ---------- helper methods ---------
        public static string FullPath
        {
            get
            {
                // Yields Editor\Painting\Comment Painter, which Show passes to the Options command
                // to open this page.
                return GetCategory() + "\\" + GetPageName();
            }
        }

        public static void Show()
        {
            CodeRush.Command.Execute("Options", FullPath);
        }
        #endregion

		#region Component Designer generated code
		/// <summary>
		/// Creates both checkboxes, keeps chkQuickEnable invisible on the page, and wires the page
		/// events to the handlers above.
		/// </summary>
		private void InitializeComponent()
		{
			this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkQuickEnable = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// chkEnabled
			// 
			this.chkEnabled.Location = new System.Drawing.Point(3, 3);
			this.chkEnabled.Name = "chkEnabled";
			this.chkEnabled.Properties.Caption = "Enabled";
			this.chkEnabled.Size = new System.Drawing.Size(78, 18);
			this.chkEnabled.TabIndex = 0;
			// 
			// chkQuickEnable
			// 
			this.chkQuickEnable.AutoSize = true;
			this.chkQuickEnable.Location = new System.Drawing.Point(203, 196);
			this.chkQuickEnable.Name = "chkQuickEnable";
			this.chkQuickEnable.Size = new System.Drawing.Size(108, 17);
			this.chkQuickEnable.TabIndex = 1;
			this.chkQuickEnable.Text = "Comment painter";
			this.chkQuickEnable.Visible = false;
			// 
			// CommentPainterOptionsPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.chkQuickEnable);
			this.Controls.Add(this.chkEnabled);
			this.Name = "CommentPainterOptionsPage";
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptCommentHighlighter_CommitChanges);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptCommentHighlighter_PreparePage);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptCommentHighlighter_RestoreDefaults);
			((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
