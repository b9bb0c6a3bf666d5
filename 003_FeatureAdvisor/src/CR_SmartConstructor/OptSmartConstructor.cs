/*
 * Lets the user edit the smart constructor settings. On PreparePage and on HandleOptionsChanged it
 * loads a SmartConstructorOptions object from storage and copies it into the controls. On
 * CommitChanges it cleans up the field count, builds a new options object from the controls and
 * saves it. RestoreDefaults only refills the controls. The checkbox handlers keep dependent
 * controls enabled to match their owners, and the summary box's context menu offers edit commands
 * plus submenus that insert formatted text commands and string providers.
 */
using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace CR_SmartConstructor
{
	[UserLevel(UserLevel.NewUser)]
	public partial class OptSmartConstructor : DevExpress.CodeRush.Core.OptionsPage
	{
		public OptSmartConstructor()
		{
			InitializeComponent();
		}

		protected override void Initialize()
		{
			base.Initialize();
		}

		public static string GetCategory() { return "Editor\\Text Commands"; }
		public static string GetPageName() { return "Smart Constructor"; }
		/// <summary>
		/// Each read asks CodeRush.Options for the storage keyed by this page's category and name.
		/// The static LoadOptions() uses it, so callers can read the saved settings without
		/// creating the page.
		/// </summary>
		public static DevExpress.CodeRush.Core.DecoupledStorage Storage
		{
			get { return DevExpress.CodeRush.Core.CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
		}
		public override string Category { get { return GetCategory(); } }
		public override string PageName { get { return GetPageName(); } }

		protected override void HandleOptionsChanged(DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea) {
			SmartConstructorOptions options = LoadOptions(ea.Storage);
			TransferToControls(options);
		}
		
		/// <summary>
		/// Clamps a negative count to 0 and casts away any fraction: 3.7 becomes 3 and -2 becomes
		/// 0. It runs before GetFromControls, so the saved FieldsCount is a whole number of zero or
		/// more.
		/// </summary>
		private void CorrectControls() {
			if (sedFieldsCount.Value < 0) {
				sedFieldsCount.Value = 0;
			}

			sedFieldsCount.Value = (int) sedFieldsCount.Value;
		}

		private void TransferToControls(SmartConstructorOptions options)
		{
			sedFieldsCount.Value = options.FieldsCount;
			chkAlwaysSelect.Checked = options.AlwaysSelect;
			chkSelectWhenGrater.Checked = options.SelectWhenGrater;
			chkNeverSelect.Checked = options.NeverSelect;
			// This is derived from chkNeverSelect's new Checked value, so it must stay below the
			// line that assigns it. Enabled states are recomputed here because values loaded from
			// storage would otherwise leave them matching the previous state.
			chkInitializeUnselectedFields.Enabled = !chkNeverSelect.Checked;
			chkInitializeUnselectedFields.Checked = options.InitializeUnselected;
			chkUseSerialization.Checked = options.UseSerialization;

			chkGenerateProperties.Checked = options.GenerateProperties;
			chkGenerateXmlComments.Checked = options.GenerateXmlComments;
			chkGenerateBaseFields.Checked = options.GenerateBaseFields;
			edDefaultSummary.Text = options.DefaultSummaryText;
			edDefaultSummary.Enabled = chkGenerateXmlComments.Checked;
			lblDefaultSummaryDescription.Enabled = chkGenerateXmlComments.Checked;

			// All three sort radios are cleared first, so only the one matching SortMode ends up
			// checked. If SortMode matches no case, all three stay unchecked.
			chkDeclarationSort.Checked = false;
			chkNameSort.Checked = false;
			chkTypeSort.Checked = false;

			switch (options.SortMode) {
				case FieldSelectorSortMode.ByDeclaration:
					chkDeclarationSort.Checked = true;
					break;

				case FieldSelectorSortMode.ByName:
					chkNameSort.Checked = true;
					break;

				case FieldSelectorSortMode.ByType:
					chkTypeSort.Checked = true;
					break;
			}

			// Placed last so the spin edit follows the final state of chkSelectWhenGrater.
			sedFieldsCount.Enabled = chkSelectWhenGrater.Checked;
		}

		private SmartConstructorOptions GetFromControls()
		{
			SmartConstructorOptions options = new SmartConstructorOptions();
			options.FieldsCount = (int) sedFieldsCount.Value;
			options.AlwaysSelect = chkAlwaysSelect.Checked;
			options.SelectWhenGrater = chkSelectWhenGrater.Checked;
			options.NeverSelect = chkNeverSelect.Checked;
			options.InitializeUnselected = chkInitializeUnselectedFields.Checked;
			options.GenerateProperties = chkGenerateProperties.Checked;
			options.GenerateXmlComments = chkGenerateXmlComments.Checked;
			options.GenerateBaseFields = chkGenerateBaseFields.Checked;
			options.DefaultSummaryText = edDefaultSummary.Text;
			options.UseSerialization = chkUseSerialization.Checked;

			// The checks run in order, so a later checked radio overrides an earlier one. If none
			// is checked, SortMode keeps the value the new options object started with.
			if (chkDeclarationSort.Checked) {
				options.SortMode = FieldSelectorSortMode.ByDeclaration;
			}
			
			if (chkNameSort.Checked) {
				options.SortMode = FieldSelectorSortMode.ByName;
			}

			if (chkTypeSort.Checked) {
				options.SortMode = FieldSelectorSortMode.ByType;
			}

			return options;
		}

		private static SmartConstructorOptions LoadOptions(DevExpress.CodeRush.Core.DecoupledStorage storage)
		{
			return SmartConstructorOptions.LoadFrom(storage);
		}

		public static SmartConstructorOptions LoadOptions() {
			return LoadOptions(Storage);
		}

		private void OptSmartConstructor_CommitChanges(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
		{
			// Must run before GetFromControls so that the (int) cast reads an already clamped
			// value.
			CorrectControls();
			SmartConstructorOptions options = GetFromControls();
			
			// The using block disposes the storage from the event args once the options are saved.
			using (DevExpress.CodeRush.Core.DecoupledStorage storage = ea.Storage) {
				options.Save(storage);
			}
		}

		private void OptSmartConstructor_PreparePage(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea) {
			SmartConstructorOptions options = LoadOptions(ea.Storage);
			TransferToControls(options);
		}

		/// <summary>
		/// Only the controls change here. Nothing is written until the next commit.
		/// </summary>
		private void OptSmartConstructor_RestoreDefaults(object sender, DevExpress.CodeRush.Core.OptionsPageEventArgs ea) {
			TransferToControls(SmartConstructorOptions.GetDefaults());
		}

		/// <summary>
		/// Wired to chkSelectWhenGrater, so the count can only be edited while that radio is
		/// selected.
		/// </summary>
		private void chkFiedlsCount_CheckedChanged(object sender, System.EventArgs e) {
			sedFieldsCount.Enabled = chkSelectWhenGrater.Checked;
		}

		private void chkNeverSelect_CheckedChanged(object sender, System.EventArgs e) {
			chkInitializeUnselectedFields.Enabled = !chkNeverSelect.Checked;
		}

		private void chkGenerateXmlComments_CheckedChanged(object sender, System.EventArgs e) {
			lblDefaultSummaryDescription.Enabled = chkGenerateXmlComments.Checked;
			edDefaultSummary.Enabled = chkGenerateXmlComments.Checked;
		}

		private void miEditorUndo_Click(object sender, System.EventArgs e) {
			edDefaultSummary.Undo();
		}

		private void miEditorCut_Click(object sender, System.EventArgs e) {
			edDefaultSummary.Cut();
		}

		private void miEditorCopy_Click(object sender, System.EventArgs e) {
			edDefaultSummary.Copy();
		}

		private void miEditorPaste_Click(object sender, System.EventArgs e) {
			edDefaultSummary.Paste();
		}

		private void miEditorDelete_Click(object sender, System.EventArgs e) {
			edDefaultSummary.SelectedText = string.Empty;
		}

		private void miEditorSelectAll_Click(object sender, System.EventArgs e) {
			edDefaultSummary.SelectAll();
		}

		private void FillCommandMenu() {
			// Runs on every popup. The placeholder item is passed by ref so ExchangeMenus can swap
			// it for the built command menu and update the field.
			CodeRush.Templates.ExchangeMenus(this.cmEditor.MenuItems, ref miInsertCommand,
				CodeRush.Templates.CommandMenu(
				new System.EventHandler(this.CommandHistoryClick),
				new System.EventHandler(this.CommandSelectClick)));
		}

		private void CommandSelectClick(object sender, System.EventArgs e) {
			TextCommand command = CodeRush.Templates.SelectTextCommand();
			
			if (command != null) {
				InsertText(CodeRush.TextCommands.Format(command));
				
				// The command is recorded under its CommandName, which is the key
				// CommandHistoryClick looks up through the menu item's text.
				CodeRush.History.TextCommands.Add(command.CommandName, command);
			}
		}

		private void CommandHistoryClick(object sender, System.EventArgs e) {
			MenuItem item = (MenuItem) sender;
			// The item's caption is used as the history key. The as-cast yields null for a value
			// that is not a TextCommand, and then nothing is inserted.
			TextCommand command = CodeRush.History.TextCommands[item.Text].Value as TextCommand;
			
			if (command != null) {
				InsertText(CodeRush.TextCommands.Format(command));
			}
		}

		private void FillStringProviderMenu() {
			CodeRush.Templates.ExchangeMenus(this.cmEditor.MenuItems, ref miInsertStringProvider,
				CodeRush.Templates.StringProviderMenu(
				new System.EventHandler(this.StringProviderHistoryClick),
				new System.EventHandler(this.StringProviderSelectClick)));
		}

		private void StringProviderSelectClick(object sender, System.EventArgs e) {
			StringProviderBase stringProvider = CodeRush.Templates.SelectStringProvider(this.LanguageID);
			
			if (stringProvider != null) {
				InsertText(CodeRush.Strings.Format(stringProvider));
				
				// Adds the provider to history under ProviderName, so it can later be chosen from
				// the history entries.
				CodeRush.History.StringProviders.Add(stringProvider.ProviderName, stringProvider);
			}
		}

		private void StringProviderHistoryClick(object sender, System.EventArgs e) {
			MenuItem item = (MenuItem) sender;
			StringProviderBase stringProvider = CodeRush.History.StringProviders[item.Text].Value as StringProviderBase;
			
			if (stringProvider != null) {
				InsertText(CodeRush.Strings.Format(stringProvider));
			}
		}

		/// <summary>
		/// Collapsing the selection first means assigning SelectedText inserts at the selection
		/// start instead of replacing the highlighted text.
		/// </summary>
		private void InsertText(string text) {
			if (edDefaultSummary.SelectionLength > 0) {
				edDefaultSummary.SelectionLength = 0;
			}

			edDefaultSummary.SelectedText = text;
		}

		private void cmEditor_Popup(object sender, System.EventArgs e) {
			// Each item is enabled from the box's current state: Copy, Cut and Delete need a
			// selection, and Paste needs text on the clipboard.
			miEditorUndo.Enabled = edDefaultSummary.CanUndo;
			bool stringSelected = (edDefaultSummary.SelectionLength > 0);
			miEditorCopy.Enabled = stringSelected;
			miEditorCut.Enabled  = stringSelected;
			miEditorPaste.Enabled = DevExpress.CodeRush.Core.CodeRush.Clipboard.HasText;
			miEditorDelete.Enabled = stringSelected;

			// Both insert submenus are rebuilt on each popup, so their history entries match the
			// current history.
			FillCommandMenu();
			FillStringProviderMenu();
		}
	}
}
