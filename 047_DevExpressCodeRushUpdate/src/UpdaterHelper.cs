using System;
using System.Windows.Controls;
using System.Windows;
using Microsoft.VisualStudio.Shell;
using System.Reflection;
using System.Windows.Media;
using Microsoft.VisualStudio.ExtensionsExplorer;
using System.Windows.Automation;
using System.Windows.Input;
using Microsoft.VisualStudio.ExtensionManager;
using Microsoft.VisualStudio.Shell.Interop;
using System.Windows.Threading;
using System.Collections.Generic;
using System.ComponentModel.Design;
using Microsoft.VisualStudio.ExtensionManager.UI;
using Microsoft.VisualStudio.ExtensionManager.VSPackage;
using System.Collections;
using System.Linq;

namespace DevExpress.CodeRush.Update
{
    static class UpdaterHelper
    {
        const string versionsSelectorName = "crVersionSelector";
        const string versionsProgressBarName = "crProgressBar";

        const string vsStd2010 = "{5DD0BB59-7076-4C59-88D3-DE36931F63F0}";
        const int commandId = 3000;

        const string updateVsExtensionProviderTypeFullName = "Microsoft.VisualStudio.ExtensionManager.UI.UpdateVsExtensionsProvider";
        const string listViewExtensionsName = "lvw_Extensions";
        const string utilitiesTypeFullName = "Microsoft.VisualStudio.ExtensionManager.Utilities";
        const string onOpenExtensionWindowMethodName = "OnOpenExtensionWindow";

        internal static void AddHandlerToOpenWindow()
        {
            OleMenuCommand mnuCmd = GetCommand();
            if (mnuCmd == null)
                return;

            // The command keeps its execute handler in a non-public field, so the chain is read
            // and replaced through reflection instead of being subscribed to.
            FieldInfo fiInvokeMethod = typeof(OleMenuCommand).GetField("execHandler", BindingFlags.NonPublic | BindingFlags.Instance);
            EventHandler invokeDeleg = fiInvokeMethod.GetValue(mnuCmd) as EventHandler;

            // Returns early if a handler with this method name is already in the chain, so calling
            // this twice never attaches the hook twice.
            foreach (Delegate del in invokeDeleg.GetInvocationList())
                if (del.Method.Name == onOpenExtensionWindowMethodName)
                    return;

            // The new handler is combined ahead of the existing delegate, so it runs before the
            // manager's own handler that opens the window; the work it queues therefore runs later
            // on the dispatcher, once the window exists.
            EventHandler newInvokeHandler = Delegate.Combine(new EventHandler(OnOpenExtensionWindow), invokeDeleg) as EventHandler;
            fiInvokeMethod.SetValue(mnuCmd, newInvokeHandler);
        }

        internal static void RemoveHandlerToOpenWindow()
        {
            OleMenuCommand mnuCmd = GetCommand();
            if (mnuCmd == null)
                return;

            FieldInfo fiInvokeMethod = typeof(OleMenuCommand).GetField("execHandler", BindingFlags.NonPublic | BindingFlags.Instance);
            EventHandler invokeDeleg = fiInvokeMethod.GetValue(mnuCmd) as EventHandler;

            List<Delegate> list = new List<Delegate>();
            foreach (Delegate del in invokeDeleg.GetInvocationList())
                if(del.Method.Name != onOpenExtensionWindowMethodName)
                    list.Add(del);

            // Rebuilds the chain from every delegate except ours; when nothing is left,
            // Delegate.Combine on an empty array gives null and the field is cleared.
            EventHandler newInvokeHandler = Delegate.Combine(list.ToArray()) as EventHandler;
            fiInvokeMethod.SetValue(mnuCmd, newInvokeHandler);
        }

        static void OnOpenExtensionWindow(object sender, EventArgs args)
        {
            // Each time the window opens, the installed flag is reset so the selection handlers
            // act again.
            UpdateManager.WasInstalled = false;
            // Deferred with BeginInvoke because the window and its visual tree are not there yet
            // while the open command is still running.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(DispHandler));
        }

        static ExtensionManagerWindow extensionManagerWindow = null;

