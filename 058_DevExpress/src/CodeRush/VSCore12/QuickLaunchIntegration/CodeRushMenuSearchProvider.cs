/*
 * Quick Launch search provider for CodeRush menus, with a fixed category GUID and the shortcut
 * "crmenu". Each valid query gets a new SearchTask built with this provider, the cookie, the query
 * and the callback. Results are marked as not cacheable.
 */
using Microsoft.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.Shell.Interop;
using System;

namespace DevExpress.CodeRush.VSCore12.QuickLaunchIntegration
{
    public class CodeRushMenuSearchProvider : IVsSearchProvider
    {
        const string STR_GUID = "492909C5-942E-46C3-AF05-3695A985CBDE";
        public CodeRushMenuSearchProvider()
            : base()
        {
            this.DisplayText = "CodeRush Menus";
            this.Description = "searches available menu items in Microsoft Visual Studio";
            this.Category = new Guid(STR_GUID);
        }

        public IVsSearchItemResult CreateItemResult(string inputText)
        {
            return null;
        }
        public IVsSearchTask CreateSearch(uint dwCookie, IVsSearchQuery pSearchQuery, IVsSearchProviderCallback pSearchCallback)
        {
            // A zero cookie or a missing query or callback produces no task.
            if (dwCookie == 0 || pSearchCallback == null || pSearchQuery == null)
                return null;

            return new SearchTask(this, dwCookie, pSearchQuery, pSearchCallback);
        }
        public void ProvideSearchSettings(IVsUIDataSource pSearchOptions)
        {
            // Turning off result caching makes every query run the search again.
            Microsoft.Internal.VisualStudio.PlatformUI.Utilities.SetValue(pSearchOptions, SearchProviderSettingsDataSource.PropertyNames.SearchResultsCacheable, false);
        }

        public Guid Category { get; private set; }
        public string Description { get; private set; }
        public string DisplayText { get; private set; }
        public string Shortcut
        {
            get { return "crmenu"; }
        }
        public string Tooltip
        {
            get { return null; }
        }
    }
}
