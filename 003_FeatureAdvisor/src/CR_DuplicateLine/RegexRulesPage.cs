using System.Collections;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace CR_DuplicateLine
{
    /// <summary>
    /// An options page of per-language rules (duplicate line's and smart paste's): it lists the rules its storage
    /// keeps for the active language, and reads the rules kept at the page's former place.
    /// </summary>
    public abstract class RegexRulesPage : OptionsPage
    {
        private ListBox lstRules;

        protected RegexRulesPage()
        {
            lstRules = new ListBox();
            lstRules.Dock = DockStyle.Fill;
            Controls.Add(lstRules);
            PreparePage += new PreparePageEventHandler(RegexRulesPage_PreparePage);
        }

        /// <summary>The rules the page's storage keeps for a language.</summary>
        protected abstract IEnumerable GetRules(string languageID);

        private void RegexRulesPage_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            lstRules.Items.Clear();
            foreach (object regex in GetRules(CodeRush.Language.Active))
                lstRules.Items.Add(regex);
        }

        /// <summary>The rules kept for a language at the page's former place (category and page name).</summary>
        protected static IList GetOldItems<TCollection>(string category, string pageName, string languageID)
            where TCollection : IList, new()
        {
            return new OldRules<TCollection>(category, pageName)[languageID];
        }

        private class OldRules<TCollection> : LanguageStorage where TCollection : IList, new()
        {
            public OldRules(string category, string pageName) : base(category, pageName)
            {
            }

            protected override object NewItem()
            {
                return new TCollection();
            }

            public IList this[string languageID]
            {
                get { return (IList)GetValue(languageID); }
            }
        }
    }
}