        static ExtensionManagerWindow GetExtensionManagerWindow()
        {
            foreach (Window window in Application.Current.Windows)
                if (window is ExtensionManagerWindow)
                    return window as ExtensionManagerWindow;

            return null;
        }

        static void DispHandler()
        {
            extensionManagerWindow = GetExtensionManagerWindow();
            var extentionList = GetChildByName(extensionManagerWindow, listViewExtensionsName) as ListView;
            if (extentionList != null)
                extentionList.SelectionChanged += ExtensionsSelectionChanged;

            var categories = GetChildByName(extensionManagerWindow, "m_Categories") as TreeView;
            if (categories != null)
                categories.SelectedItemChanged += Categories_SelectedItemChanged;
        }

        static string executedUpdateExtensionMethodName = "ExecutedUpdateExtension";
        static string VSExtensionsExplorerCtlTypeName = "Microsoft.VisualStudio.ExtensionsExplorer.UI.VSExtensionsExplorerCtl";
        static void DisableUpdateCommand()
        {
            var commands = extensionManagerWindow.CommandBindings;
            if (commands == null)
                return;

            for (int i = 0; i < commands.Count; i++)
            {
                var item = commands[i];
                if (item.Command != ExtensionManagerWindowCommands.UpdateExtension)
                    continue;

                var delatages = typeof(CommandBinding).GetField("Executed", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item) as ExecutedRoutedEventHandler;
                var methods = delatages.GetInvocationList();

                // Only replaces the binding while its first handler is still the manager's own
                // method; if it is anything else, the loop stops and the binding is left alone.
                if (methods == null || methods.Length == 0 || methods[0].Method.Name != executedUpdateExtensionMethodName)
                    break;

                // The binding is removed and a new one is added at the end instead of being edited
                // in place. The loop keeps going, so it will also reach the added binding and stop
                // at the check above, because its first handler is the lambda.
                commands.RemoveAt(i);
                commands.Add(new CommandBinding(item.Command, new ExecutedRoutedEventHandler((ob, args) =>
                    {
                        var sender = args.Source;
                        if (sender != null && sender.GetType().ToString() == VSExtensionsExplorerCtlTypeName)
                        {
                            var selectedExtension = args.Source.GetType().GetProperty("SelectedExtension", BindingFlags.Public | BindingFlags.Instance).GetValue(args.Source, new object[] { }) as IVsExtension;
                            // Update requests for the tool's own extension are swallowed here; its
                            // update goes through the button command set in
                            // AddVersionsSelectorInternal.
                            if(selectedExtension != null && selectedExtension.Id == "DevExpress.ZenmeRix.MefComponents")
                                return;
                        }
                        // Every other extension is passed on to the manager's own private handler,
                        // so its normal update behaviour is kept.
                        extensionManagerWindow.GetType().GetMethod("ExecutedUpdateExtension", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(extensionManagerWindow, new object[] { ob, args });
                    }),
                    new CanExecuteRoutedEventHandler((ob, args) =>
                    {
                        extensionManagerWindow.GetType().GetMethod("CanExecuteUpdateExtension", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(extensionManagerWindow, new object[] { ob, args });
                    })));
            }
        }

        /// <summary>
        /// Once the tool's update has been installed, the tool's entry is taken out of the list of
        /// whichever category is selected, so it is no longer offered as an update.
        /// </summary>
        static void Categories_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (!UpdateManager.WasInstalled)
                return;

            var source = sender as TreeView;
            if (source == null)
                return;

            var newNode = source.SelectedItem as IVsExtensionsTreeNode;
            if (newNode == null || newNode.Extensions == null)
                return;

            foreach (IVsExtension selectedExtension in (newNode.Extensions as IEnumerable))
            {
                if (selectedExtension != null && selectedExtension.Id == "DevExpress.ZenmeRix.MefComponents")
                {
                    newNode.Extensions.Remove(selectedExtension);
                    // Returns straight after the removal, because the loop is running over the
                    // collection that was just changed.
                    return;
                }
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree that returns the first FrameworkElement matching
        /// the predicate. Children that are not FrameworkElements are skipped, and so is everything
        /// under them. Gives null for a null root.
        /// </summary>
        static FrameworkElement GetChild(DependencyObject element, Func<FrameworkElement, bool> func)
        {
            if (element == null)
                return null;

            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                var childe = VisualTreeHelper.GetChild(element, i) as FrameworkElement;
                if (childe == null)
                    continue;

                if (func(childe))
                    return childe;

                var child = GetChild(childe, func);
                if (child != null)
                    return child;
            }
            return null;
        }

        static FrameworkElement GetChildByName(DependencyObject element, string name)
        {
            return GetChild(element, child => child.Name == name);
        }

        static FrameworkElement GetChildByUid(DependencyObject element, string uid)
        {
            return GetChild(element, child => child.Uid == uid);
        }

        static FrameworkElement GetTextBlockControlByAutomationId(DependencyObject element, string name)
        {
            return GetChild(element, child =>
            {
                var text = child as TextBlockControl;
                if (text == null)
                    return false;

                return name == AutomationProperties.GetAutomationId(text);
            });
        }

        /// <summary>
        /// Walks up through visual parents and returns the first one that matches. The walk ends
        /// with null at the first parent that is not a FrameworkElement.
        /// </summary>
        static FrameworkElement GetParent(DependencyObject element, Func<FrameworkElement, bool> func)
        {
            if (element == null)
                return null;

            FrameworkElement parent = VisualTreeHelper.GetParent(element) as FrameworkElement;
            if (parent == null || func(parent))
                return parent;

            return GetParent(parent, func);
        }

        static FrameworkElement GetParentByName(DependencyObject element, string name)
        {
            if (element == null)
                return null;

            FrameworkElement parent = VisualTreeHelper.GetParent(element) as FrameworkElement;
            if (parent == null || parent.Name == name)
                return parent;

            return GetParentByName(parent, name);
        }

        static FrameworkElement GetParentByUid(DependencyObject element, string uid)
        {
            if (element == null)
                return null;

            FrameworkElement parent = VisualTreeHelper.GetParent(element) as FrameworkElement;
            if (parent == null || parent.Uid == uid)
                return parent;

            return GetParentByUid(parent, uid);
        }

        /// <summary>
        /// Runs only while the tool's update is not yet installed, and only while the update
        /// provider is the one selected in the provider list.
        /// </summary>
        static void ExtensionsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (UpdateManager.WasInstalled)
                return;

            var source = sender as ListView;
            if (source == null)
                return;

            var selectedExtensionListView = GetParentByName(source, "resGrid");
            if (selectedExtensionListView == null)
                return;

            var extensionSourceProvider = GetChildByName(selectedExtensionListView, "m_Providers") as ListView;
            if (extensionSourceProvider == null)
                return;

            object providerObject = extensionSourceProvider.SelectedItem;
            if (providerObject == null || providerObject.GetType().FullName != updateVsExtensionProviderTypeFullName)
                return;

            var selectedExtension = source.SelectedItem as IVsExtension;
            if (selectedExtension != null && selectedExtension.Id == "DevExpress.ZenmeRix.MefComponents")
            {
                var crItem = source.ItemContainerGenerator.ContainerFromItem(selectedExtension) as ListViewItem;
                // The row container is not generated yet, so the work waits for the next layout
                // pass of the list.
                if (crItem == null)
                {
                    source.LayoutUpdated += new EventHandler(lv_LayoutUpdated);
                    return;
                }

                AddVersionsSelector(crItem);
            }
            else
            {
                // Another item was selected: the tool's selector or progress bar is hidden and its
                // licensing line is removed. The selector is hidden rather than removed, so
                // AddVersionsSelector can show it again later.
                foreach (IVsExtension extension in source.Items)
                {
                    if (extension.Id != "DevExpress.ZenmeRix.MefComponents")
                        continue;

                    var crItem = source.ItemContainerGenerator.ContainerFromItem(extension);

                    RemoveLicensedText();

                    var versionSelector = GetChildByName(source, versionsSelectorName) as VersionsSelector;
                    if (versionSelector != null)
                    {
                        versionSelector.Visibility = Visibility.Collapsed;
                        return;
                    }

                    var progressBar = GetChildByName(source, versionsProgressBarName) as VersionsProgressBar;
                    if (progressBar != null)
                    {
                        progressBar.Visibility = Visibility.Collapsed;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Second try after layout, once the selected row has a container. The handler then
        /// unsubscribes itself, so it runs for one pass only.
        /// </summary>
        static void lv_LayoutUpdated(object sender, EventArgs e)
        {
            if (extensionManagerWindow == null)
                return;

            var list = GetChildByName(extensionManagerWindow, listViewExtensionsName) as ListView;
            if (list == null)
                return;

            var ext = list.SelectedItem as IVsExtension;
            if (ext != null && ext.Id == "DevExpress.ZenmeRix.MefComponents")
            {
                var crItem = GetChild(list, IsCodeRushExtension) as ListViewItem;
                AddVersionsSelector(crItem);
            }

            list.LayoutUpdated -= new EventHandler(lv_LayoutUpdated);
        }

        /// <summary>
        /// Adds the version picker to the tool's row. Each step may leave a handler that tries
        /// again after the next layout, when parts of the row are still missing.
        /// </summary>
        static void AddVersionsSelector(ListViewItem crItem)
        {
            if (crItem == null)
                return;

            var updateButton = GetChildByName(crItem, "Button_Update") as Button;
            if (updateButton == null)
            {
                crItem.LayoutUpdated += new EventHandler(crItem_LayoutUpdated);
                return;
            }

            // A hidden update button means no update is on offer, so no picker is shown.
            if (updateButton.Visibility != Visibility.Visible)
                return;

            var versionsSelectorLocal = GetChildByName(crItem, versionsSelectorName) as VersionsSelector;
            if (versionsSelectorLocal != null && UpdateManager.WasInstalled)
                return;

            // A picker from earlier is shown again rather than built a second time. The licensing
            // line is shown again along with it.
            if (versionsSelectorLocal != null)
            {
                if (versionsSelectorLocal.Visibility == Visibility.Collapsed)
                {
                    versionsSelectorLocal.Visibility = Visibility.Visible;
                    AddLicensedText(versionsSelectorLocal.SelectedItem);
                }
                return;
            }

            // A true result means a progress bar was already there, so a request is already on its
            // way and no second one is started.
            if(InitVersionsProgressBar(updateButton))
                return;

            UpdateManager.WebRequest(() =>
            {
                // The web request's callback may come back on another thread, so the UI work is
                // sent back to the button's dispatcher.
                updateButton.Dispatcher.BeginInvoke(new Action<Button>(AddVersionsSelectorInternal), updateButton);
            });
        }

        /// <summary>
        /// Gives true when a progress bar already sits next to the button. Otherwise it adds one,
        /// turns the button off until the version data arrives, and gives false.
        /// </summary>
        private static bool InitVersionsProgressBar(Button updateButton)
        {
            var dockPanelButton = updateButton.Parent as DockPanel;
            if (dockPanelButton == null)
                return false;

            var stackPanel = dockPanelButton.Parent as StackPanel;
            if (stackPanel == null)
                return false;

            var children = stackPanel.Children;
            if (children == null)
                return false;

            foreach(UIElement element in children)
            {
                VersionsProgressBar control = element as VersionsProgressBar;
                if (control != null)
                {
                    if (control.Visibility == Visibility.Collapsed)
                        control.Visibility = Visibility.Visible;
                    return true;
                }
            }

            var progress = new VersionsProgressBar();
            progress.Name = versionsProgressBarName;
            stackPanel.Children.Add(progress);

            // Turned back on in the finally block of AddVersionsSelectorInternal, at the point
            // where the progress bar is removed.
            updateButton.IsEnabled = false;

            return false;
        }

        static void RemoveLicensedText()
        {
            var descriptionGrid = GetChildByUid(extensionManagerWindow, "ListAndDetailGrid");
            if (descriptionGrid == null)
                return;

            var licensedText = GetChildByName(descriptionGrid, "isLicensed") as TextBlockControl;
            if (licensedText == null)
                return;

            var parentStack = licensedText.Parent as StackPanel;
            if (parentStack == null)
                return;

            parentStack.Children.Remove(licensedText);
        }

        /// <summary>
        /// Adds a licensing line under the new-version text, or updates the one already there. It
        /// takes the style of that text so the two look the same.
        /// </summary>
        static void AddLicensedText(UpdateRepository rep)
        {
            var descriptionGrid = GetChildByUid(extensionManagerWindow, "ListAndDetailGrid");
            if (descriptionGrid == null)
                return;

            var newVersionText = GetTextBlockControlByAutomationId(descriptionGrid, "TextBlock_NewVersionValueUpdate") as TextBlock;
            if (newVersionText == null)
                return;

            var parentStack = newVersionText.Parent as StackPanel;
            if (parentStack == null)
                return;

            var licensedText = GetChildByName(descriptionGrid, "isLicensed") as TextBlockControl;
            if (licensedText == null)
            {
                licensedText = new TextBlockControl();
                parentStack.Children.Add(licensedText);
            }

            licensedText.Name = "isLicensed";
            licensedText.Text = rep.LicensedText;
            licensedText.Foreground = UpdateManager.GetBrush(rep.IsLicensed);

            licensedText.Style = newVersionText.Style;
        }

        /// <summary>
        /// Runs after the version data has arrived. Either it sets the button to install the main
        /// version, or it adds a picker to choose a version.
        /// </summary>
        static void AddVersionsSelectorInternal(Button updateButton)
        {
            var dockPanelButton = updateButton.Parent as DockPanel;
            if (dockPanelButton == null)
                return;

            var stackPanel = dockPanelButton.Parent as StackPanel;
            if (stackPanel == null)
                return;

            var children = stackPanel.Children;
            VersionsSelector versionsSelector = null;

            try
            {
                var crItem = GetParent(stackPanel, e => e is ListViewItem) as ListViewItem;
                if (crItem == null)
                    return;

                var dataContext = crItem.DataContext as IVsExtension;
                if (dataContext == null)
                    return;

                // The update row's type is internal, so its entry and installed extension are read
                // through reflection.
                Type updateExtensionItemType = typeof(ExtensionManagerWindow).Assembly.GetType("Microsoft.VisualStudio.ExtensionManager.UI.UpdateExtensionItem");
                PropertyInfo pi = updateExtensionItemType.GetProperty("UpdateEntry");
                var onlineExtension = pi.GetValue(dataContext, new object[] { }) as VSGalleryEntry;
                if (onlineExtension == null)
                    return;
                var onlineVersion = onlineExtension.NonNullVsixVersion;

                PropertyInfo pi2 = updateExtensionItemType.GetProperty("InstalledExtension");
                var installedExtension = pi2.GetValue(dataContext, new object[] { }) as IInstalledExtension;
                if (installedExtension == null)
                    return;

                var header = ((IExtension)installedExtension).Header;
                if (header == null)
                    return;

                var currentVersion = header.Version;

                var mainRepository = new UpdateMainRepository(onlineVersion, onlineExtension.DownloadUrl);

                // When only the main version is available, no picker is needed. The button just
                // installs it and shows its licensing line.
                if (UpdateManager.HasOnlyMainVersion(mainRepository, currentVersion))
                {
                    AddLicensedText(mainRepository);

                    updateButton.Command = new UpdateCommand(() =>
                        {
                            DownloadAndInstall(onlineExtension, installedExtension);
                            if(UpdateManager.WasInstalled)
                                RemoveLicensedText();
                        });
                    return;
                }

                // Without data from the server the button keeps its default command, so the
                // manager's own update path is used.
                if (!UpdateManager.HasWebData)
                    return;

                versionsSelector = new VersionsSelector();

                versionsSelector.Name = versionsSelectorName;
                VersionsSelectorViewModel vsm = versionsSelector.SelectorModel;
                // Choosing a version points the gallery entry at that version's URL and version
                // string. It then raises the entry's private property-changed notification, so the
                // details pane shows the chosen version.
                vsm.SelectionChanged = (rep) =>
                    {
                        onlineExtension.DownloadUrl = rep.Url;
                        onlineExtension.VsixVersion = rep.Version.ToString();
                        var method = typeof(VSGalleryEntry).GetMethod("OnNotifyPropertyChanged", BindingFlags.Instance | BindingFlags.NonPublic);
                        method.Invoke(onlineExtension, new object[] { "VsixVersion" });
                        AddLicensedText(rep);
                    };
                vsm.InitVersionsFromServer(mainRepository, currentVersion);

                updateButton.Command = new UpdateCommand(() =>
                    {
                        DownloadAndInstall(onlineExtension, installedExtension);
                        if (UpdateManager.WasInstalled)
                        {
                            versionsSelector.Visibility = Visibility.Collapsed;
                            RemoveLicensedText();
                        }
                    });
                children.Add(versionsSelector);
            }
            finally
            {
                // The start index is set only after the picker has been built and its versions
                // loaded.
                if (versionsSelector != null)
                    versionsSelector.SetStartIndex();

                for (int i = 0; i < children.Count; i++)
                {
                    if (children[i] is VersionsProgressBar)
                    {
                        updateButton.IsEnabled = true;
                        children.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Retry that waits until the update button exists in the row. The handler comes off only
        /// when the row was found. If it was not found, it stays attached to the row it was first
        /// added to.
        /// </summary>
        static void crItem_LayoutUpdated(object sender, EventArgs e)
        {
            if (extensionManagerWindow == null)
                return;

            var list = GetChildByName(extensionManagerWindow, listViewExtensionsName) as ListView;
            if (list == null)
                return;

            var ext = list.SelectedItem as IVsExtension;
            if (ext == null || ext.Id != "DevExpress.ZenmeRix.MefComponents")
                return;

            var crItem = GetChild(list, IsCodeRushExtension) as ListViewItem;

            AddVersionsSelector(crItem);

            if (crItem != null)
                crItem.LayoutUpdated -= new EventHandler(crItem_LayoutUpdated);
        }

        static bool IsCodeRushExtension(FrameworkElement element)
        {
            var item = element as ListViewItem;
            if (item == null)
                return false;

            var ext = item.DataContext as IVsExtension;
            if (ext == null)
                return false;

            return ext.Id == "DevExpress.ZenmeRix.MefComponents";
        }

        /// <summary>
        /// Finds the manager's open-window command through the manager's internal service lookup.
        /// Any reflection failure gives null, so the hook is simply not put in place.
        /// </summary>
        private static OleMenuCommand GetCommand()
        {
            try
            {
                Type utilitiesType = typeof(ExtensionManagerPackage).Assembly.GetType(utilitiesTypeFullName);
                MethodInfo getService = utilitiesType.GetMethod("GetService").MakeGenericMethod(typeof(IMenuCommandService), typeof(OleMenuCommandService));
                var commandService = getService.Invoke(null, new object[] { }) as OleMenuCommandService;

                MethodInfo findCommand = typeof(OleMenuCommandService).GetMethod("FindCommand", new Type[] { typeof(CommandID) });
                return findCommand.Invoke(commandService, new object[] { new CommandID(new Guid(vsStd2010), commandId) }) as OleMenuCommand;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Runs the manager's own download-and-install dialog through reflection. Then it refreshes
        /// the update count, the installed list and the status of every item under the selected
        /// tree node.
        /// </summary>
        static public void DownloadAndInstall(VSGalleryEntry updateEntry, IInstalledExtension installedExtension)
        {
            if (extensionManagerWindow == null)
                return;

            try
            {
                Type ExtensionManagerWindowType = typeof(ExtensionManagerWindow);
                var ass = ExtensionManagerWindowType.Assembly;
                MethodInfo mi = ass.GetType(utilitiesTypeFullName).GetMethod("GetService");
                var ass2 = typeof(IVsExtensionManager).Assembly;
                Type sDType = ass2.GetType("Microsoft.VisualStudio.ExtensionManager.SVsExtensionDownloadInstallDialog");
                Type iDType = ass2.GetType("Microsoft.VisualStudio.ExtensionManager.IVsExtensionDownloadInstallDialog");
                var syn = mi.MakeGenericMethod(sDType, iDType).Invoke(extensionManagerWindow, new object[] { });
                MethodInfo mi2 = iDType.GetMethod("DownloadAndInstallExtensionUpdate");
                // Exceptions from the dialog are ignored here. The dialog's LastException property
                // is checked instead.
                try
                {
                    mi2.Invoke(syn, new object[] { installedExtension, updateEntry, extensionManagerWindow });
                }
                catch { }
                PropertyInfo pi = iDType.GetProperty("LastException");
                var lastException = pi.GetValue(syn, new object[] { }) as Exception;

                if (lastException != null)
                {
                    // A cancelled download returns without a message. Any other failure shows the
                    // manager's own download error text followed by the exception message.
                    if (!(lastException is OperationCanceledException))
                    {
                        try
                        {
                            PropertyInfo pi2 = ass.GetType("Microsoft.VisualStudio.ExtensionManager.Implementation.Resources").GetProperty("DownloadExceptionMessage", BindingFlags.Static | BindingFlags.NonPublic);
                            var downloadExceptionMessage = pi2.GetValue(null, new object[] { }) as string;
                            var sp = GetExtensionManagerPackage();
                            VsShellUtilities.ShowMessageBox(sp, String.Format("{0}\r\n\r\n{1}", downloadExceptionMessage,
                                (lastException.Message)),
                                null,
                                OLEMSGICON.OLEMSGICON_CRITICAL,
                                OLEMSGBUTTON.OLEMSGBUTTON_OK,
                                OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);
                        }
                        catch { }
                    }
                    return;
                }

                PropertyInfo pi3 = iDType.GetProperty("LastInstalled", BindingFlags.Public | BindingFlags.Instance);
                IInstalledExtension installed = pi3.GetValue(syn, new object[] { }) as IInstalledExtension;
                if (installed == null)
                    return;

                    // The flag is set only when what was just installed is the tool itself. The
                    // selection handlers and the picker read it to stop offering the update.
                    UpdateManager.WasInstalled = ((IExtension)installed).Header.Identifier == "DevExpress.ZenmeRix.MefComponents";
                var fi = ExtensionManagerWindowType.GetField("updateProvider", BindingFlags.Instance | BindingFlags.NonPublic);
                var updateProvider = fi.GetValue(extensionManagerWindow) as IVsExtensionsProvider;
                if (updateProvider != null)
                {
                    updateProvider.GetType().GetMethod("RefreshAvailableUpdateCount").Invoke(updateProvider, new object[] { });
                }

                var fi2 = ExtensionManagerWindowType.GetField("installedProvider", BindingFlags.Instance | BindingFlags.NonPublic);
                var installedProvider = fi2.GetValue(extensionManagerWindow) as IVsExtensionsProvider;
                // The old installed entry is removed before the new one is added, so the installed
                // list does not show both versions.
                installedProvider.GetType().GetMethod("Remove", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(installedProvider, new object[] { installedExtension });
                installedProvider.GetType().GetMethod("Add", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(installedProvider, new object[] { installed, true });

                var fi3 = ExtensionManagerWindowType.GetField("explorer", BindingFlags.Instance | BindingFlags.NonPublic);
                var explorer = fi3.GetValue(extensionManagerWindow);
                PropertyInfo pi4 = explorer.GetType().GetProperty("SelectedExtensionTreeNode", BindingFlags.Instance | BindingFlags.Public);
                var selectedExtensionTreeNode = pi4.GetValue(explorer, new object[] { }) as IVsExtensionsTreeNode;

                if (selectedExtensionTreeNode == null)
                    return;

                foreach (IVsExtension selectedExtension in selectedExtensionTreeNode.Extensions)
                {
                    Type updateExtensionItemType = ass.GetType("Microsoft.VisualStudio.ExtensionManager.UI.UpdateExtensionItem");
                    if (updateExtensionItemType.IsAssignableFrom(selectedExtension.GetType()))
                    {
                        updateExtensionItemType.GetMethod("RefreshUpdateStatus").Invoke(selectedExtension, new object[] { });
                    }
                    else if (selectedExtension is VSGalleryEntry)
                    {
                        (selectedExtension as VSGalleryEntry).RefreshInstalledStatus();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Reads the manager's static service provider. The error message box needs it as its
        /// owner.
        /// </summary>
        private static IServiceProvider GetExtensionManagerPackage()
        {
            Type pkg = typeof(ExtensionManagerPackage).Assembly.GetType(utilitiesTypeFullName);
            PropertyInfo pi = pkg.GetProperty("ServiceProvider");
            var sp = pi.GetValue(null, new object[] { });

            return sp as IServiceProvider;
        }
    }
}
