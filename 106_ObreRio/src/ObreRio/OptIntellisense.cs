/*
 * Keeps one IntellisenseOptions object in step with the page's check boxes and radio groups.
 * PreparePage and HandleOptionsChanged load it from the given storage through Reload, which then
 * pushes the values into the controls with UpdateControls. CommitChanges runs the other way:
 * UpdateOptions reads the controls back, the object is saved to storage, and it is handed to
 * CodeRush.Intellisense.LoadOptions. RestoreDefaults resets only the in-memory object and the
 * controls, so storage changes only on the next commit.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;

namespace ObreRio
{
    [UserLevel(UserLevel.NewUser)]
    public partial class OptIntellisense : OptionsPage
    {
        /// <summary>
        /// Stays null until the Options getter first creates it.
        /// </summary>
        IntellisenseOptions _Options = null;
        /// <summary>
        /// PreparePage fills {0} with the current template expansion shortcut; the &lt;b&gt; tags
        /// render because the label has AllowHtmlString set.
        /// </summary>
        const string STR_lblSuppressExpansionText =
            "When IntelliSense is active, a CodeRush Template is at the caret, and the template expansion key (<b>{0}</b>) has been pressed:";

        /// <summary>
        /// Built from the same category and page name as the instance properties, so static callers
        /// reach the storage this page reads and writes.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
        }

        public override string Category
        {
            get { return GetCategory(); }
        }

        public override string PageName
        {
            get { return GetPageName(); }
        }

        /// <summary>
        /// A category "A" and page "B" give "A\B", the path Show passes to the Options command.
        /// </summary>
        public static string FullPath
        {
            get { return GetCategory() + "\\" + GetPageName(); }
        }

        public static void Show()
        {
            CodeRush.Command.Execute("Options", FullPath);
        }

        public OptIntellisense()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            base.Initialize();
        }
        public static string GetCategory()
        {
            return IntellisenseOptions.GetCategory();
        }
        public static string GetPageName()
        {
            return IntellisenseOptions.GetPageName();
        }

        IntellisenseOptions Options
        {
            get
            {
                if (_Options == null)
                    _Options = new IntellisenseOptions();
                return _Options;
            }

            set
            {
                // Assigning the same instance is a no-op.
                if (_Options == value) return;
                _Options = value;
            }
        }

        void UpdateOptions()
        {
            Options.IntellisenseFeaturesEnabled = chkIntellisenseFeaturesEnabled.Checked;
            // Radio indexes map inversely. Index 0 of rgIntellisense means SupressIntellisenseDot
            // is true, and index 1 of rgSuppressExpansion means SuppressTemplateExpansion is true.
            // UpdateControls must keep the same mapping.
            Options.SupressIntellisenseDot = rgIntellisense.SelectedIndex == 0;
            Options.SuppressTemplateExpansion = rgSuppressExpansion.SelectedIndex == 1;
            Options.AddMethodCallParentheses = chkAddMethodCallParentheses.Checked;
            Options.ActivateDxTabInXAMLforVS2010 = chkActivateDXTabForVS2010.Checked;
            Options.ActivateDxTabInXAMLforVS2012 = chkActivateDXTabForVS2012.Checked;
            Options.ActivateDxTabInXAMLforVS2013andLater = chkActivateDXTabForVS2013andLater.Checked;
        }


        /// <summary>
        /// Only greys the controls out. Their Checked values stay and UpdateOptions still saves
        /// them.
        /// </summary>
        void EnableCheckBoxesForDXTab(bool enabled)
        {
            lblActivateDxTabInXAML.Enabled = enabled;
            chkActivateDXTabForVS2012.Enabled = enabled;
            chkActivateDXTabForVS2010.Enabled = enabled;
            chkActivateDXTabForVS2013andLater.Enabled = enabled;
        }

        void UpdateControls()
        {
            bool supportsDxTab = Options.IntellisenseFeaturesEnabled;
            chkIntellisenseFeaturesEnabled.Checked = supportsDxTab;
            // Called directly because setting Checked to its current value raises no
            // CheckedChanged, so the handler would not refresh the enabled state.
            EnableCheckBoxesForDXTab(supportsDxTab);
            rgIntellisense.SelectedIndex = Options.SupressIntellisenseDot ? 0 : 1;
            rgSuppressExpansion.SelectedIndex = Options.SuppressTemplateExpansion ? 1 : 0;
            chkAddMethodCallParentheses.Checked = Options.AddMethodCallParentheses;
            chkActivateDXTabForVS2010.Checked = Options.ActivateDxTabInXAMLforVS2010;
            chkActivateDXTabForVS2012.Checked = Options.ActivateDxTabInXAMLforVS2012;
            chkActivateDXTabForVS2013andLater.Checked = Options.ActivateDxTabInXAMLforVS2013andLater;
        }


        void Reload(DecoupledStorage decoupledStorage)
        {
            // The using disposes the storage once loading ends, so callers must not reuse it.
            using (decoupledStorage)
                Options.LoadFrom(decoupledStorage);
            UpdateControls();
        }

        string GetTemplateExpandShortcut()
        {
            // Only the first matching binding is used. With none, the label shows an empty bold
            // shortcut.
            System.Collections.Generic.IEnumerable<ICommandKeyBinding> bindings = CodeRush.Key.GetAllBindings(b => b.DisplayCommand == "TemplateExpand");
            foreach (ICommandKeyBinding binding in bindings)
                return binding.DisplayShortcut;
            return String.Empty;
        }

        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }



        private void OptIntellisense_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            lbSuppressExpansion.Text = String.Format(STR_lblSuppressExpansionText, GetTemplateExpandShortcut());
            Reload(ea.Storage);
        }

        private void OptIntellisense_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            UpdateOptions();
            // Storage is disposed before LoadOptions, which gets only the in-memory object.
            using (ea.Storage)
                Options.SaveTo(ea.Storage);
            CodeRush.Intellisense.LoadOptions(Options);
        }

        private void OptIntellisense_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            Options.ResetToDefaults();
            UpdateControls();
        }

        private void chkIntellisenseFeaturesEnabled_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps the XAML tab check boxes usable only while IntelliSense features are checked.
            bool supportsDxTab = chkIntellisenseFeaturesEnabled.Checked;
            EnableCheckBoxesForDXTab(supportsDxTab);
        }

        private void OptIntellisense_Load(object sender, EventArgs e)
        {

        }
    }
}
