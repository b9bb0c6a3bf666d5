using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace CR_DuplicateLine
{
    /// <summary>
    /// The options page of the duplicate-line rules ("Editor\Auto Complete\Duplicate Line"): its storage
    /// holds the rule sets of each language (DuplicateLineLanguages); the page lists the rules of the
    /// active language.
    /// </summary>
    [UserLevel(UserLevel.Advanced)]
    public class OptDuplicateLine : OptionsPage
    {
        private ListBox lstRules;

        public OptDuplicateLine()
        {
            lstRules = new ListBox();
            lstRules.Dock = DockStyle.Fill;
            Controls.Add(lstRules);
            PreparePage += new PreparePageEventHandler(OptDuplicateLine_PreparePage);
        }

        private void OptDuplicateLine_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            lstRules.Items.Clear();
            foreach (DuplicateLineRegex regex in new DuplicateLineLanguages(this)[CodeRush.Language.Active])
                lstRules.Items.Add(regex);
        }

        public static string GetCategory()
        {
            return @"Editor\Auto Complete";
        }

        public static string GetPageName()
        {
            return "Duplicate Line";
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
        /// Adds to a language's rules those kept on the page's former place, "Editor\Refactoring\Duplicate
        /// Line" (the settings rules of the core keep both pages), that the list does not hold yet.
        /// </summary>
        public static void AddOldItems(DuplicateLineRegexCollection collection, string languageID)
        {
            foreach (DuplicateLineRegex regex in new OldDuplicateLineLanguages()[languageID])
                if (!collection.Contains(regex))
                    collection.Add(regex);
        }

        private class OldDuplicateLineLanguages : LanguageStorage
        {
            public OldDuplicateLineLanguages() : base(@"Editor\Refactoring", "Duplicate Line")
            {
            }

            protected override object NewItem()
            {
                return new DuplicateLineRegexCollection();
            }

            public DuplicateLineRegexCollection this[string languageID]
            {
                get { return (DuplicateLineRegexCollection)GetValue(languageID); }
            }
        }
    }
}
