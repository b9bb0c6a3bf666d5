/*
 * Fetches CodeRush options pages by name for code that works through IOptionsPageProvider,
 * preparing each page for the language given at construction and turning any failure into a null
 * result.
 */
using System.Threading;
using DevExpress.CodeRush.Core;

namespace ValbeTix {
    internal class CROptionsPageProvider : IOptionsPageProvider
    {
        private SynchronizationContext _Context;
        private string _SelectedLanguage;

        public CROptionsPageProvider(SynchronizationContext context, string selectedLanguage) {
            _Context = context;
            _SelectedLanguage = selectedLanguage;
        }
        /// <summary>
        /// Returns null for a null or empty name or when the lookup throws. An exception from
        /// OnPreparePage is swallowed, so the page is still returned even if its controls were not
        /// set up.
        /// </summary>
        public OptionsPage Get(string pageName) {
            if (string.IsNullOrEmpty(pageName))
                return null;

            try {
                OptionsPage page = CodeRush.Options.GetPage(pageName);

                try {
                    // Several options pages need this call to setup their controls
                    page.OnPreparePage(_SelectedLanguage);
                } catch {
                }

                return page;
            } catch {
                return null;
            }
        }
    }
}
