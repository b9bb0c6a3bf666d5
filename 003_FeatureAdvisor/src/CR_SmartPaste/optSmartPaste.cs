using DevExpress.CodeRush.Core;
using CR_DuplicateLine;

namespace CR_SmartPaste
{
    /// <summary>
    /// The options page of the smart (intelligent) paste rules ("Editor\Clipboard\Intelligent Paste", the page the
    /// core's settings rules count the rules of): its storage holds the rule sets of each language
    /// (SmartPasteLanguages) and the document's last language; the page lists the rules of the active language.
    /// </summary>
    [UserLevel(UserLevel.Advanced)]
    public class optSmartPaste : RegexRulesPage
    {
        protected override System.Collections.IEnumerable GetRules(string languageID)
        {
            return new SmartPasteLanguages(this)[languageID];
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
            foreach (SmartPasteRegex regex in GetOldItems<SmartPasteRegexCollection>(GetCategory(), "Smart Paste", languageID))
                if (!collection.Contains(regex))
                    collection.Add(regex);
        }
    }
}
