using DevExpress.CodeRush.Core;

namespace CR_DuplicateLine
{
    /// <summary>
    /// The options page of the duplicate-line rules ("Editor\Auto Complete\Duplicate Line"): its storage
    /// holds the rule sets of each language (DuplicateLineLanguages); the page lists the rules of the
    /// active language.
    /// </summary>
    [UserLevel(UserLevel.Advanced)]
    public class OptDuplicateLine : RegexRulesPage
    {
        protected override System.Collections.IEnumerable GetRules(string languageID)
        {
            return new DuplicateLineLanguages(this)[languageID];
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
            foreach (DuplicateLineRegex regex in GetOldItems<DuplicateLineRegexCollection>(@"Editor\Refactoring", "Duplicate Line", languageID))
                if (!collection.Contains(regex))
                    collection.Add(regex);
        }
    }
}
