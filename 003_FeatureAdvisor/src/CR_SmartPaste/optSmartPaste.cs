using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace CR_SmartPaste
{
    /// <summary>
    /// The options page of the smart (intelligent) paste rules ("Editor\Clipboard\Intelligent Paste", the page the
    /// core's settings rules count the rules of): its storage holds the rule sets of each language
    /// (SmartPasteLanguages) and the document's last language; the page lists the rules of the active language.
    /// </summary>
    [UserLevel(UserLevel.Advanced)]
    public class optSmartPaste : OptionsPage
    {
        private ListBox lstRules;

        public optSmartPaste()
        {
            lstRules = new ListBox();
            lstRules.Dock = DockStyle.Fill;
            Controls.Add(lstRules);
            PreparePage += new PreparePageEventHandler(optSmartPaste_PreparePage);
        }

        private void optSmartPaste_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            lstRules.Items.Clear();
            foreach (SmartPasteRegex regex in new SmartPasteLanguages(this)[CodeRush.Language.Active])
                lstRules.Items.Add(regex);
        }

        public static string GetCategory()
        {
            return @"Editor\Clipboard";
        }

        public static string GetPageName()
        {
            return "Intelligent Paste";
        }

        public override string Category
        {
            get { return GetCategory(); }
        }

        public override string PageName
        {
            get { return GetPageName(); }
        }

        public static DecoupledStorage Storage
        {
            get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
        }

        /// <summary>
        /// Adds to a language's rules those kept under the page's former name, "Smart Paste" (the feature's and this
        /// class's name), that the list does not hold yet.
        /// </summary>
        public static void AddOldItems(SmartPasteRegexCollection collection, string languageID)
        {
            foreach (SmartPasteRegex regex in new OldSmartPasteLanguages()[languageID])
                if (!collection.Contains(regex))
                    collection.Add(regex);
        }

        private class OldSmartPasteLanguages : LanguageStorage
        {
            public OldSmartPasteLanguages() : base(GetCategory(), "Smart Paste")
            {
            }

            protected override object NewItem()
            {
                return new SmartPasteRegexCollection();
            }

            public SmartPasteRegexCollection this[string languageID]
            {
                get { return (SmartPasteRegexCollection)GetValue(languageID); }
            }
        }
    }
}
