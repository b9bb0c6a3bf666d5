/*
 * Binds the code-issue options to this options page. On PreparePage and on options-changed
 * notifications, the page loads a fresh CodeIssueOptions from storage, copies it into the
 * controls, and refreshes which controls are enabled. On CommitChanges, it rebuilds the options
 * from the controls and saves them. A separate quick-setting checkbox reads and writes only the
 * Enabled flag, keeping every other stored setting. Static helpers let other code load or save the
 * options without a page instance.
 */
using System;
using EnvDTE;
using DevExpress.CodeRush.Core;

namespace CR_CodeIssueUI {
	[QuickSettingsSupported]
	[UserLevel(UserLevel.NewUser)]
	public partial class OptCodeIssues : OptionsPage {

		public OptCodeIssues()
		{
			InitializeComponent();
		}

		protected override void Initialize()
		{
			base.Initialize();

			InitializeQuickSettingProvider();
		}

		/// <summary>
		/// Each read opens a new storage from the category and page name, so the caller owns it and
		/// must dispose it, as SaveOptions does with using.
		/// </summary>
		public static DecoupledStorage Storage
		{
			get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
		}

		public override string Category
		{
			get
			{
				// This is the category under which the options page will appear in
				// the tree of the Options Dialog.
				return GetCategory();
			}
		}
		public static string GetCategory()
		{
			return @"Editor\Code Analysis";
		}

		public override string PageName
		{
			get
			{
				// This is the name of the Options Page.
				// It appears in the tree of the Options Dialog.

				return GetPageName();
			}
		}
		public static string GetPageName()
		{
			return "Code Issues";
		}

