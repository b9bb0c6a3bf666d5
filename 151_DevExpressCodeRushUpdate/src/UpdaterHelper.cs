/*
 * Hooks into the Visual Studio Extension Manager window through reflection so that, for one
 * extension Id, the Updates view can offer a choice of versions and show licensing text.
 * AddHandlerToOpenWindow puts OnOpenExtensionWindow in front of a menu command's private exec
 * handler. When that command runs, DispHandler stores the window in the shared
 * extensionManagerWindow field and subscribes to selection events. Those handlers walk the WPF
 * visual tree, show a progress bar during UpdateManager.WebRequest, then insert a VersionsSelector
 * and rebind the update button to DownloadAndInstall. UpdateManager.WasInstalled, reset at each
 * opening, switches this behaviour off after installation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.VisualStudio.ExtensionManager;
using Microsoft.VisualStudio.ExtensionManager.UI;
using Microsoft.VisualStudio.ExtensionManager.VSPackage;
using Microsoft.VisualStudio.ExtensionsExplorer;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using VisualStudio = DevExpress.ZenmeRix.Interop.VisualStudioServices;

namespace DevExpress.CodeRush.Update
{
    static class UpdaterHelper
    {
        /// <summary>
        /// Shared by every handler below; it stays null until DispHandler has run, and
        /// DownloadAndInstall and both LayoutUpdated handlers return early while it is null.
        /// </summary>
        static ExtensionManagerWindow extensionManagerWindow = null;
        /// <summary>
        /// Interface id handed to VisualStudio.Query in GetExtensionManagerPackage.
        /// </summary>
        public static readonly Guid IID_IUnknown = new Guid("00000000-0000-0000-C000-000000000046");
        /// <summary>
        /// DisableUpdateCommand compares this with the first handler of the UpdateExtension
        /// binding, so it replaces the binding only while the window's own handler is still there.
        /// </summary>
        static string executedUpdateExtensionMethodName = "ExecutedUpdateExtension";
        /// <summary>
        /// Compared with the full type name of a command's Source, so that the update is suppressed
        /// only when it comes from this control.
        /// </summary>
        static string VSExtensionsExplorerCtlTypeName = @"Microsoft.VisualStudio.ExtensionsExplorer.UI.VSExtensionsExplorerCtl";
        /// <summary>
        /// The names given to the inserted controls let GetChildByName find them again, so later
        /// selections reuse one instance instead of adding another.
        /// </summary>
        const string versionsSelectorName = @"crVersionSelector";
        const string versionsProgressBarName = @"crProgressBar";
        /// <summary>
        /// Combined with commandId into the CommandID that GetCommand passes to FindCommand.
        /// </summary>
        internal const string vsStd2010 = "{5DD0BB59-7076-4C59-88D3-DE36931F63F0}";
        internal const int commandId = 3000;
        /// <summary>
        /// ExtensionsSelectionChanged does anything only while the selected provider in m_Providers
        /// has exactly this full type name.
        /// </summary>
        const string updateVsExtensionProviderTypeFullName = @"Microsoft.VisualStudio.ExtensionManager.UI.UpdateVsExtensionsProvider";
        const string listViewExtensionsName = @"lvw_Extensions";
        const string utilitiesTypeFullName = @"Microsoft.VisualStudio.ExtensionManager.Utilities";
        /// <summary>
        /// Handlers are matched by method name alone, so any delegate whose method bears this name
        /// counts as already installed and gets removed by RemoveHandlerToOpenWindow.
        /// </summary>
        const string onOpenExtensionWindowMethodName = "OnOpenExtensionWindow";
        public const string IUnknown = "00000000-0000-0000-C000-000000000046";

        /// <summary>
        /// Reads the command's private execHandler field and writes back a combined delegate. This
        /// expects the field to already hold a handler, because GetInvocationList is called on it
        /// directly. A missing command makes it return without doing anything.
        /// </summary>
        internal static void AddHandlerToOpenWindow()
        {
            OleMenuCommand command = GetCommand();
            if (command == null) return;

            FieldInfo execHandlerFieldInfo = typeof(OleMenuCommand).GetField("execHandler", BindingFlags.Instance | BindingFlags.NonPublic);
            EventHandler exec = execHandlerFieldInfo.GetValue(command) as EventHandler;

            // Keeps the method idempotent: calling it twice does not add a second copy.
            foreach (Delegate d in exec.GetInvocationList())
                if (onOpenExtensionWindowMethodName == d.Method.Name)
                    return;

            // Our handler goes first in the combination, so it runs before the original handlers
            // of the command.
            EventHandler invoker = Delegate.Combine(new EventHandler(OnOpenExtensionWindow), exec) as EventHandler;
            execHandlerFieldInfo.SetValue(command, invoker);
        }

        /// <summary>
        /// Rebuilds the invocation list without OnOpenExtensionWindow. If that was the only
        /// handler, Delegate.Combine on an empty array yields null and the field is cleared.
        /// </summary>
        internal static void RemoveHandlerToOpenWindow()
        {
            OleMenuCommand command = GetCommand();
            if (command == null) return;

            FieldInfo execHandlerFieldInfo = typeof(OleMenuCommand).GetField("execHandler", BindingFlags.Instance | BindingFlags.NonPublic);
            EventHandler exec = execHandlerFieldInfo.GetValue(command) as EventHandler;
            List<Delegate> list = new List<Delegate>();
            foreach (Delegate d in exec.GetInvocationList())
                if (onOpenExtensionWindowMethodName != d.Method.Name)
                    list.Add(d);

            EventHandler invoker = Delegate.Combine(list.ToArray()) as EventHandler;
            execHandlerFieldInfo.SetValue(command, invoker);
        }

        /// <summary>
        /// Resets the install flag, so each opening of the window starts with the version selector
        /// enabled. BeginInvoke defers DispHandler until after the remaining exec handlers, which
        /// run right after this one in the combined delegate.
        /// </summary>
        static void OnOpenExtensionWindow(object sender, EventArgs args)
        {
            UpdateManager.WasInstalled = false;
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(DispHandler));
        }

        /// <summary>
        /// Gets the window object from the package's private window field, then finds the
        /// extensions list and the category tree by element name and attaches the selection
        /// handlers. If either element is absent, only that subscription is skipped.
        /// </summary>
        static void DispHandler()
        {
            ExtensionManagerPackage package = GetExtensionManagerPackage();
            FieldInfo fieldInfo = typeof(ExtensionManagerPackage).GetField("window", BindingFlags.Instance | BindingFlags.NonPublic);
            extensionManagerWindow = fieldInfo.GetValue(package) as ExtensionManagerWindow;

            ListView list = GetChildByName(extensionManagerWindow, listViewExtensionsName) as ListView;
            if (list != null)
                list.SelectionChanged += ExtensionsSelectionChanged;

            TreeView treeView = GetChildByName(extensionManagerWindow, "m_Categories") as TreeView;
            if (treeView != null)
                treeView.SelectedItemChanged += Categories_SelectedItemChanged;
        }

        /// <summary>
        /// Swaps the window's UpdateExtension command binding for one that does nothing when the
        /// explorer control has the target extension selected. Otherwise it forwards Executed and
        /// CanExecute to the window's private ExecutedUpdateExtension and CanExecuteUpdateExtension
        /// methods.
        /// </summary>
        static void DisableUpdateCommand()
        {
            CommandBindingCollection bindings = extensionManagerWindow.CommandBindings;
            if (bindings == null)
                return;

            for (int i = 0; i < bindings.Count; i++)
            {
                CommandBinding binding = bindings[i];
                if (binding.Command == ExtensionManagerWindowCommands.UpdateExtension)
                {
                    var type = typeof(CommandBinding);
                    FieldInfo fieldInfo = type.GetField("Executed", BindingFlags.NonPublic | BindingFlags.Instance);
                    ExecutedRoutedEventHandler ev = (ExecutedRoutedEventHandler)fieldInfo.GetValue(binding);
                    Delegate[] ds = ev.GetInvocationList();
                    // After a swap, the first handler is the lambda, whose method name is
                    // different, so the loop stops and a binding is never replaced twice.
                    if (ds == null || ds.Length == 0 || ds[0].Method.Name != executedUpdateExtensionMethodName)
                        break;

                    // Removing at i and adding at the end means the loop later reaches the new
                    // binding as well. At that point the name check above breaks out of the loop.
                    bindings.RemoveAt(i);
                    bindings.Add(new CommandBinding(binding.Command,
                        new ExecutedRoutedEventHandler((ob, args) =>
                        {
                            object item = args.Source;
                            if (item != null && item.GetType().ToString() == VSExtensionsExplorerCtlTypeName)
                            {
                                IVsExtension extension = args.Source.GetType().GetProperty("SelectedExtension", BindingFlags.Instance | BindingFlags.Public).GetValue(args.Source) as IVsExtension;
                                if (extension != null && extension.Id == "DevExpress.ZenmeRix.MefComponents")
                                    return;
                            }
                            extensionManagerWindow.GetType().GetMethod("ExecutedUpdateExtension", BindingFlags.Instance | BindingFlags.NonPublic)
                                .Invoke(extensionManagerWindow, new object[] { ob, args });
                        }),
                        new CanExecuteRoutedEventHandler((ob, args) =>
                        {
                            extensionManagerWindow.GetType().GetMethod("CanExecuteUpdateExtension", BindingFlags.Instance | BindingFlags.NonPublic)
                                .Invoke(extensionManagerWindow, new object[] { ob, args });
                        })));
                }
            }
        }

        /// <summary>
        /// After the target extension has been installed, it is taken out of the selected
        /// category's extension list whenever the category changes. Only the first match is
        /// removed, and the method returns at once rather than going on enumerating a collection it
        /// has just changed.
        /// </summary>
        static void Categories_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (!UpdateManager.WasInstalled) return;
            TreeView treeView = sender as TreeView;
            if (treeView == null) return;
            IVsExtensionsTreeNode node = treeView.SelectedItem as IVsExtensionsTreeNode;
            if (node == null || node.Extensions == null) return;
            foreach (object obj in node.Extensions)
            {
                IVsExtension extension = obj as IVsExtension;
                if (extension == null) continue;
                if (extension.Id != "DevExpress.ZenmeRix.MefComponents")
                    continue;
                node.Extensions.Remove(obj);
                return;
            }
        }

        /// <summary>
        /// Depth-first, pre-order search: each child is tested before its own subtree and before
        /// its next sibling. A child that is not a FrameworkElement is cast to null, and
        /// GetChild(null) returns null, so its subtree is never searched.
        /// </summary>
        static FrameworkElement GetChild(DependencyObject element, Func<FrameworkElement, bool> func)
        {
            if (element == null) return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); ++i)
            {
                FrameworkElement child = VisualTreeHelper.GetChild(element, i) as FrameworkElement;
                if (child != null && func(child))
                    return child;
                child = GetChild(child, func);
                if (child != null) return child;
            }
            return null;
        }

        static FrameworkElement GetChildByName(DependencyObject element, string name)
        {
            return GetChild(element, child => { return child.Name == name; });
        }

        static FrameworkElement GetChildByUid(DependencyObject element, string uid)
        {
            return GetChild(element, child => { return child.Uid == uid; });
        }

        /// <summary>
        /// Only TextBlockControl elements can match; they are compared by AutomationId rather than
        /// by Name.
        /// </summary>
        static FrameworkElement GetTextBlockControlByAutomationId(DependencyObject element, string name)
        {
            return GetChild(element, child =>
            {
                TextBlockControl control = child as TextBlockControl;
                if (control == null) return false;
                return name == AutomationProperties.GetAutomationId(control);
            });
        }

        /// <summary>
        /// Walks upward, starting with the parent (the element itself is never tested), and stops
        /// at the first ancestor that is not a FrameworkElement.
        /// </summary>
        static FrameworkElement GetParent(DependencyObject element, Func<FrameworkElement, bool> func)
        {
            if (element == null) return null;
            FrameworkElement parent = VisualTreeHelper.GetParent(element) as FrameworkElement;
            if (parent == null) return null;
            if (func(parent))
                return parent;
            return GetParent(parent, func);
        }

        /// <summary>
        /// Returns the nearest ancestor with this Name. Null comes back both when the root is
        /// reached and when the chain hits a non-FrameworkElement parent.
        /// </summary>
        static FrameworkElement GetParentByName(DependencyObject element, string name)
        {
            if (element == null) return null;
            FrameworkElement parent = VisualTreeHelper.GetParent(element) as FrameworkElement;
            if (parent == null || parent.Name == name)
                return parent;
            return GetParentByName(parent, name);
        }

        static FrameworkElement GetParentByUid(DependencyObject element, string uid)
        {
            if (element == null) return null;
            FrameworkElement parent = VisualTreeHelper.GetParent(element) as FrameworkElement;
            if (parent == null || parent.Uid == uid)
                return parent;
            return GetParentByUid(parent, uid);
        }

        /// <summary>
        /// Works only before an install has happened and only under the Updates provider, which it
        /// finds through the shared resGrid ancestor. Selecting the target extension adds or shows
        /// its selector. Selecting anything else hides the selector or progress bar and the
        /// licensed text.
        /// </summary>
        static void ExtensionsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (UpdateManager.WasInstalled) return;
            ListView list = sender as ListView;
            if (list == null) return;
            FrameworkElement grid = GetParentByName(list, "resGrid");
            if (grid == null) return;
            ListView providers = GetChildByName(grid, "m_Providers") as ListView;
            if (providers == null) return;
            object provider = providers.SelectedItem;
            if (provider == null || provider.GetType().FullName != updateVsExtensionProviderTypeFullName) return;

            IVsExtension crExtension = list.SelectedItem as IVsExtension;

            if (crExtension != null && crExtension.Id == "DevExpress.ZenmeRix.MefComponents")
            {
                ListViewItem crListViewItem = list.ItemContainerGenerator.ContainerFromItem(crExtension) as ListViewItem;
                // The item container may not exist yet, so the work is retried once on the list's
                // next layout pass.
                if (crListViewItem == null)
                {
                    list.LayoutUpdated += lv_LayoutUpdated;
                    return;
                }
                AddVersionsSelector(crListViewItem);
            }
            else
            {
                // Looks for the target extension among the items so that its selector, or else its
                // progress bar, can be collapsed. Only one of the two is collapsed, because each
                // branch breaks out of the loop.
                foreach (IVsExtension extension in list.Items)
                {
                    if (extension.Id != "DevExpress.ZenmeRix.MefComponents") continue;
                    list.ItemContainerGenerator.ContainerFromItem(extension);
                    RemoveLicensedText();
                    VersionsSelector element = GetChildByName(list, versionsSelectorName) as VersionsSelector;
                    if (element != null)
                    {
                        element.Visibility = Visibility.Collapsed;
                        break;
                    }
                    VersionsProgressBar progressBar = GetChildByName(list, versionsProgressBarName) as VersionsProgressBar;
                    if (progressBar != null)
                    {
                        progressBar.Visibility = Visibility.Collapsed;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs once: it unsubscribes itself whether or not the target item was found during this
        /// layout pass.
        /// </summary>
        static void lv_LayoutUpdated(object sender, EventArgs e)
        {
            if (extensionManagerWindow == null) return;
            ListView list = GetChildByName(extensionManagerWindow, listViewExtensionsName) as ListView;
            if (list == null) return;
            IVsExtension crExtension = list.SelectedItem as IVsExtension;
            if (crExtension != null && crExtension.Id == "DevExpress.ZenmeRix.MefComponents")
                AddVersionsSelector(GetChild(list, IsCodeRushExtension) as ListViewItem);
            list.LayoutUpdated -= lv_LayoutUpdated;
        }

        /// <summary>
        /// The order matters. If there is no update button yet, it waits for the item's layout. A
        /// hidden button means nothing to do. An existing selector is re-shown with its licence
        /// text, unless the extension is already installed. Otherwise a progress bar is set up and
        /// a web request is started.
        /// </summary>
        static void AddVersionsSelector(ListViewItem crItem)
        {
            if (crItem == null) return;

            Button updateButton = GetChildByName(crItem, "Button_Update") as Button;
            if (updateButton == null)
            {
                crItem.LayoutUpdated += crItem_LayoutUpdated;
                return;
            }

            if (updateButton.Visibility != Visibility.Visible)
                return;

            VersionsSelector element = GetChildByName(crItem, versionsSelectorName) as VersionsSelector;
            if (element != null && UpdateManager.WasInstalled) return;

            if (element != null)
            {
                if (element.Visibility == Visibility.Collapsed)
                {
                    element.Visibility = Visibility.Visible;
                    AddLicensedText(element.SelectedItem);
                }
                return;
            }

            // True means a progress bar already existed, which indicates an earlier request is
            // still pending, so no second request is started.
            if (InitVersionsProgressBar(updateButton))
                return;

            UpdateManager.WebRequest(() =>
            {
                // The callback is sent to the button's dispatcher so that the selector is built on
                // the button's thread.
                updateButton.Dispatcher.BeginInvoke(new Action<Button>(AddVersionsSelectorInternal), updateButton);
            });
        }

        /// <summary>
        /// Expects the button inside a DockPanel inside a StackPanel. An existing bar is made
        /// visible and the method returns true. Otherwise a new bar is added, the button is
        /// disabled and the method returns false. If the layout differs, it returns false without
        /// adding a bar.
        /// </summary>
        static bool InitVersionsProgressBar(Button updateButton)
        {
            DockPanel dockPanel = updateButton.Parent as DockPanel;
            if (dockPanel == null) return false;
            StackPanel panel = dockPanel.Parent as StackPanel;
            if (panel == null) return false;
            UIElementCollection collection = panel.Children;
            if (collection == null) return false;
            foreach (UIElement child in collection)
            {
                VersionsProgressBar progressBar = child as VersionsProgressBar;
                if (progressBar != null)
                {
                    if (progressBar.Visibility == Visibility.Collapsed)
                        progressBar.Visibility = Visibility.Visible;
                    return true;
                }
            }

            VersionsProgressBar versionsProgressBar = new VersionsProgressBar();
            versionsProgressBar.Name = versionsProgressBarName;
            panel.Children.Add(versionsProgressBar);
            updateButton.IsEnabled = false;
            return false;
        }

        /// <summary>
        /// Finds the detail pane by Uid, then the added licence text by Name, and detaches it from
        /// its StackPanel.
        /// </summary>
        static void RemoveLicensedText()
        {
            FrameworkElement grid = GetChildByUid(extensionManagerWindow, "ListAndDetailGrid");
            if (grid == null) return;

            TextBlockControl licensedTB = GetChildByName(grid, "isLicensed") as TextBlockControl;
            if (licensedTB == null) return;

            StackPanel sp = licensedTB.Parent as StackPanel;
            if (sp == null) return;

            sp.Children.Remove(licensedTB);
        }

        /// <summary>
        /// Places the licence text in the same StackPanel as the new-version text and copies that
        /// text's style. An existing isLicensed block is reused, so repeated calls update one
        /// element instead of adding more.
        /// </summary>
        static void AddLicensedText(UpdateRepository rep)
        {
            FrameworkElement grid = GetChildByUid(extensionManagerWindow, "ListAndDetailGrid");
            if (grid == null) return;

            TextBlock versionTB = GetTextBlockControlByAutomationId(grid, "TextBlock_NewVersionValueUpdate") as TextBlock;
            if (versionTB == null) return;

            StackPanel sp = versionTB.Parent as StackPanel;
            if (sp == null) return;

            TextBlockControl licensedTB = GetChildByName(grid, "isLicensed") as TextBlockControl;
            if (licensedTB == null)
            {
                licensedTB = new TextBlockControl();
                sp.Children.Add(licensedTB);
            }
            // Setting the name each time lets RemoveLicensedText and later calls find the block.
            licensedTB.Name = "isLicensed";
            licensedTB.Text = rep.LicensedText;
            // The colour comes from UpdateManager.GetBrush, based on whether the repository is
            // licensed.
            licensedTB.Foreground = UpdateManager.GetBrush(rep.IsLicensed);
            licensedTB.Style = versionTB.Style;
        }

        /// <summary>
        /// Builds the version choice for the list item that holds this button. The extension comes
        /// from the item's DataContext, and its UpdateEntry and InstalledExtension are read through
        /// reflection. The finally block always removes the progress bar and re-enables the button,
        /// including after early returns and exceptions.
        /// </summary>
        static void AddVersionsSelectorInternal(Button updateButton)
        {
            DockPanel dockPanel = updateButton.Parent as DockPanel;
            if (dockPanel == null) return;
            StackPanel panel = dockPanel.Parent as StackPanel;
            if (panel == null) return;
            UIElementCollection collection = panel.Children;
            VersionsSelector versionsSelector = null;

            try
            {
                ListViewItem listViewItem = GetParent(panel, e => e is ListViewItem) as ListViewItem;
                if (listViewItem == null) return;
                IVsExtension crExtension = listViewItem.DataContext as IVsExtension;
                if (crExtension == null) return;
                // The type is looked up by name, and its properties are read from the list item's
                // extension object.
                Type type = typeof(ExtensionManagerWindow).Assembly.GetType("Microsoft.VisualStudio.ExtensionManager.BaseOnlineExtensionUpdate");
                PropertyInfo pi = type.GetProperty("UpdateEntry");
                BaseOnlineExtension baseOnlineExtension = pi.GetValue(crExtension) as BaseOnlineExtension;
                if (baseOnlineExtension == null) return;
                Version currentMainVersion = baseOnlineExtension.NonNullVsixVersion;
                PropertyInfo pi2 = type.GetProperty("InstalledExtension");
                IInstalledExtension installedExtension = pi2.GetValue(crExtension) as IInstalledExtension;
                if (installedExtension == null) return;
                IExtensionHeader header = installedExtension.Header;
                if (header == null) return;
                Version currentVersion = header.Version;
                // The main repository is built from the online entry's version and download URL;
                // it is compared with the installed header version.
                UpdateMainRepository mainRep = new UpdateMainRepository(currentMainVersion, baseOnlineExtension.DownloadUrl);
                // With only the main version available, no selector is added; the licence text and
                // release notes are filled in, and the button is rebound directly.
                if (UpdateManager.HasOnlyMainVersion(mainRep, currentVersion))
                {
                    ProcessRepository(mainRep, baseOnlineExtension, currentVersion);
                    updateButton.Command = new UpdateCommand(() =>
                    {
                        DownloadAndInstall(baseOnlineExtension, installedExtension);
                        if (UpdateManager.WasInstalled)
                            RemoveLicensedText();
                    });
                    return;
                }
                // Without web data, the button keeps its original command; the finally block still
                // clears the progress bar.
                if (!UpdateManager.HasWebData) return;
                versionsSelector = new VersionsSelector();
                versionsSelector.Name = versionsSelectorName;
                VersionsSelectorViewModel selectorModel = versionsSelector.SelectorModel;
                // Picking a version rewrites the online entry's download URLs and VsixVersion, so
                // the download that follows fetches the selected version.
                selectorModel.SelectionChanged = (UpdateRepository rep) =>
                {
                    baseOnlineExtension.DownloadUrl = rep.Url;
                    baseOnlineExtension.DownloadUpdateUrl = rep.Url;
                    baseOnlineExtension.VsixVersion = rep.Version.ToString();
                    ProcessRepository(rep, baseOnlineExtension, currentVersion);
                };
                selectorModel.InitVersionsFromServer(mainRep, currentVersion);
                updateButton.Command = new UpdateCommand(() =>
                {
                    DownloadAndInstall(baseOnlineExtension, installedExtension);
                    if (UpdateManager.WasInstalled)
                    {
                        versionsSelector.Visibility = Visibility.Collapsed;
                        RemoveLicensedText();
                    }
                });
                // Added to the same StackPanel that holds the progress bar; this happens before
                // the finally block calls SetStartIndex.
                collection.Add(versionsSelector);
            }
            finally
            {
                if (versionsSelector != null)
                    versionsSelector.SetStartIndex();
                // Only the first progress bar found is removed, and the button is re-enabled only
                // when one was there.
                for (int i = 0; i < collection.Count; i++)
                {
                    if (collection[i] is VersionsProgressBar)
                    {
                        updateButton.IsEnabled = true;
                        collection.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the licence text and sets release notes relative to the installed version. It
        /// then raises the entry's private OnPropertyChanged for IsReleaseNotesLinkVisible so that
        /// the link's visibility is recalculated; if that method is not found, this step is
        /// skipped.
        /// </summary>
        static void ProcessRepository(UpdateRepository rep, BaseOnlineExtension onlineExtension, Version currentVersion)
        {
            AddLicensedText(rep);

            onlineExtension.ReleaseNotes = rep.GetReleaseNotes(currentVersion);
            MethodInfo mi = typeof(BaseOnlineExtension).GetMethod("OnPropertyChanged", BindingFlags.Instance | BindingFlags.NonPublic);
            if (mi != null)
                mi.Invoke(onlineExtension, new object[] { "IsReleaseNotesLinkVisible" });
        }

        /// <summary>
        /// Unlike lv_LayoutUpdated, it unsubscribes only after a matching item is found, so it
        /// keeps retrying on every layout pass until then.
        /// </summary>
        static void crItem_LayoutUpdated(object sender, EventArgs e)
        {
            if (extensionManagerWindow == null) return;
            ListView list = GetChildByName(extensionManagerWindow, listViewExtensionsName) as ListView;
            if (list == null) return;
            IVsExtension crExtension = list.SelectedItem as IVsExtension;
            if (crExtension == null || crExtension.Id != "DevExpress.ZenmeRix.MefComponents") return;

            ListViewItem crItem = GetChild(list, IsCodeRushExtension) as ListViewItem;
            if (crItem == null) return;

            AddVersionsSelector(crItem);
            crItem.LayoutUpdated -= crItem_LayoutUpdated;
        }

        /// <summary>
        /// Predicate for GetChild: true for a ListViewItem whose DataContext is the target
        /// extension.
        /// </summary>
        static bool IsCodeRushExtension(FrameworkElement element)
        {
            ListViewItem listViewItem = element as ListViewItem;
            if (listViewItem == null) return false;
            IVsExtension crExtension = listViewItem.DataContext as IVsExtension;
            if (crExtension == null) return false;
            return crExtension.Id == "DevExpress.ZenmeRix.MefComponents";
        }

        /// <summary>
        /// Follows a chain of private fields: the queried service, then its updateChecker, then
        /// that object's _serviceProvider, cast to the package. Any missing link throws; GetCommand
        /// catches that, DispHandler does not.
        /// </summary>
        static ExtensionManagerPackage GetExtensionManagerPackage()
        {
            object obj1 = VisualStudio.Query(typeof(SVsExtensionManangerUpdateNotificationProvider).GUID, IID_IUnknown);
            object obj2 = obj1.GetType().GetField("updateChecker", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(obj1);
            return obj2.GetType().GetField("_serviceProvider", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(obj2) as ExtensionManagerPackage;
        }

        /// <summary>
        /// Calls the generic Utilities.GetService with IMenuCommandService and
        /// OleMenuCommandService as type arguments on the package, then FindCommand. Any failure
        /// comes back as null, which makes both handler methods return early.
        /// </summary>
        static OleMenuCommand GetCommand()
        {
            try
            {
                var assembly = typeof(ExtensionManagerPackage).Assembly;
                Type type = assembly.GetType(utilitiesTypeFullName);
                MethodInfo mi1 = type.GetMethod(@"GetService", new Type[] { typeof(IServiceProvider) });
                MethodInfo mi2 = mi1.MakeGenericMethod(typeof(IMenuCommandService), typeof(OleMenuCommandService));
                OleMenuCommandService oleMenuCommandService = mi2.Invoke(null, new object[] { GetExtensionManagerPackage() }) as OleMenuCommandService;
                MethodInfo mi3 = typeof(OleMenuCommandService).GetMethod(@"FindCommand", new Type[] { typeof(CommandID) });
                return mi3.Invoke(oleMenuCommandService, new object[] { new CommandID(new Guid(vsStd2010), commandId) }) as OleMenuCommand;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Gets the extension dialog service through the same generic GetService, using the
        /// window's private serviceProvider, and runs DownloadAndInstallExtensionUpdate. It then
        /// checks the result and refreshes the window's providers and the selected node. Every
        /// exception is swallowed.
        /// </summary>
        public static void DownloadAndInstall(IOnlineExtension updateEntry, IInstalledExtension installedExtension)
        {
            if (extensionManagerWindow == null) return;
            try
            {
                var type1 = typeof(ExtensionManagerWindow);
                var assembly = type1.Assembly;
                var mi1 = assembly.GetType(utilitiesTypeFullName).GetMethod(@"GetService", new Type[] { typeof(IServiceProvider) });

                var assembly2 = typeof(IVsExtensionManager).Assembly;
                var type2 = assembly2.GetType(@"Microsoft.VisualStudio.ExtensionManager.SVsExtensionDialogService");
                var type3 = assembly2.GetType(@"Microsoft.VisualStudio.ExtensionManager.IVsExtensionDialogService");

                var mi2 = mi1.MakeGenericMethod(type2, type3);
                IServiceProvider serviceProvider = type1.GetField("serviceProvider", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(extensionManagerWindow) as IServiceProvider;
                object dialog = mi2.Invoke(extensionManagerWindow, new object[] { serviceProvider });
                type3.GetMethod("DownloadAndInstallExtensionUpdate").Invoke(dialog, new object[] { installedExtension, updateEntry, extensionManagerWindow });
                Exception dialogLastException = type3.GetProperty("LastException").GetValue(dialog) as Exception;
                if (dialogLastException != null)
                {
                    // Cancellation ends the method silently. Any other error is shown in a message
                    // box using the window's own download error text.
                    if (!(dialogLastException is OperationCanceledException))
                    {
                        string info = type1.Assembly.GetType(@"Microsoft.VisualStudio.ExtensionManager.Implementation.Resources").GetProperty("DownloadExceptionMessage", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null) as string;
                        VsShellUtilities.ShowMessageBox(serviceProvider, string.Format("{0}\r\n\r\n{1}", info, dialogLastException.Message),
                            null, OLEMSGICON.OLEMSGICON_CRITICAL, OLEMSGBUTTON.OLEMSGBUTTON_OK, OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);
                    }
                    return;
                }

                IInstalledExtension lastInstalled = type3.GetProperty("LastInstalled", BindingFlags.Instance | BindingFlags.Public).GetValue(dialog) as IInstalledExtension;
                if (lastInstalled == null)
                    return;
                // Set from the identifier just installed; for example, installing a different
                // extension here sets the flag to false.
                UpdateManager.WasInstalled = lastInstalled.Header.Identifier == "DevExpress.ZenmeRix.MefComponents";

                IVsExtensionsProvider updateProvider = type1.GetField("updateProvider", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(extensionManagerWindow) as IVsExtensionsProvider;
                if (updateProvider != null)
                    updateProvider.GetType().GetMethod("RefreshAvailableUpdateCount").Invoke(updateProvider, new object[] { });

                // Replacing the old installed entry with the new one updates the installed list
                // without reloading it.
                IVsExtensionsProvider provider = type1.GetField("installedProvider", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(extensionManagerWindow) as IVsExtensionsProvider;
                provider.GetType().GetMethod("Remove", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(provider, new object[] { installedExtension });
                provider.GetType().GetMethod("Add", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(provider, new object[] { lastInstalled, true });

                object explorer = type1.GetField("explorer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(extensionManagerWindow);
                IVsExtensionsTreeNode node = explorer.GetType().GetProperty("SelectedExtensionTreeNode", BindingFlags.Instance | BindingFlags.Public).GetValue(explorer) as IVsExtensionsTreeNode;
                if (node == null)
                    return;

                // Items that implement IOnlineExtensionUpdate refresh their update status through
                // reflection; other online extensions refresh their installed status.
                foreach (IVsExtension item in node.Extensions)
                {
                    Type type = type1.Assembly.GetType("Microsoft.VisualStudio.ExtensionManager.IOnlineExtensionUpdate");
                    if (type.IsAssignableFrom(item.GetType()))
                        type.GetMethod("RefreshUpdateStatus").Invoke(item, new object[] { });
                    else if (item is IOnlineExtension)
                        ((IOnlineExtension)item).RefreshInstalledStatus();
                }
            }
            catch { }
        }
    }
}
