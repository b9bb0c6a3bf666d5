/*
 * Answers whether a smart-tag provider should appear in the context menu or the popup. It reads
 * the saved choice from the options page's storage, and the provider's own flags act as defaults.
 */
using DevExpress.CodeRush.Core;

namespace JalmeVo
{
    public class SmartTagProviderCatalog
    {
        /// <summary>
        /// A fresh storage object is built from the options category and page name on each query.
        /// </summary>
        private static DecoupledStorage GetStorage()
        {
            return new DecoupledStorage(OptSmartTagProvidersCatalog.GetCategory(), OptSmartTagProvidersCatalog.GetPageName());
        }

        public static bool ShowInContextMenu(SmartTagProviderBase provider)
        {
            DecoupledStorage Storage = GetStorage();
            return SmartTagProviderCatalogItem.Load(provider, Storage).ShowInContextMenu;
        }

        public static bool ShowInPopup(SmartTagProviderBase provider)
        {
            DecoupledStorage Storage = GetStorage();
            return SmartTagProviderCatalogItem.Load(provider, Storage).ShowInPopUp;
        }
    }
}
