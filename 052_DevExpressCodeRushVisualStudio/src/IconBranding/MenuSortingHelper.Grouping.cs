using System.Linq;
using System.Windows.Controls;

namespace DevExpress.CodeRush.VisualStudio.IconBranding
{
    internal static partial class MenuSortingHelper
    {
        /// <summary>
        /// The parent entry of one provider's CodeRush items: a menu item named after the provider that holds the
        /// items, in their order, as its submenu (its priority and counter are the items'). A provider with one item
        /// gets none: the item stays as it is.
        /// </summary>
        static ActionInfo GroupParentMenu(IGrouping<object, ActionInfo> group)
        {
            var items = group.ToList();
            if (items.Count < 2)
                return null;
            var first = GetSuggestedAction(items[0].MenuItem);
            string name = first == null ? items[0].Name : GetProviderName(first);
            var parentMenu = new MenuItem { Header = name };
            foreach (var item in items)
            {
                if (item.MenuItem == null)
                    continue;
                ItemsControl.ItemsControlFromItemContainer(item.MenuItem)?.Items.Remove(item.MenuItem);
                parentMenu.Items.Add(item.MenuItem);
            }
            return new ActionInfo(parentMenu)
            {
                IsCRAction = true,
                Name = name,
                Provider = group.Key,
                NestedActions = items,
                Index = items.Min(ai => ai.Index)
            };
        }
    }
}
