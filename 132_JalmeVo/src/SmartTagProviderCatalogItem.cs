/*
 * Holds one smart-tag provider's menu visibility settings, stored under the provider's display
 * name. Load reads each flag with the provider's own value as the default, and LoadDefault skips
 * storage entirely. Save writes both flags back under the same name and keys, so a saved item is
 * what Load returns next time.
 */
using System.Drawing;
using DevExpress.CodeRush.Core;

namespace JalmeVo
{
    public class SmartTagProviderCatalogItem
    {
        /// <summary>
        /// Key names shared by Load and Save; changing one orphans previously saved values.
        /// </summary>
        private const string STR_ShowInContext = "ShowInContext";
        private const string STR_ShowInPopUp = "ShowInPopup";

        public string Name;
        public bool ShowInContextMenu;
        public bool ShowInPopUp;

        private Bitmap _Image;
        
        private SmartTagProviderCatalogItem(string name, bool showInContext, bool showInPopUp, Bitmap image)
        {
            Name = name;
            ShowInContextMenu = showInContext;
            ShowInPopUp = showInPopUp;
            _Image = image;
        }

        public static SmartTagProviderCatalogItem Load(SmartTagProviderBase provider, DecoupledStorage storage)
        {
            // A null storage gives the provider's defaults instead of failing.
            if (storage == null)
                return LoadDefault(provider);
            // The display name is both the item's Name and its storage section, so providers with
            // the same display name share settings.
            string Name = provider.DisplayName;
            bool ShowInContext = storage.ReadBoolean(Name, STR_ShowInContext, provider.ShowInContextMenu);
            bool ShowInPopUp = storage.ReadBoolean(Name, STR_ShowInPopUp, provider.ShowInPopupMenu);
            return new SmartTagProviderCatalogItem(Name, ShowInContext, ShowInPopUp, provider.Image);
        }

        public static SmartTagProviderCatalogItem LoadDefault(SmartTagProviderBase provider)
        {
            return new SmartTagProviderCatalogItem(provider.DisplayName, provider.ShowInContextMenu, provider.ShowInPopupMenu, provider.Image);
        }

        public void Save(DecoupledStorage storage)
        {
            storage.WriteBoolean(Name, STR_ShowInContext, ShowInContextMenu);
            storage.WriteBoolean(Name, STR_ShowInPopUp, ShowInPopUp);
        }

        public Bitmap Image
        {
            get { return _Image; }
        }
    }
}
