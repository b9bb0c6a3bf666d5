/*
 * Rearranges a light bulb context menu by reading each menu item's suggested action through
 * reflection, classifying it, and rebuilding the item order. SortContextMenu drives the flow:
 * CollectActionsInfo sorts items into a MenuSortingContainer as CR items, top VS items or other VS
 * items. The menu is then stripped, CR groups become submenus, and the CR items may be sorted by
 * usage counters. Finally the kept items are reinserted at the top, with separators between
 * providers. FeatureDescriptors is a static cache of those counters shared by sorting and click
 * tracking: it is loaded on the first sort, and clicks on hooked CR items increment it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CodeActions;
using Microsoft.CodeAnalysis.CodeFixes;
using Microsoft.CodeAnalysis.CodeRefactorings;
using Microsoft.VisualStudio.Language.Intellisense;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Refactorings;
using DevExpress.CodeAnalysis.Refactorings.Actions;
using DevExpress.CodeAnalysis.UI;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Services;
using Microsoft.VisualStudio;

namespace DevExpress.CodeRush.VisualStudio.IconBranding
{
    internal static partial class MenuSortingHelper
    {
        /// <summary>
        /// Per-feature usage counters keyed by action name, shared by SortCRItems and
        /// MenuItemClick; it stays null until LoadFeatureDescriptorsIfNeeded runs with non-null
        /// options, and until then clicks are not counted.
        /// </summary>
        internal static Dictionary<string, uint> FeatureDescriptors;
        /// <summary>
        /// Provider names listed in both spaced and unspaced spellings, so a provider is matched in
        /// either form.
        /// </summary>
        public static HashSet<string> topVSProviderNames = new HashSet<string> {
            "FullyQualify", "Fully Qualify",
            "AddUsingOrImport", "Add Using or Import", "AddImport",
            "ImplementAbstractClass", "Implement Abstract Class",
            "ImplementInterface", "Implement Interface",
            "Extract Method Code Action Provider",
            "RenameTracking", "Rename Tracking"
        };
        public const string STR_RenameTrackingVS15 = "Rename Tracking";
        public const string STR_RenameTracking = "RenameTracking";


        const string STR_EmbedSelection = "Embed Selection";
        const string STR_TypeToFilter = "Type to filter:";

        /// <summary>
        /// Walks the menu once, before anything is moved, and records each item's original position
        /// in Index, which CreateSubMenu later uses to place group submenus. Items that are not
        /// MenuItems, or whose action cannot be read, are skipped. CR actions are kept even with an
        /// empty name, while VS actions with an empty name are dropped.
        /// </summary>
        static MenuSortingContainer CollectActionsInfo(ContextMenu contextMenu, bool removeConflictingItems)
        {
            var result = new MenuSortingContainer();
            for (int i = 0; i < contextMenu.Items.Count; i++)
            {
                var mi = GetMenuItem(contextMenu.ItemContainerGenerator, contextMenu.Items[i]) as MenuItem;
                if (mi == null)
                    continue;

                var actionInfo = GetActionInfo(mi);
                if (actionInfo == null)
                    continue;

                actionInfo.Index = i;
                if (actionInfo.IsCRAction)
                {
                    result.AddCRItem(actionInfo);
                    // Conflict names are gathered only when the caller will remove conflicting
                    // items, so ConflictedItems stays empty otherwise.
                    if (removeConflictingItems)
                        result.ConflictedItems.UnionWith(actionInfo.ConflictedNames);
                    continue;
                }

                if (String.IsNullOrEmpty(actionInfo.Name))
                    continue;

                if (actionInfo.IsTopVsAction)
                    result.AddTopVSItem(actionInfo);
                else
                    result.AddVSItem(actionInfo);
            }

            return result;
        }



        /// <summary>
        /// Runs after the menu is rebuilt and moves keyboard focus to the first item.
        /// </summary>
        static void ProcessFirstItem(ItemCollection allItems)
        {
            if (allItems == null || allItems.Count == 0)
                return;

            var firstMenuItem = allItems[0] as MenuItem;
            if (firstMenuItem != null)
            {
                // When the first item is an "Embed Selection" CR action and other items follow,
                // the light bulb is told not to expand that first item on focus, so focusing it
                // does not open its submenu.
                if (allItems.Count > 1)
                {
                    var action = GetSuggestedAction(firstMenuItem);
                    var attribute = action == null ? null : CodeRushCodeActionAttribute.GetAttribute(action.GetType());
                    if (attribute != null)
                    {
                        var providerName = GetProviderName(action);
                        if (providerName == STR_EmbedSelection)
                            DisableExpandFirstMenuItemWhenFocused(GetLightBulbControl(firstMenuItem));
                    }
                }

                // Focus is queued on the dispatcher rather than set now, so it runs after the
                // current menu changes have been processed.
                Action act = delegate { firstMenuItem.Focus(); };
                firstMenuItem.Dispatcher.BeginInvoke(act);
            }
        }

        /// <summary>
        /// Prefers the Name of an ExportCodeFixProvider or ExportCodeRefactoringProvider attribute
        /// on the provider's type, checked in that order. It falls back to the action's DisplayText
        /// when there is no provider or neither attribute is present.
        /// </summary>
        static string GetProviderName(ISuggestedAction suggestedAction)
        {
            var providerType = GetProvider(suggestedAction)?.GetType();
            if (providerType == null)
                return suggestedAction.DisplayText;

            var codeFix = providerType.GetCustomAttributes(typeof(ExportCodeFixProviderAttribute), true)?.FirstOrDefault() as ExportCodeFixProviderAttribute;
            if (codeFix != null)
                return codeFix.Name;

            var codeRefactoring = providerType.GetCustomAttributes(typeof(ExportCodeRefactoringProviderAttribute), true)?.FirstOrDefault() as ExportCodeRefactoringProviderAttribute;
            if (codeRefactoring != null)
                return codeRefactoring.Name;

            return suggestedAction.DisplayText;
        }

        /// <summary>
        /// Classifies an item in four steps, and the first match wins. First, the suggested action
        /// type carries CodeRushCodeActionAttribute and is named by DisplayText. Second, the
        /// wrapped CodeAction carries it and is named by its Title. Third, the provider carries it
        /// and is named by the provider name. Last, a VS action with a non-empty Title is checked
        /// against the top-provider rules. Anything else yields null. A CR action titled exactly
        /// "Rename" is flagged so it can be dropped when a VS rename exists.
        /// </summary>
        static ActionInfo GetActionInfo(MenuItem mi)
        {
            var suggestedAction = GetSuggestedAction(mi);
            if (suggestedAction == null)
                return null;

            string providerName = GetProviderName(suggestedAction);
            if (CodeRushCodeActionAttribute.GetAttribute(suggestedAction.GetType()) != null)
            {
                var result = new ActionInfo(mi)
                {
                    IsCRAction = true,
                    Name = suggestedAction?.DisplayText
                };
                if (result.Name == "Rename")
                    result.IsCRRenameAction = true;
                result.SetPriority_ConflictedInfo(suggestedAction);
                result.SetProvider(suggestedAction);
                return result;
            }

            // An action with no readable CodeAction is not classified at all, even if its provider
            // would have qualified in the third step.
            var codeAction = GetCodeAction(suggestedAction);
            if (codeAction == null)
                return null;

            if (CodeRushCodeActionAttribute.GetAttribute(codeAction.GetType()) != null)
            {
                var result = new ActionInfo(mi)
                {
                    IsCRAction = true,
                    Name = codeAction.Title
                };
                if (result.Name == "Rename")
                    result.IsCRRenameAction = true;
                result.SetPriority_ConflictedInfo(codeAction);
                result.SetProvider(suggestedAction);
                return result;
            }

            if (ProviderHasCodeRushCodeActionAttribute(suggestedAction))
            {
                var result = new ActionInfo(mi)
                {
                    IsCRAction = true,
                    Name = providerName
                };
                result.SetProvider(suggestedAction);
                return result;
            }

            if (!String.IsNullOrEmpty(codeAction.Title))
            {
                var result = new ActionInfo(mi) { Name = codeAction.Title };
                result.CheckIsTopVsAction(providerName);
                result.SetProvider(suggestedAction);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Reads the member named "Provider" from the suggested action through ReflectionUtils, and
        /// returns null for a null action.
        /// </summary>
        internal static object GetProvider(ISuggestedAction suggestedAction)
        {
            if (suggestedAction == null)
                return null;
            return ReflectionUtils.GetFieldValue<object>(suggestedAction, "Provider");
        }
        static bool ProviderHasCodeRushCodeActionAttribute(ISuggestedAction suggestedAction)
        {
            var provider = GetProvider(suggestedAction);
            if (provider == null)
                return false;

            if (provider?.GetType() == null)
                return false;

            return CodeRushCodeActionAttribute.GetAttribute(provider.GetType()) != null;
        }

        /// <summary>
        /// Matches by prefix: a conflict name "Add" selects every VS item whose name starts with
        /// "Add". An item matching several conflict names is added once for each match.
        /// </summary>
        static IEnumerable<ActionInfo> GetConflictedItems(MenuSortingContainer container)
        {
            var result = new List<ActionInfo>();
            foreach (var conflictedName in container.ConflictedItems)
                result.AddRange(container.VSItems.Where(ai => ai.Name.StartsWith(conflictedName)));

            return result;
        }

        /// <summary>
        /// Returns the generated container for a data item, or the item itself when there is no
        /// generator or no container, so callers can cast either way.
        /// </summary>
        static object GetMenuItem(ItemContainerGenerator containerGenerator, object item)
        {
            if (containerGenerator == null)
                return item;

            return containerGenerator.ContainerFromItem(item) ?? item;
        }

        /// <summary>
        /// Inserting in reverse at one index keeps the original order. For example, inserting [a,
        /// b] at 3 puts b at 3, then a at 3, which leaves a, b.
        /// </summary>
        static void InsertItems(ItemCollection allItems, int index, params MenuItem[] items)
        {
            if (allItems == null || items == null || !items.Any())
                return;

            foreach (MenuItem mi in Enumerable.Reverse(items))
                allItems.Insert(index, mi);
        }

        /// <summary>
        /// Same reverse trick at position 0, so the items end up first in their list order. A later
        /// call puts its items above the earlier ones.
        /// </summary>
        public static void InsertItemsAtStart(ItemCollection allItems, IEnumerable<ActionInfo> items)
        {
            if (allItems == null || items == null || !items.Any())
                return;

            foreach (ActionInfo mi in items.Reverse())
                allItems.Insert(0, mi.MenuItem);
        }

        /// <summary>
        /// Loads only once. A null dictionary from the options is replaced by an empty one, so
        /// later calls don't retry and counter increments always have a target.
        /// </summary>
        static void LoadFeatureDescriptorsIfNeeded(MenuItemsPriorityDescriptor options)
        {
            if (FeatureDescriptors != null)
                return;
            if (options == null)
                return;

            FeatureDescriptors = options.GetFeatureDescriptorsDictionary();
            if (FeatureDescriptors == null)
                FeatureDescriptors = new Dictionary<string, uint>();

        }

        /// <summary>
        /// Only the Return key counts as choosing the item. Exceptions are logged so a failure
        /// never escapes into the menu's input handling.
        /// </summary>
        static void MenuItem_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key != Key.Return)
                    return;

                MenuItemClick(sender as MenuItem);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }
        static void MenuItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                MenuItemClick(sender as MenuItem);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }
        /// <summary>
        /// Detaches both preview handlers first, so a single choice is counted once per time
        /// SetSortingInfo hooked the item. The counter is then incremented under the action's name,
        /// but only for CR actions and only once FeatureDescriptors has been loaded.
        /// </summary>
        internal static void MenuItemClick(MenuItem mi)
        {
            if (mi == null)
                return;

            mi.PreviewKeyDown -= MenuItem_PreviewKeyDown;
            mi.PreviewMouseDown -= MenuItem_PreviewMouseDown;

            if (FeatureDescriptors == null)
                return;

            var actionInfo = GetActionInfo(mi);
            if (actionInfo == null)
                return;

            if (!actionInfo.IsCRAction)
                return;

            MenuItemsPriorityDescriptor.IncrementFeatureCounter(FeatureDescriptors, actionInfo.Name);
        }

        /// <summary>
        /// Removes each info's MenuItem from the live collection. Infos whose item is no longer
        /// present are ignored by ItemCollection.Remove.
        /// </summary>
        public static void RemoveItems(ItemCollection allItems, IEnumerable<ActionInfo> infos)
        {
            if (allItems == null || infos == null || !infos.Any())
                return;

            foreach (var info in infos)
                allItems.Remove(info.MenuItem);
        }

        /// <summary>
        /// Collects separators first and removes them afterwards, because removing while
        /// enumerating the collection would invalidate the enumerator.
        /// </summary>
        static void RemoveSeparators(ItemCollection itemCollection)
        {
            if (itemCollection == null)
                return;

            var separators = new List<Separator>();
            foreach (object o in itemCollection)
                if (o is Separator)
                    separators.Add((Separator)o);

            separators.ForEach(el => itemCollection.Remove(el));
        }
        /// <summary>
        /// Rebuilds the menu with a Separator before each item whose provider differs from the
        /// previous one, or is null, except at position 0. For example, providers A, A, B give A,
        /// A, separator, B. Non-MenuItem entries are dropped by the rebuild.
        /// </summary>
        static void SetSeparators(ItemCollection itemCollection, MenuSortingContainer container)
        {
            if (itemCollection == null || container == null)
                return;

            var list = new List<object>();
            object firstProvider = null;
            var count = itemCollection.Count;

            for (int i = 0; i < count; i++)
            {
                var item = itemCollection[i] as MenuItem;
                if (item == null)
                    continue;

                var provider = container.GetProvider(item);
                if (provider == null || provider != firstProvider)
                    if (i != 0)
                        list.Add(new Separator());

                list.Add(item);
                firstProvider = provider;
            }

            itemCollection.Clear();
            list.ForEach(el => itemCollection.Add(el));
        }
        /// <summary>
        /// Makes sure the usage counters are loaded before sorting, then replaces CRItems with the
        /// sorted list.
        /// </summary>
        static void SortCRItems(MenuSortingContainer container, MenuItemsPriorityDescriptor menuItemsPriorityDescriptor)
        {
            if (container?.CRItems == null || menuItemsPriorityDescriptor == null)
                return;

            LoadFeatureDescriptorsIfNeeded(menuItemsPriorityDescriptor);
            container.CRItems = SortMenuItems(container.CRItems, FeatureDescriptors);
        }

        /// <summary>
        /// Assigns counters and click hooks first, because ActionsComparer orders on that data, and
        /// then orders descending, so higher-priority items come first.
        /// </summary>
        static List<ActionInfo> SortMenuItems(List<ActionInfo> menuItems, Dictionary<string, uint> descriptors)
        {
            if (menuItems == null || descriptors == null)
                return menuItems;

            foreach (var mi in menuItems)
                SetPriority(mi, descriptors);

            var result = menuItems?.OrderByDescending(ai => ai, new ActionsComparer());
            return result?.ToList();
        }

        /// <summary>
        /// Copies the stored usage count for this name, if there is one, and hooks the item so a
        /// later choice increments that count. Items without a MenuItem or name get neither.
        /// </summary>
        static void SetSortingInfo(ActionInfo actionInfo, Dictionary<string, uint> descriptors)
        {
            if (actionInfo.MenuItem == null || String.IsNullOrEmpty(actionInfo.Name))
                return;

            if (descriptors.ContainsKey(actionInfo.Name))
                actionInfo.Counter = descriptors[actionInfo.Name];

            var mi = actionInfo.MenuItem;
            mi.PreviewKeyDown += MenuItem_PreviewKeyDown;
            mi.PreviewMouseDown += MenuItem_PreviewMouseDown;
        }

        /// <summary>
        /// A group item is not ranked itself: its nested actions receive counters and are sorted
        /// inside the group.
        /// </summary>
        static void SetPriority(ActionInfo actionInfo, Dictionary<string, uint> descriptors)
        {
            if (actionInfo.HasNestedActions)
            {
                foreach (var nested in actionInfo.NestedActions)
                    SetSortingInfo(nested, descriptors);

                actionInfo.SortNestedActions();
                return;
            }

            SetSortingInfo(actionInfo, descriptors);
        }

        /// <summary>
        /// Depth-first, pre-order search of the visual tree: each child is tested before its own
        /// descendants, and the first match is returned.
        /// </summary>
        public static FrameworkElement GetChild(DependencyObject element, Func<FrameworkElement, bool> func)
        {
            if (element == null)
                return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i) as FrameworkElement;
                if (child != null && func(child))
                    return child;

                child = GetChild(child, func);
                if (child != null)
                    return child;
            }

            return null;
        }

        /// <summary>
        /// Reads the non-public instance field "CodeAction" from the suggested action's runtime
        /// type. It returns null when the field is absent or holds something else.
        /// </summary>
        public static CodeAction GetCodeAction(ISuggestedAction suggestedAction)
        {
            CodeAction result = null;
            FieldInfo field = suggestedAction?.GetType().GetField("CodeAction", BindingFlags.Instance | BindingFlags.NonPublic);
            if (field != null)
                result = field.GetValue(suggestedAction) as CodeAction;

            return result;
        }

        /// <summary>
        /// Only items whose runtime type has the light bulb menu item's full name are read. Their
        /// public "Action" field supplies the suggested action, and all other items yield null.
        /// </summary>
        public static ISuggestedAction GetSuggestedAction(MenuItem mi)
        {
            ISuggestedAction result = null;
            var type = mi?.GetType();
            if (type == null || type.ToString() != "Microsoft.VisualStudio.Language.Intellisense.Implementation.LightBulbMenuItem")
                return null;
            FieldInfo field = type.GetField("Action", BindingFlags.Instance | BindingFlags.Public);
            if (field != null)
                result = field.GetValue(mi) as ISuggestedAction;

            return result;
        }
        /// <summary>
        /// Removes the flagged VS rename only from the list. Its menu item was already taken out
        /// with the top VS items, so it simply isn't reinserted.
        /// </summary>
        static void RemoveVSRename(List<ActionInfo> vsItems)
        {
            if (vsItems == null || vsItems.Count == 0)
                return;

            var vsRenameItem = vsItems.Find(item => item.IsVsRenameAction);
            if (vsRenameItem != null)
                vsItems.Remove(vsRenameItem);
        }

        /// <summary>
        /// Drops the CR rename from the list only when both a CR rename and a VS rename are
        /// present. With either one missing, nothing changes.
        /// </summary>
        static void RemoveCRRenameItemIfVSRenameAvailable(List<ActionInfo> crItems, List<ActionInfo> vsItems)
        {
            if (crItems == null || crItems.Count == 0 ||
                vsItems == null || vsItems.Count == 0)
                return;

            var crRenameItem = crItems.Find(item => item.IsCRRenameAction);
            if (crRenameItem == null)
                return;

            var vsRenameItem = vsItems.Find(item => item.IsVsRenameAction);
            if (vsRenameItem == null)
                return;

            crItems.Remove(crRenameItem);
        }

        /// <summary>
        /// Turns parentMenu into a searchable submenu by attaching three handlers. On open, the
        /// popup's content is replaced by a filterable control. On close, the typed filter is saved
        /// in Tag. Ctrl+Enter applies the filter text to the default refactoring and invokes it.
        /// </summary>
        static void ProcessSearching(IDefaultRefactoringAction defaultRefactoring, List<ISuggestedAction> actions, ISuggestedAction defaultSuggestedAction, MenuItem parentMenu)
        {
            parentMenu.SubmenuOpened += delegate (object sender, RoutedEventArgs e)
            {
                try
                {
                    var mi = sender as MenuItem;
                    var popup = mi?.Template.FindName("PART_Popup", mi) as Popup;
                    if (popup == null)
                        return;

                    // mi.Tag carries the filter text saved by the SubmenuClosed handler, so
                    // reopening the submenu restores what was typed.
                    var uiElement = ServiceLocator.ControlsProviderService.GetSmartTagControl(
                        ProviderSuggestedAction.GetActions(actions),
                        mi.Tag as string,
                        Tuple.Create<DevExpress.CodeRush.Foundation.Intellisense.SmartTag.ISuggestedAction, IDefaultRefactoringAction>(new ProviderSuggestedAction(defaultSuggestedAction, defaultRefactoring), defaultRefactoring),
                        defaultRefactoring?.HeaderLines) as UIElement;

                    if (uiElement != null)
                        popup.Child = uiElement;
                }
                catch (Exception ex)
                {
                    Log.SendException(ex);
                }
            };

            parentMenu.SubmenuClosed += delegate (object sender, RoutedEventArgs e)
            {
                try
                {
                    var mi = sender as MenuItem;
                    var popup = mi?.Template.FindName("PART_Popup", mi) as Popup;
                    var searchControl = popup?.Child as IHasFilterText;
                    if (searchControl != null)
                        mi.Tag = searchControl.FilterText;
                }
                catch (Exception ex)
                {
                    Log.SendException(ex);
                }
            };

            parentMenu.KeyUp += delegate (object sender, KeyEventArgs ea)
            {
                try
                {
                    if (ea.Key != Key.Return)
                        return;

                    // Plain Enter is left to the menu. Only Enter with either Ctrl key held
                    // triggers the default refactoring.
                    if (!(Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
                        return;

                    var mi = sender as MenuItem;
                    var popup = mi?.Template.FindName("PART_Popup", mi) as Popup;
                    if (popup == null || !popup.IsOpen)
                        return;

                    var searchControl = popup?.Child as IHasFilterText;
                    if (searchControl == null)
                        return;

                    // The filter text is applied and the action invoked only if the refactoring
                    // accepts the text. The token is a plain new CancellationToken, so the
                    // invocation cannot be cancelled.
                    if (!defaultRefactoring.IsCorrect(searchControl.FilterText))
                        return;

                    defaultRefactoring.SetText(searchControl.FilterText);
                    defaultSuggestedAction.Invoke(new CancellationToken());
                }
                catch (Exception ex)
                {
                    Log.SendException(ex);
                }
            };
        }

        /// <summary>
        /// Reads the non-public "lightBulbControl" field from the menu item's runtime type, or
        /// returns null if that field is absent.
        /// </summary>
        static object GetLightBulbControl(MenuItem firstItem)
        {
            FieldInfo field = firstItem?.GetType().GetField("lightBulbControl", BindingFlags.Instance | BindingFlags.NonPublic);
            if (field != null)
                return field.GetValue(firstItem);
            return null;
        }

        /// <summary>
        /// The flag is looked up on the control's base type, since reflection on the derived type
        /// does not return private fields declared on a base class. The null-conditional calls make
        /// a missing field a no-op.
        /// </summary>
        public static void DisableExpandFirstMenuItemWhenFocused(object lightBulbControl)
        {
            FieldInfo field = lightBulbControl?.GetType().BaseType?.GetField("expandFirstMenuItemWhenFocused", BindingFlags.Instance | BindingFlags.NonPublic);
            field?.SetValue(lightBulbControl, false);
        }

        /// <summary>
        /// Replaces each CR group with a single parent item in CRItems. With a context menu, the
        /// parent is also put into the live menu at the group's smallest original Index, clamped to
        /// 0, and the grouped items are removed from the menu. Without one, only the container
        /// changes, because the caller reinserts CRItems itself.
        /// </summary>
        public static void CreateSubMenu(MenuSortingContainer container, ContextMenu contextMenu = null)
        {
            if (container == null || !container.IsValid)
                return;

            var sortedGroups = container?.GetCRGroups();
            if (sortedGroups == null)
                return;

            foreach (var group in sortedGroups)
            {
                if (group == null || group.Key == null)
                    continue;
                var mi = GroupParentMenu(group);
                if (mi == null)
                    continue;

                if (contextMenu != null)
                {
                    var min = group.Min(ac => ac.Index);
                    if (min < 0)
                        min = 0;
                    InsertItems(contextMenu.Items, min, mi?.MenuItem);
                    foreach (var ai in group)
                        RemoveItems(contextMenu.Items, group);
                }

                foreach (var ai in group)
                    container.CRItems.Remove(ai);

                container.AddCRItem(mi);
            }
        }

        /// <summary>
        /// The order matters. Info is collected before anything is removed, so Index reflects the
        /// original layout. Items are removed before rename filtering and grouping. Sorting happens
        /// after grouping, so group parents are ranked. CR items are inserted before top VS items,
        /// so with CR items c1, c2 and top item t1 the menu reads t1, c1, c2, then the remaining VS
        /// items.
        /// </summary>
        public static void SortContextMenu(ContextMenu contextMenu, LightBulbMenuOptions lightBulbMenuOptions, MenuItemsPriorityDescriptor menuItemsPriorityDescriptor)
        {
            if (contextMenu == null || !contextMenu.HasItems || lightBulbMenuOptions == null)
                return;

            // Conflicting items are removed only while the feature is enabled, which also decides
            // whether conflict names were gathered.
            bool removeConflictingItems = lightBulbMenuOptions.DeleteConflictingMenuItems && lightBulbMenuOptions.Enabled;
            bool deleteVSRename = lightBulbMenuOptions.DeleteVisualStudioRename;

            var container = CollectActionsInfo(contextMenu, removeConflictingItems);
            if (!container.IsValid)
                return;

            if (lightBulbMenuOptions.Enabled)
            {
                RemoveSeparators(contextMenu.Items);
                RemoveItems(contextMenu.Items, container.TopVSItems);
            }

            if (removeConflictingItems)
                RemoveItems(contextMenu.Items, GetConflictedItems(container));

            if (lightBulbMenuOptions.Enabled)
            {
                RemoveItems(contextMenu.Items, container.CRItems);

                if (deleteVSRename)
                    RemoveVSRename(container.TopVSItems);
                else
                    RemoveCRRenameItemIfVSRenameAvailable(container.CRItems, container.TopVSItems);
            }

            // When the feature is disabled, grouping edits the live menu in place. When it is
            // enabled, the menu was already stripped and only the container is regrouped.
            if (!lightBulbMenuOptions.Enabled)
                CreateSubMenu(container, contextMenu);
            else
                CreateSubMenu(container);

            if (lightBulbMenuOptions.SortCodeRushMenuItem && lightBulbMenuOptions.Enabled)
                SortCRItems(container, menuItemsPriorityDescriptor);

            if (lightBulbMenuOptions.Enabled)
            {
                InsertItemsAtStart(contextMenu.Items, container.CRItems);
                InsertItemsAtStart(contextMenu.Items, container.TopVSItems);

                SetSeparators(contextMenu.Items, container);
            }

            ProcessFirstItem(contextMenu.Items);
        }
    }
}
