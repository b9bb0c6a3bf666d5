/*
 * Coordinates all exported package installer providers behind one IPackageInstaller. Path lookups
 * try providers in ascending Order and accept the first path that names an existing directory.
 * Installation shows a modal dialog, parented to the active editor's window when one is found, and
 * returns the install path that the dialog's view model reports. GetOrInstallPackage combines the
 * two steps: look up, install if missing, then look up again.
 */
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Services;
using DevExpress.CodeRush.VisualStudio.Commands;
using DevExpress.CodeRush.VisualStudio.PackageInstallerUI;
using DevExpress.CodeRush.Wpf;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace DevExpress.CodeRush.VisualStudio {
    [Export(typeof(IPackageInstaller))]
    public class PackageInstaller : IPackageInstaller {
        IDialogWindowService dialogWindowService;

        [ImportMany]
        public IEnumerable<IPackageInstallerProvider> Providers { get; set; }

        [Import]
        public IVsServices VsServices { get; set; }
        /// <summary>
        /// Prefers the window that hosts the active WPF text view and falls back to the
        /// application's main window; either may be null.
        /// </summary>
        Window GetParentWindow() {
            var dObj = VsServices?.GetActiveWpfTextView() as DependencyObject;
            if(dObj != null) {
                var pWnd = dObj.GetParentWindow();
                if(pWnd != null)
                    return pWnd;
            }
            return System.Windows.Application.Current?.MainWindow;
        }
        /// <summary>
        /// Created on first use and then reused, so the dialog's view model and the ShowDialog call
        /// share one service instance.
        /// </summary>
        IDialogWindowService DialogWindowService {
            get {
                if(dialogWindowService == null)
                    dialogWindowService = new DefaultDialogWindowService();
                return dialogWindowService;
            }
        }

        [Import]
        internal IDispatcherService DispatcherService { get; set; }

        public string GetOrInstallPackage(string phantomId, string projectFullPath = null, string fileName = null) {
            var result = GetPathToPackage(phantomId, projectFullPath, fileName);
            if(!string.IsNullOrEmpty(result))
                return result;
            InstallPackage(phantomId, projectFullPath);
            return GetPathToPackage(phantomId, projectFullPath, fileName);
        }

        /// <summary>
        /// Returns an empty string, never null, when there are no providers or none yields an
        /// existing directory.
        /// </summary>
        public string GetPathToPackage(string packageId, string projectFilePath = null, string fileName = null) {
            if(OrderedProviders == null)
                return string.Empty;
            foreach(var provider in OrderedProviders) {
                var path = provider.GetPathToPackage(packageId, projectFilePath, fileName);
                if(!string.IsNullOrEmpty(path) && FileSystem.DirectoryExists(path))
                    return path;
            }
            return string.Empty;
        }

        public string InstallPackage(string packageId, string projectFullPath = null) {
            string resultStr = null;
            // Runs through the dispatcher when one is imported and directly otherwise. The lambda
            // writes resultStr, which the method returns afterward.
            Action action = () => {
                try {
                    var dialog = new Dialog();
                    dialog.ViewModel.RegisterService<IDialogWindowService>(DialogWindowService);
                    dialog.ViewModel.PackageId = packageId;
                    dialog.ViewModel.ProjectFilePath = projectFullPath;
                    dialog.ViewModel.Installer = this;
                    dialog.Owner = GetParentWindow();
                    var dialogResult = DialogWindowService.ShowDialog(dialog);
                    // A cancelled or closed dialog (false or null) gives null, as does any
                    // exception.
                    if(dialogResult == null || !dialogResult.Value)
                        resultStr = null;
                    else {
                        resultStr = dialog.ViewModel.PackageInstallPath;
                    }
                }
                catch(Exception e) {
                    Log.SendException(e);
                    resultStr = null;
                }
            };
            if(DispatcherService != null)
                DispatcherService.Invoke(action);
            else
                action();
            return resultStr;
        }
        /// <summary>
        /// Returns the first provider whose Description equals
        /// PackageInstallerHelper.NodejsDescription, or null if there is none or there are no
        /// providers.
        /// </summary>
        public IPackageInstallerProvider NpmService { get { return Providers?.FirstOrDefault(p => p.Description == PackageInstallerHelper.NodejsDescription); } }

        public IEnumerable<IPackageInstallerProvider> OrderedProviders {
            get {
                // Every provider must implement IHasOrder, or the cast throws
                // InvalidCastException. ToList takes a snapshot of the sorted sequence.
                return Providers?.OrderBy((package) => ((IHasOrder)package).Order).ToList();
            }
        }
    }
}
