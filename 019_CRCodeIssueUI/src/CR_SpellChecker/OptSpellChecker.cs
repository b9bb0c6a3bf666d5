/*
 * Runs an options page that edits spell checker settings through a working SpellCheckerOptions
 * object held by the page. On page preparation or an options-changed notice, Reload loads that
 * object from storage and UpdateControls copies it into the check boxes, combo boxes and
 * dictionary list. On commit, UpdateOptions copies the controls back into the object before it is
 * saved. The dictionary Add and Delete buttons change the object's Dictionaries directly. A
 * separate quick-setting path works on its own fresh SpellCheckerOptions loaded from storage and
 * changes only Enabled.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using System.Collections.Generic;
using DevExpress.ZenmeRix.Controls;
using System.Globalization;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker;

namespace CR_SpellChecker
{
    [QuickSettingsSupported, UserLevel(UserLevel.NewUser)]
    public class OptSpellChecker : OptionsPage
    {
    	/// <summary>
    	/// Working copy shared by every page handler. It is created lazily by Options, filled from
    	/// storage in Reload, and written back only in OptSpellChecker_CommitChanges.
    	/// </summary>
    	SpellCheckerOptions _Options;

    	#region Initialization

    	/// <summary>
    	/// Master switch. Its CheckStateChanged handler enables or disables the three groups below
    	/// it.
    	/// </summary>
    	private CheckEdit chkEnable;
        private CheckEdit chkIgnoreEmails;
        private GroupControl grpSpellcheckContexts;
        private CheckEdit chkIgnoreRepeatedWords;
        private CheckEdit chkStrings;
        private CheckEdit chkXMLComments;
        private CheckEdit chkIgnoreMixedCaseWords;
        private CheckEdit chkComments;
        private GroupControl grpOptions;
        private CheckEdit chkIgnoreWordsWithNumbers;
        private CheckEdit chkIgnoreUrls;
        private CheckEdit chkIgnoreUpperCaseWords;
        private GroupControl grpDictionaries;
        private CheckEdit chkHtmlText;
        private CheckEdit chkHtmlAttrs;
        /// <summary>
        /// Hidden on the page (Visible is false). It is used only as the quick-setting visualizer.
        /// </summary>
        private CheckEdit chkQuickEnable;
        /// <summary>
        /// Shows the properties of the dictionary selected in lDictionariesList.
        /// </summary>
        private DevExpress.CodeRush.UserControls.PropertyGrid propertyDictionary;
        private CheckEdit chkCheckDesigner;
        private CheckEdit chkCheckResource;
        /// <summary>
        /// Holds the SpellDictionary objects themselves rather than their names, so SelectedItem
        /// can be cast back and compared in btnDelete_Click.
        /// </summary>
        private ListBoxControl lDictionariesList;
        private TextEdit edtNameDictionary;
        private SimpleButton btnDeleteDictionary;
        private SimpleButton btnAddDictionary;
        private LabelControl labelControl1;
        /// <summary>
        /// Holds culture display names, with text editing disabled. UpdateOptions maps the chosen
        /// name back to a CultureInfo.
        /// </summary>
        private ComboBoxEdit cbCulture;
        private LabelControl labelControl2;
        private LabelControl labelControl4;
        /// <summary>
        /// Item order Standard, Open Office, Custom must match the index cases in
        /// btnAddDictionary_Click.
        /// </summary>
        private ComboBoxEdit cbDictionaryType;

        /// <summary>
        /// Fills the culture list once per page instance, so its items exist before UpdateControls
        /// sets cbCulture.EditValue.
        /// </summary>
        protected override void Initialize()
    	{
    		base.Initialize();
    		InitializeQuickSettingProvider();
            FillCbCulture();
        }

    	/// <summary>
    	/// The three handlers wired here read and write storage directly through their own
    	/// SpellCheckerOptions, never through _Options.
    	/// </summary>
    	private void InitializeQuickSettingProvider()
    	{
    		QuickSettingProvider = new OptionsPageQuickSettingProvider();
			QuickSettingProvider.SettingVisualizer = chkQuickEnable;
			QuickSettingProvider.PrepareControls += new EventHandler(ehPrepareQuickSettingControls);
			QuickSettingProvider.CommitChanges += new OptionsPageQuickSettingProvider.CommitChangesEventHandler(ehQuickSettingProviderCommitChanges);
			QuickSettingProvider.RestoreDefaults += new OptionsPageQuickSettingProvider.RestoreDefaultsEventHandler(ehQuickSettingProviderRestoreDefaults);
    		QuickSettingProvider.Category = "Visualize";
    		QuickSettingProvider.Index = 1;
    	}

		/// <summary>
		/// Loads the stored settings, resets them and shows only the default Enabled value. Nothing
		/// is saved here, so the default reaches storage only through the commit handler.
		/// </summary>
		private void ehQuickSettingProviderRestoreDefaults(object sender, QuickSettingProviderRestoreDefaultsEventArgs args)
		{
			// Null when the visualizer is not a CheckEdit, in which case the handler does nothing.
			CheckEdit chkEnable = GetQuickSettingEnabledCheckBox(args.Visualizer);
			if (chkEnable == null)
				return;
			using (DecoupledStorage storage = CodeRush.Options.GetStorage(this))
			{
                SpellCheckerOptions options = new SpellCheckerOptions();
                options.Load(storage);
                options.ResetToDefaults();
                chkEnable.Checked = options.Enabled;
			}
		}

		private CheckEdit GetQuickSettingEnabledCheckBox(Control rootControl)
		{
			return rootControl as CheckEdit;
		}

		/// <summary>
		/// Uses load, modify, save so that every stored setting except Enabled keeps its value. The
		/// options are then reloaded under this page's FullName.
		/// </summary>
		private void ehQuickSettingProviderCommitChanges(object sender, QuickSettingProviderCommitChangesEventArgs args)
		{
			CheckEdit chkEnable = GetQuickSettingEnabledCheckBox(args.Visualizer);
			if (chkEnable == null)
				return;
			bool enabled = chkEnable.Checked;
			using (DecoupledStorage storage = CodeRush.Options.GetStorage(this))
			{
                SpellCheckerOptions options = new SpellCheckerOptions();
                options.Load(storage);
                options.Enabled = enabled;
                options.Save(storage);
			}
    		CodeRush.Options.Reload(FullName);
		}

		/// <summary>
		/// Uses the chkQuickEnable field directly rather than the visualizer from event arguments.
		/// </summary>
		private void ehPrepareQuickSettingControls(object sender, EventArgs e)
    	{
			using (DecoupledStorage storage = CodeRush.Options.GetStorage(this))
			{
                SpellCheckerOptions options = new SpellCheckerOptions();
                options.Load(storage);
                chkQuickEnable.Checked = options.Enabled;
            }
    	}

		/// <summary>
		/// Category and page name together select the storage location in Storage and the path used
		/// by FullPath and Show.
		/// </summary>
		public static string GetCategory()
		{
			return "Editor";
		}

		public static string GetPageName()
		{
			return "Spell Checker";
		}
        #endregion

    	/// <summary>
    	/// Called from PreparePage and HandleOptionsChanged. The load must come first, or the
    	/// controls would show stale values.
    	/// </summary>
    	private void Reload(DecoupledStorage storage)
		{
			Options.Load(storage);
			UpdateControls();
		}

		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
		{
			Reload(ea.Storage);
		}

        /// <summary>
        /// Creates the options object on first access, so callers never see null.
        /// </summary>
        private SpellCheckerOptions Options
		{
			get
			{
				if (_Options == null)
				{
					_Options = new SpellCheckerOptions();
				}
				return _Options;
			}
		}

        /// <summary>
        /// Adds the display name of every culture, sorted with ArrayList's default comparer. The
        /// list order therefore differs from the GetCultures order that UpdateOptions searches.
        /// </summary>
        private void FillCbCulture()
        {
            ArrayList items = new ArrayList();
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.AllCultures))
            {
                items.Add(culture.DisplayName);
            }
            items.Sort();
            cbCulture.Properties.Items.AddRange(items.ToArray());
        }

        /// <summary>
        /// ORs one flag per checked box. For example, Comments and Strings checked gives Comments |
        /// Strings, and nothing checked gives None.
        /// </summary>
        private SpellCheckContexts GetSpellCheckContext()
        {
            SpellCheckContexts result = SpellCheckContexts.None;
            if (chkComments.Checked)
                result |= SpellCheckContexts.Comments;
            if (chkStrings.Checked)
                result |= SpellCheckContexts.Strings;
            if (chkXMLComments.Checked)
                result |= SpellCheckContexts.XMLDocComments;
            if (chkHtmlAttrs.Checked)
                result |= SpellCheckContexts.HtmlAttribute;
            if (chkHtmlText.Checked)
                result |= SpellCheckContexts.HtmlText;
            if (chkMemberName.Checked)
                result |= SpellCheckContexts.MemberName;
            return result;
        }

        /// <summary>
        /// Inverse of GetSpellCheckContext, testing each of the same six flags. Bits outside those
        /// six are not shown, and GetSpellCheckContext does not rebuild them.
        /// </summary>
        private void SetSpellCheckContext(SpellCheckContexts contexts)
        {
            chkComments.Checked = (contexts & SpellCheckContexts.Comments) != 0;
            chkStrings.Checked = (contexts & SpellCheckContexts.Strings) != 0;
            chkXMLComments.Checked = (contexts & SpellCheckContexts.XMLDocComments) != 0;
            chkHtmlAttrs.Checked = (contexts & SpellCheckContexts.HtmlAttribute) != 0;
            chkHtmlText.Checked = (contexts & SpellCheckContexts.HtmlText) != 0;
            chkMemberName.Checked = (contexts & SpellCheckContexts.MemberName) != 0;
        }

        /// <summary>
        /// Sets the group Enabled states directly as well as through chkEnable. CheckStateChanged
        /// fires only when the state actually changes, so if chkEnable already matches, its handler
        /// would not run.
        /// </summary>
        private void UpdateControls()
        {
            chkEnable.Checked = Options.Enabled;
            chkCheckDesigner.Checked = Options.CheckDesigner;
            chkCheckResource.Checked = Options.CheckResource;
            grpSpellcheckContexts.Enabled = Options.Enabled;
            grpOptions.Enabled = Options.Enabled;
            grpDictionaries.Enabled = Options.Enabled;
            SetSpellCheckContext(Options.SpellcheckContext);
            UpdateControlFromOptionsSpelling(Options.SpellingOptions);
            UpdateDictionariesControl();
            cbCulture.EditValue = Options.Culture.DisplayName;
        }

        /// <summary>
        /// Clearing and refilling resets the selection, so callers that need one set SelectedIndex
        /// afterwards.
        /// </summary>
        private void UpdateDictionariesControl()
        {
            lDictionariesList.Items.Clear();
            foreach (SpellDictionary dict in Options.Dictionaries)
            {
                lDictionariesList.Items.Add(dict);
            }
        }

        /// <summary>
        /// These check boxes have AllowGrayed set, so the three-state value Default can be shown as
        /// Indeterminate.
        /// </summary>
        private void UpdateControlFromOptionsSpelling(OptionsSpelling options)
        {
            chkIgnoreEmails.CheckState = GetCheckState(options.IgnoreEmails);
            chkIgnoreMixedCaseWords.CheckState = GetCheckState(options.IgnoreMixedCaseWords);
            chkIgnoreRepeatedWords.CheckState = GetCheckState(options.IgnoreRepeatedWords);
            chkIgnoreUpperCaseWords.CheckState = GetCheckState(options.IgnoreUpperCaseWords);
            chkIgnoreUrls.CheckState = GetCheckState(options.IgnoreUrls);
            chkIgnoreWordsWithNumbers.CheckState = GetCheckState(options.IgnoreWordsWithNumbers);
        }

        /// <summary>
        /// Maps False to Unchecked, True to Checked, and Default or any other value to
        /// Indeterminate. GetDefaultBoolean reverses this mapping.
        /// </summary>
        private CheckState GetCheckState(DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean state)
        {
            switch (state)
            {
                case DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.Default:
                    return CheckState.Indeterminate;
                case DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.False:
                    return CheckState.Unchecked;
                case DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.True:
                    return CheckState.Checked;
                default:
                    return CheckState.Indeterminate;
            }
        }

        /// <summary>
        /// The culture is found by linear search over display names, and break keeps the first
        /// match. If nothing matches, for example while EditValue is still the initial empty
        /// string, Options.Culture is left unchanged.
        /// </summary>
        private void UpdateOptions()
        {
            Options.Enabled = chkEnable.Checked;
            Options.CheckDesigner = chkCheckDesigner.Checked;
            Options.CheckResource = chkCheckResource.Checked;
            Options.SpellcheckContext = GetSpellCheckContext();
            // The options object returned by SpellingOptions is edited in place.
            UpdateOptionsSpellingFromControl(Options.SpellingOptions);
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.AllCultures))
            {
                if (culture.DisplayName == cbCulture.EditValue as string)
                {
                    Options.Culture = culture;
                    break;
                }
            }
        }

        private void UpdateOptionsSpellingFromControl(OptionsSpelling options)
        {
            options.IgnoreEmails = GetDefaultBoolean(chkIgnoreEmails.CheckState);
            options.IgnoreMixedCaseWords = GetDefaultBoolean(chkIgnoreMixedCaseWords.CheckState);
            options.IgnoreRepeatedWords = GetDefaultBoolean(chkIgnoreRepeatedWords.CheckState);
            options.IgnoreUpperCaseWords = GetDefaultBoolean(chkIgnoreUpperCaseWords.CheckState);
            options.IgnoreUrls = GetDefaultBoolean(chkIgnoreUrls.CheckState);
            options.IgnoreWordsWithNumbers = GetDefaultBoolean(chkIgnoreWordsWithNumbers.CheckState);
        }

        /// <summary>
        /// Indeterminate and any unknown state map to Default, so a grayed box keeps its value
        /// through a save.
        /// </summary>
        private DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean GetDefaultBoolean(CheckState state)
        {
            switch (state)
            {
                case CheckState.Checked:
                    return DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.True;
                case CheckState.Indeterminate:
                    return DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.Default;
                case CheckState.Unchecked:
                    return DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.False;
                default:
                    return DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.Default;
            }
        }

        /// <summary>
        /// UpdateOptions must run before Save, or the old values would be written. Dictionaries are
        /// already in Options through the buttons, so they are not read back from the list.
        /// </summary>
        private void OptSpellChecker_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            UpdateOptions();
            Options.Save(ea.Storage);
        }

        private void OptSpellChecker_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

        /// <summary>
        /// Resets only the in-memory copy. Storage is untouched until the next commit.
        /// </summary>
        private void OptSpellChecker_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            Options.ResetToDefaults();
            UpdateControls();
        }

        private void chkEnable_CheckStateChanged(object sender, EventArgs e)
        {
            grpSpellcheckContexts.Enabled = chkEnable.Checked;
            grpOptions.Enabled = chkEnable.Checked;
            grpDictionaries.Enabled = chkEnable.Checked;
        }

        /// <summary>
        /// When the list is empty or has no selection, SelectedItem is null and the grid is handed
        /// null.
        /// </summary>
        private void lDictionariesList_SelectedIndexChanged(object sender, EventArgs e)
        {
            propertyDictionary.PropertyGridControl.SelectedObject = lDictionariesList.SelectedItem;
        }

        /// <summary>
        /// Removes the first dictionary equal to the selected one, then selects its predecessor.
        /// For example, deleting index 2 of four selects index 1, and deleting index 0 of three
        /// selects the new index 0.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (lDictionariesList.SelectedItem == null)
                return;
            int New_Index = lDictionariesList.SelectedIndex;
            foreach (SpellDictionary dict in Options.Dictionaries)
            {
                if (dict.Equals(lDictionariesList.SelectedItem as SpellDictionary))
                {
                    Options.Dictionaries.Remove(dict);
                    // Stops the loop right after Remove, so enumeration does not continue over the
                    // changed collection.
                    break;
                } 
            }
            UpdateDictionariesControl();
            if (New_Index > 0)
                New_Index--;
            lDictionariesList.SelectedIndex = New_Index;
        }

        /// <summary>
        /// The name comes from the text box, which starts as "NoName", and duplicate names are not
        /// checked. An index outside 0 to 2 adds nothing, but the list is still refreshed and its
        /// last item selected.
        /// </summary>
        private void btnAddDictionary_Click(object sender, EventArgs e)
        {
            switch (cbDictionaryType.SelectedIndex)
            {
                case 0:
                    Options.Dictionaries.Add(new SpellDictionary(edtNameDictionary.Text, SpellDictionaryType.Standard));
                    break;
                case 1:
                    Options.Dictionaries.Add(new SpellDictionary(edtNameDictionary.Text, SpellDictionaryType.OpenOffice));
                    break;
                case 2:
                    Options.Dictionaries.Add(new SpellDictionary(edtNameDictionary.Text, SpellDictionaryType.Custom));
                    break;
            }
            UpdateDictionariesControl();
            // Selects the last item, which is the new dictionary when Add appends, because the
            // list mirrors the Dictionaries order.
            lDictionariesList.SelectedIndex = lDictionariesList.ItemCount - 1;
        }
        private System.ComponentModel.IContainer components;
        private CheckEdit chkMemberName;

        /// <summary>
        /// InitializeComponent also hooks this page's CommitChanges, PreparePage and
        /// RestoreDefaults handlers.
        /// </summary>
        public OptSpellChecker()
            : base()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Creates and lays out every control, pairing each BeginInit with an EndInit. It also
        /// hooks the handlers for chkEnable, the two buttons, the dictionary list and the page
        /// events.
        /// </summary>
        private void InitializeComponent()
        {
            this.chkEnable = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.grpSpellcheckContexts = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
            this.chkHtmlText = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkHtmlAttrs = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkStrings = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkComments = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkXMLComments = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.grpOptions = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
            this.chkCheckResource = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkCheckDesigner = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.labelControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.cbCulture = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
            this.chkIgnoreWordsWithNumbers = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkIgnoreUrls = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkIgnoreUpperCaseWords = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkIgnoreRepeatedWords = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkIgnoreMixedCaseWords = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkIgnoreEmails = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.grpDictionaries = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
            this.labelControl4 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.cbDictionaryType = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
            this.edtNameDictionary = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.btnDeleteDictionary = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnAddDictionary = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.labelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.propertyDictionary = new DevExpress.CodeRush.UserControls.PropertyGrid();
            this.lDictionariesList = new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl();
            this.chkQuickEnable = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkMemberName = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnable.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpSpellcheckContexts)).BeginInit();
            this.grpSpellcheckContexts.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkHtmlText.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkHtmlAttrs.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkStrings.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkComments.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkXMLComments.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpOptions)).BeginInit();
            this.grpOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkCheckResource.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkCheckDesigner.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbCulture.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreWordsWithNumbers.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreUrls.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreUpperCaseWords.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreRepeatedWords.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreMixedCaseWords.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreEmails.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpDictionaries)).BeginInit();
            this.grpDictionaries.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbDictionaryType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edtNameDictionary.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lDictionariesList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkQuickEnable.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkMemberName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // chkEnable
            // 
            this.chkEnable.Location = new System.Drawing.Point(12, 12);
            this.chkEnable.Name = "chkEnable";
            this.chkEnable.Properties.Caption = "Enabled";
            this.chkEnable.Size = new System.Drawing.Size(75, 19);
            this.chkEnable.TabIndex = 0;
            this.chkEnable.CheckStateChanged += new System.EventHandler(this.chkEnable_CheckStateChanged);
            // 
            // grpSpellcheckContexts
            // 
            this.grpSpellcheckContexts.Controls.Add(this.chkMemberName);
            this.grpSpellcheckContexts.Controls.Add(this.chkHtmlText);
            this.grpSpellcheckContexts.Controls.Add(this.chkHtmlAttrs);
            this.grpSpellcheckContexts.Controls.Add(this.chkStrings);
            this.grpSpellcheckContexts.Controls.Add(this.chkComments);
            this.grpSpellcheckContexts.Controls.Add(this.chkXMLComments);
            this.grpSpellcheckContexts.Location = new System.Drawing.Point(12, 39);
            this.grpSpellcheckContexts.Name = "grpSpellcheckContexts";
            this.grpSpellcheckContexts.Size = new System.Drawing.Size(130, 145);
            this.grpSpellcheckContexts.TabIndex = 1;
            this.grpSpellcheckContexts.Text = "Context";
            // 
            // chkHtmlText
            // 
            this.chkHtmlText.Location = new System.Drawing.Point(5, 95);
            this.chkHtmlText.Name = "chkHtmlText";
            this.chkHtmlText.Properties.Caption = "Html text";
            this.chkHtmlText.Size = new System.Drawing.Size(120, 19);
            this.chkHtmlText.TabIndex = 4;
            // 
            // chkHtmlAttrs
            // 
            this.chkHtmlAttrs.Location = new System.Drawing.Point(5, 77);
            this.chkHtmlAttrs.Name = "chkHtmlAttrs";
            this.chkHtmlAttrs.Properties.Caption = "Html attributes";
            this.chkHtmlAttrs.Size = new System.Drawing.Size(120, 19);
            this.chkHtmlAttrs.TabIndex = 3;
            // 
            // chkStrings
            // 
            this.chkStrings.Location = new System.Drawing.Point(5, 41);
            this.chkStrings.Name = "chkStrings";
            this.chkStrings.Properties.Caption = "Strings";
            this.chkStrings.Size = new System.Drawing.Size(120, 19);
            this.chkStrings.TabIndex = 2;
            // 
            // chkComments
            // 
            this.chkComments.Location = new System.Drawing.Point(5, 23);
            this.chkComments.Name = "chkComments";
            this.chkComments.Properties.Caption = "Comments";
            this.chkComments.Size = new System.Drawing.Size(120, 19);
            this.chkComments.TabIndex = 1;
            // 
            // chkXMLComments
            // 
            this.chkXMLComments.Location = new System.Drawing.Point(5, 59);
            this.chkXMLComments.Name = "chkXMLComments";
            this.chkXMLComments.Properties.Caption = "XML comments";
            this.chkXMLComments.Size = new System.Drawing.Size(120, 19);
            this.chkXMLComments.TabIndex = 2;
            // 
            // grpOptions
            // 
            this.grpOptions.Controls.Add(this.chkCheckResource);
            this.grpOptions.Controls.Add(this.chkCheckDesigner);
            this.grpOptions.Controls.Add(this.labelControl2);
            this.grpOptions.Controls.Add(this.cbCulture);
            this.grpOptions.Controls.Add(this.chkIgnoreWordsWithNumbers);
            this.grpOptions.Controls.Add(this.chkIgnoreUrls);
            this.grpOptions.Controls.Add(this.chkIgnoreUpperCaseWords);
            this.grpOptions.Controls.Add(this.chkIgnoreRepeatedWords);
            this.grpOptions.Controls.Add(this.chkIgnoreMixedCaseWords);
            this.grpOptions.Controls.Add(this.chkIgnoreEmails);
            this.grpOptions.Location = new System.Drawing.Point(148, 39);
            this.grpOptions.Name = "grpOptions";
            this.grpOptions.Size = new System.Drawing.Size(423, 145);
            this.grpOptions.TabIndex = 2;
            this.grpOptions.Text = "Options";
            // 
            // chkCheckResource
            // 
            this.chkCheckResource.Location = new System.Drawing.Point(11, 93);
            this.chkCheckResource.Name = "chkCheckResource";
            this.chkCheckResource.Properties.Caption = "Check resource files";
            this.chkCheckResource.Size = new System.Drawing.Size(120, 19);
            this.chkCheckResource.TabIndex = 11;
            // 
            // chkCheckDesigner
            // 
            this.chkCheckDesigner.Location = new System.Drawing.Point(11, 69);
            this.chkCheckDesigner.Name = "chkCheckDesigner";
            this.chkCheckDesigner.Properties.Caption = "Check designer files";
            this.chkCheckDesigner.Size = new System.Drawing.Size(120, 19);
            this.chkCheckDesigner.TabIndex = 10;
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(13, 26);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(35, 13);
            this.labelControl2.TabIndex = 9;
            this.labelControl2.Text = "Culture";
            // 
            // cbCulture
            // 
            this.cbCulture.EditValue = "";
            this.cbCulture.Location = new System.Drawing.Point(12, 43);
            this.cbCulture.Name = "cbCulture";
            this.cbCulture.Properties.AllowNullInput = DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.False;
            this.cbCulture.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbCulture.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbCulture.Size = new System.Drawing.Size(162, 20);
            this.cbCulture.TabIndex = 8;
            // 
            // chkIgnoreWordsWithNumbers
            // 
            this.chkIgnoreWordsWithNumbers.EditValue = null;
            this.chkIgnoreWordsWithNumbers.Location = new System.Drawing.Point(215, 115);
            this.chkIgnoreWordsWithNumbers.Name = "chkIgnoreWordsWithNumbers";
            this.chkIgnoreWordsWithNumbers.Properties.AllowGrayed = true;
            this.chkIgnoreWordsWithNumbers.Properties.Caption = "Ignore words with numbers";
            this.chkIgnoreWordsWithNumbers.Size = new System.Drawing.Size(190, 19);
            this.chkIgnoreWordsWithNumbers.TabIndex = 7;
            // 
            // chkIgnoreUrls
            // 
            this.chkIgnoreUrls.EditValue = null;
            this.chkIgnoreUrls.Location = new System.Drawing.Point(215, 97);
            this.chkIgnoreUrls.Name = "chkIgnoreUrls";
            this.chkIgnoreUrls.Properties.AllowGrayed = true;
            this.chkIgnoreUrls.Properties.Caption = "Ignore URLs";
            this.chkIgnoreUrls.Size = new System.Drawing.Size(190, 19);
            this.chkIgnoreUrls.TabIndex = 6;
            // 
            // chkIgnoreUpperCaseWords
            // 
            this.chkIgnoreUpperCaseWords.EditValue = null;
            this.chkIgnoreUpperCaseWords.Location = new System.Drawing.Point(215, 79);
            this.chkIgnoreUpperCaseWords.Name = "chkIgnoreUpperCaseWords";
            this.chkIgnoreUpperCaseWords.Properties.AllowGrayed = true;
            this.chkIgnoreUpperCaseWords.Properties.Caption = "Ignore upper case words";
            this.chkIgnoreUpperCaseWords.Size = new System.Drawing.Size(190, 19);
            this.chkIgnoreUpperCaseWords.TabIndex = 5;
            // 
            // chkIgnoreRepeatedWords
            // 
            this.chkIgnoreRepeatedWords.EditValue = null;
            this.chkIgnoreRepeatedWords.Location = new System.Drawing.Point(215, 61);
            this.chkIgnoreRepeatedWords.Name = "chkIgnoreRepeatedWords";
            this.chkIgnoreRepeatedWords.Properties.AllowGrayed = true;
            this.chkIgnoreRepeatedWords.Properties.Caption = "Ignore repeated words";
            this.chkIgnoreRepeatedWords.Size = new System.Drawing.Size(180, 19);
            this.chkIgnoreRepeatedWords.TabIndex = 4;
            // 
            // chkIgnoreMixedCaseWords
            // 
            this.chkIgnoreMixedCaseWords.EditValue = null;
            this.chkIgnoreMixedCaseWords.Location = new System.Drawing.Point(215, 42);
            this.chkIgnoreMixedCaseWords.Name = "chkIgnoreMixedCaseWords";
            this.chkIgnoreMixedCaseWords.Properties.AllowGrayed = true;
            this.chkIgnoreMixedCaseWords.Properties.Caption = "Ignore mixed case words";
            this.chkIgnoreMixedCaseWords.Size = new System.Drawing.Size(180, 19);
            this.chkIgnoreMixedCaseWords.TabIndex = 3;
            // 
            // chkIgnoreEmails
            // 
            this.chkIgnoreEmails.EditValue = null;
            this.chkIgnoreEmails.Location = new System.Drawing.Point(215, 24);
            this.chkIgnoreEmails.Name = "chkIgnoreEmails";
            this.chkIgnoreEmails.Properties.AllowGrayed = true;
            this.chkIgnoreEmails.Properties.Caption = "Ignore emails";
            this.chkIgnoreEmails.Size = new System.Drawing.Size(180, 19);
            this.chkIgnoreEmails.TabIndex = 2;
            // 
            // grpDictionaries
            // 
            this.grpDictionaries.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpDictionaries.Controls.Add(this.labelControl4);
            this.grpDictionaries.Controls.Add(this.cbDictionaryType);
            this.grpDictionaries.Controls.Add(this.edtNameDictionary);
            this.grpDictionaries.Controls.Add(this.btnDeleteDictionary);
            this.grpDictionaries.Controls.Add(this.btnAddDictionary);
            this.grpDictionaries.Controls.Add(this.labelControl1);
            this.grpDictionaries.Controls.Add(this.propertyDictionary);
            this.grpDictionaries.Controls.Add(this.lDictionariesList);
            this.grpDictionaries.Location = new System.Drawing.Point(12, 190);
            this.grpDictionaries.Name = "grpDictionaries";
            this.grpDictionaries.Size = new System.Drawing.Size(636, 280);
            this.grpDictionaries.TabIndex = 3;
            this.grpDictionaries.Text = "Dictionaries";
            // 
            // labelControl4
            // 
            this.labelControl4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.labelControl4.Location = new System.Drawing.Point(346, 256);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new System.Drawing.Size(77, 13);
            this.labelControl4.TabIndex = 10;
            this.labelControl4.Text = "Dictionary type:";
            // 
            // cbDictionaryType
            // 
            this.cbDictionaryType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cbDictionaryType.EditValue = "Standard";
            this.cbDictionaryType.Location = new System.Drawing.Point(429, 253);
            this.cbDictionaryType.Name = "cbDictionaryType";
            this.cbDictionaryType.Properties.AllowNullInput = DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.False;
            this.cbDictionaryType.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbDictionaryType.Properties.Items.AddRange(new object[] {
            "Standard",
            "Open Office",
            "Custom"});
            this.cbDictionaryType.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbDictionaryType.Size = new System.Drawing.Size(110, 20);
            this.cbDictionaryType.TabIndex = 9;
            // 
            // edtNameDictionary
            // 
            this.edtNameDictionary.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.edtNameDictionary.EditValue = "NoName";
            this.edtNameDictionary.Location = new System.Drawing.Point(242, 253);
            this.edtNameDictionary.Name = "edtNameDictionary";
            this.edtNameDictionary.Size = new System.Drawing.Size(88, 20);
            this.edtNameDictionary.TabIndex = 3;
            // 
            // btnDeleteDictionary
            // 
            this.btnDeleteDictionary.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDeleteDictionary.Location = new System.Drawing.Point(5, 251);
            this.btnDeleteDictionary.Name = "btnDeleteDictionary";
            this.btnDeleteDictionary.Size = new System.Drawing.Size(75, 23);
            this.btnDeleteDictionary.TabIndex = 6;
            this.btnDeleteDictionary.Text = "Delete";
            this.btnDeleteDictionary.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnAddDictionary
            // 
            this.btnAddDictionary.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAddDictionary.Location = new System.Drawing.Point(556, 251);
            this.btnAddDictionary.Name = "btnAddDictionary";
            this.btnAddDictionary.Size = new System.Drawing.Size(75, 23);
            this.btnAddDictionary.TabIndex = 5;
            this.btnAddDictionary.Text = "Add";
            this.btnAddDictionary.Click += new System.EventHandler(this.btnAddDictionary_Click);
            // 
            // labelControl1
            // 
            this.labelControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.labelControl1.Location = new System.Drawing.Point(132, 256);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(104, 13);
            this.labelControl1.TabIndex = 4;
            this.labelControl1.Text = "New dictionary name:";
            // 
            // propertyDictionary
            // 
            this.propertyDictionary.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.propertyDictionary.Location = new System.Drawing.Point(137, 24);
            this.propertyDictionary.Name = "propertyDictionary";
            this.propertyDictionary.Size = new System.Drawing.Size(493, 221);
            this.propertyDictionary.TabIndex = 1;
            // 
            // lDictionariesList
            // 
            this.lDictionariesList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lDictionariesList.Location = new System.Drawing.Point(6, 24);
            this.lDictionariesList.Name = "lDictionariesList";
            this.lDictionariesList.Size = new System.Drawing.Size(125, 221);
            this.lDictionariesList.TabIndex = 0;
            this.lDictionariesList.SelectedIndexChanged += new System.EventHandler(this.lDictionariesList_SelectedIndexChanged);
            // 
            // chkQuickEnable
            // 
            this.chkQuickEnable.Location = new System.Drawing.Point(291, 34);
            this.chkQuickEnable.Name = "chkQuickEnable";
            this.chkQuickEnable.Properties.Caption = "Spell checker";
            this.chkQuickEnable.Size = new System.Drawing.Size(88, 19);
            this.chkQuickEnable.TabIndex = 4;
            this.chkQuickEnable.Visible = false;
            // 
            // chkMemberName
            // 
            this.chkMemberName.Location = new System.Drawing.Point(5, 113);
            this.chkMemberName.Name = "chkMemberName";
            this.chkMemberName.Properties.Caption = "Name of members";
            this.chkMemberName.Size = new System.Drawing.Size(120, 19);
            this.chkMemberName.TabIndex = 4;
            // 
            // OptSpellChecker
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.chkQuickEnable);
            this.Controls.Add(this.grpDictionaries);
            this.Controls.Add(this.grpOptions);
            this.Controls.Add(this.grpSpellcheckContexts);
            this.Controls.Add(this.chkEnable);
            this.Name = "OptSpellchecker";
            this.Size = new System.Drawing.Size(656, 486);
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptSpellChecker_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptSpellChecker_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptSpellChecker_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnable.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpSpellcheckContexts)).EndInit();
            this.grpSpellcheckContexts.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkHtmlText.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkHtmlAttrs.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkStrings.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkComments.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkXMLComments.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpOptions)).EndInit();
            this.grpOptions.ResumeLayout(false);
            this.grpOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkCheckResource.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkCheckDesigner.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbCulture.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreWordsWithNumbers.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreUrls.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreUpperCaseWords.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreRepeatedWords.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreMixedCaseWords.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreEmails.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpDictionaries)).EndInit();
            this.grpDictionaries.ResumeLayout(false);
            this.grpDictionaries.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbDictionaryType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edtNameDictionary.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lDictionariesList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkQuickEnable.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkMemberName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Gives static access to the same storage the page uses, keyed by GetCategory and
        /// GetPageName, without needing a page instance.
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
        /// Evaluates to "Editor\Spell Checker", the path Show passes to the Options command.
        /// </summary>
        public static string FullPath
        {
            get { return GetCategory() + "\\" + GetPageName(); }
        }

        /// <summary>
        /// Opens the Options command at this page's path.
        /// </summary>
        public static void Show()
        {
            CodeRush.Command.Execute("Options", FullPath);
        }
    }
}
