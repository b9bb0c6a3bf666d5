/*
 * Holds one alias collection per language ID for a given options category and page. NewItem
 * supplies an empty AliasCollection whenever the base LanguageStorage needs a new item.
 */
using DevExpress.CodeRush.Core;

namespace DX_RegExAliasOptions
{
    public class RegExAliasLanguages : LanguageStorage
    {
        public RegExAliasLanguages(OptionsPage optionsPage)
            : base(optionsPage.Category, optionsPage.PageName)
        { 	
        }
        public RegExAliasLanguages(string category, string pageName) :
            base(category, pageName)
        { 	
        }

        protected override object NewItem()
        {
            return new AliasCollection();
        }
        /// <summary>
        /// Casts the value that the base storage keeps for this language ID back to an
        /// AliasCollection.
        /// </summary>
        public AliasCollection this[string languageID] {
            get { return (AliasCollection)GetValue(languageID); }
        }
    }
}