		/// <summary>
		/// Evaluates to "Editor\Code Analysis\Code Issues", which Show passes to the Options
		/// command.
		/// </summary>
		public static string FullPath
		{
			get { return GetCategory() + @"\" + GetPageName(); }
		}

		public static void Show()
		{
			CodeRush.Command.Execute(@"Options", FullPath);
		}

		/// <summary>
		/// UpdateUI runs after every value is transferred, because the enabled states depend on
		/// both chkEnabled and chkSolutionWide holding their new values.
		/// </summary>
		void Reload(DecoupledStorage storage)
		{
			CodeIssueOptions options = new CodeIssueOptions();
			options.Load(storage);
			TransferToControls(options);
			UpdateUI();
		}

		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
		{
			Reload(ea.Storage);
		}

		#region QuickSettings

		private void InitializeQuickSettingProvider() {
			QuickSettingProvider = new OptionsPageQuickSettingProvider();
			QuickSettingProvider.SettingVisualizer = chkQuickEnable;
			QuickSettingProvider.PrepareControls += ehPrepareQuickSettingControls;
			QuickSettingProvider.CommitChanges += ehQuickSettingProviderCommitChanges;
			QuickSettingProvider.RestoreDefaults += ehQuickSettingProviderRestoreDefaults;
			QuickSettingProvider.Category = "Code Analysis";
			QuickSettingProvider.Index = 0;
		}

		/// <summary>
		/// Only the quick checkbox is set to the default Enabled value; nothing is saved here. A
		/// visualizer that is not a CheckEdit is ignored.
		/// </summary>
		void ehQuickSettingProviderRestoreDefaults(object sender, QuickSettingProviderRestoreDefaultsEventArgs args) {
			DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit enabledCheckBox = GetQuickSettingEnabledCheckBox(args.Visualizer);
			if (enabledCheckBox == null)
				return;
			using (DecoupledStorage storage = CodeRush.Options.GetStorage(this)) {
				CodeIssueOptions options = LoadOptions(storage);
				options.ResetToDefaults();
				enabledCheckBox.Checked = options.Enabled;
			}
		}

		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit GetQuickSettingEnabledCheckBox(System.Windows.Forms.Control rootControl) {
			return rootControl as DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit;
		}

		/// <summary>
		/// Loads the existing options first so that saving changes only Enabled and keeps every
		/// other stored setting. After saving, it asks CodeRush to reload options by the page's
		/// FullName.
		/// </summary>
		void ehQuickSettingProviderCommitChanges(object sender, QuickSettingProviderCommitChangesEventArgs args) {
			DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit enabledCheckBox = GetQuickSettingEnabledCheckBox(args.Visualizer);
			if (enabledCheckBox == null)
				return;
			bool isEnabled = enabledCheckBox.Checked;
			using (DecoupledStorage storage = CodeRush.Options.GetStorage(this)) {
				CodeIssueOptions options = LoadOptions(storage);
				options.Enabled = isEnabled;
				SaveOptions(options);
			}
			CodeRush.Options.Reload(FullName);
		}

		private void ehPrepareQuickSettingControls(object sender, EventArgs e) {
			using (DecoupledStorage storage = CodeRush.Options.GetStorage(this)) {
				CodeIssueOptions options = LoadOptions(storage);
				chkQuickEnable.Checked = options.Enabled;
			}
		}
		#endregion

		/// <summary>
		/// Every setting control follows chkEnabled. The panel also needs solution-wide analysis
		/// checked, so with Enabled off and SolutionWide on, chkSolutionWide is disabled and the
		/// panel becomes disabled too.
		/// </summary>
		void UpdateUI() {
			bool enabled = chkEnabled.Checked;
			chkShowCodeFixHint.Enabled = enabled;
			chkSolutionWide.Enabled = enabled;
			spinFiles.Enabled = enabled;
			spinPixels.Enabled = enabled;
			chkEnableBar.Enabled = enabled;
			chkCheckDesignerFiles.Enabled = enabled;
			chkShowSummaryHint.Enabled = enabled;
			chkShowRightMargin.Enabled = enabled;
			tbMasks.Enabled = enabled;
			pnlWideAnalysisOptions.Enabled = chkSolutionWide.Checked && chkSolutionWide.Enabled;
		}
		/// <summary>
		/// A null options object leaves the controls unchanged.
		/// </summary>
		void TransferToControls(CodeIssueOptions options)
		{
			if (options == null)
				return;
			chkEnabled.Checked = options.Enabled;
			chkSolutionWide.Checked = options.SolutionWide;
			chkEnableBar.Checked = options.ShowProjectBar;
			chkShowCodeFixHint.Checked = options.ShowCodeFixHint;
			spinPixels.Value = options.PixelsCount;
			spinFiles.Value = options.FilesCount;
			chkCheckDesignerFiles.Checked = options.CheckDesignerGeneratedFiles;
			chkShowSummaryHint.Checked = options.ShowSummaryHint;
			chkShowRightMargin.Checked = options.ShowRightMarginBar;
			tbMasks.Text = options.MasksEdit;
		}

		/// <summary>
		/// The spin values are decimals cast to int. IsFloatValue is false and the mask is N00, so
		/// the values are whole numbers; files range from 1 to 999 and pixels go up to 999.
		/// </summary>
		CodeIssueOptions GetFromControls()
		{
			return new CodeIssueOptions(){
					Enabled = chkEnabled.Checked,
					SolutionWide = chkSolutionWide.Checked,
					ShowProjectBar = chkEnableBar.Checked,
					ShowCodeFixHint = chkShowCodeFixHint.Checked,
					PixelsCount = (int) spinPixels.Value,
					FilesCount = (int) spinFiles.Value,
					CheckDesignerGeneratedFiles = chkCheckDesignerFiles.Checked,
					ShowSummaryHint = chkShowSummaryHint.Checked,
					ShowRightMarginBar = chkShowRightMargin.Checked,
					MasksEdit = tbMasks.Text
			};
		}

		/// <summary>
		/// Takes ownership of the storage and disposes it after loading, so the caller must not use
		/// that storage afterwards.
		/// </summary>
		static CodeIssueOptions LoadOptions(DecoupledStorage storage)
		{
			CodeIssueOptions options = new CodeIssueOptions();
			using (storage)
			{
				options.Load(storage);
			}
			return options;
		}
		public static CodeIssueOptions LoadOptions()
		{
			return LoadOptions(Storage);
		}
		/// <summary>
		/// A null options object is ignored and nothing is written.
		/// </summary>
		public static void SaveOptions(CodeIssueOptions options)
		{
			if (options == null)
				return;
			using (DecoupledStorage storage = Storage)
			{
				options.Save(storage);
			}
		}
		void OptCodeIssues_PreparePage(object sender,
			OptionsPageStorageEventArgs ea)
		{
			Reload(ea.Storage);
		}

		/// <summary>
		/// The storage is cleared before saving, so any key that Save does not write is removed
		/// rather than left stale.
		/// </summary>
		void OptCodeIssues_CommitChanges(object sender,
			OptionsPageStorageEventArgs ea)
		{
			ea.Storage.Clear();
			GetFromControls().Save(ea.Storage);
		}

		/// <summary>
		/// Only the controls change here; the defaults are stored only when the page later commits.
		/// </summary>
		void OptCodeIssues_RestoreDefaults(object sender,
			OptionsPageEventArgs ea)
		{
			TransferToControls(CodeIssueOptions.Default);
		}

		void chkEnabled_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateUI();
		}

		void chkSolutionWide_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateUI();
		}
	}
}
