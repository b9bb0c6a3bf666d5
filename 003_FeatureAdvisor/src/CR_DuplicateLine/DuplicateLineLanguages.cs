/*
 * Stores duplicate-line regex collections by language ID on top of LanguageStorage. NewItem
 * supplies an empty DuplicateLineRegexCollection, and the string indexer casts the base value for
 * a language ID back to that type.
 */
namespace CR_DuplicateLine
{
    using DevExpress.CodeRush.Core;

    public class DuplicateLineLanguages : LanguageStorage
    {
        public DuplicateLineLanguages() : base(OptDuplicateLine.GetCategory(), OptDuplicateLine.GetPageName())
        {
        }

        public DuplicateLineLanguages(OptionsPage optionsPage) : base(optionsPage.Category, optionsPage.PageName)
        {
        }

        protected override object NewItem()
        {
            return new DuplicateLineRegexCollection();
        }

        public DuplicateLineRegexCollection this[string languageID]
        {
            get
            {
                return (DuplicateLineRegexCollection) base.GetValue(languageID);
            }
        }
    }
}
