/*
 * Exposes NuGet as an MEF-exported package installer provider built on NuGet's Visual Studio
 * services. Lookups turn a project file path into an EnvDTE project through VsUtils, then match
 * installed packages by ID through NodeJsHelper.IsPackagesIds. Installation asks NuGet to install
 * into that project, waits on the PackageInstalled event, and then looks the path up again. Order
 * 20 places this provider among the others when PackageInstaller sorts them.
 */
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Services;
using DevExpress.CodeRush.VisualStudio.PackageInstallerUI;
using DevExpress.CodeRush.VisualStudio.Utils;
using DevExpress.CodeRush.Wpf;
using EnvDTE;
using NuGet.VisualStudio;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;

namespace DevExpress.CodeRush.VisualStudio {
    [Export(typeof(IPackageInstallerProvider))]
    public class NuGetService : IPackageInstallerProvider, IHasOrder, IHasCustomPresenter {
        public const string STR_ManagerName = "NuGet Package Manager";

        [Import]
        IVsPackageInstaller VsPackageInstaller { get; set; }
        [Import]
        IVsPackageInstallerEvents VsPackageInstallerEvents { get; set; }
        [Import]
        IVsPackageInstallerServices VsPackageInstallerServices { get; set; }
        [Import]
        IVsServices VsServices { get; set; }

        /// <summary>
        /// Returns the InstallPath of the first package whose ID matches, or null for a null list,
        /// an empty ID or no match.
        /// </summary>
        string FindPackage(IEnumerable<IVsPackageMetadata> packages, string id) {
            if(packages == null || string.IsNullOrEmpty(id))
                return null;
            foreach(var p in packages)
                if(NodeJsHelper.IsPackagesIds(p?.Id, id))
                    return p.InstallPath;
            return null;
        }
        EnvDTE.Project GetDteProject(string filePath) {
            if(string.IsNullOrEmpty(filePath))
                return null;
            return VsUtils.GetEnvDTEProject(VsUtils.GetVsProjectByFilePath(VsUtils.GetActiveVsSolution(VsServices.GetVisualStudioServiceProvider()), filePath));
        }

        /// <summary>
        /// Works in two stages: the package must be installed in the given project, but the
        /// returned path comes from the list of all installed packages, not from the project's own
        /// list.
        /// </summary>
        public string GetPathToPackage(string id, EnvDTE.Project dteProj) {
            if(string.IsNullOrEmpty(FindPackage(VsPackageInstallerServices.GetInstalledPackages(dteProj), id)))
                return null;
            return FindPackage(VsPackageInstallerServices.GetInstalledPackages(), id);
        }
        public bool CanInstallPackage(string packageId) {
            return true;
        }

        /// <summary>
        /// Returns null for an empty ID or when no EnvDTE project is found for the path, which
        /// includes a null or empty projectFilePath.
        /// </summary>
        public string GetPathToPackage(string packageId, string projectFilePath = null, string fileName = null) {
            if(string.IsNullOrEmpty(packageId))
                return null;
            EnvDTE.Project dteProj = GetDteProject(projectFilePath);
            if(dteProj == null)
                return null;
            return GetPathToPackage(packageId, dteProj);
        }

        public FrameworkElement GetPresenter() {
            return new PackageManagerPresenter() { ViewModel = { Provider = this } };
        }

        /// <summary>
        /// Return values differ by case: null for an empty ID or any exception, and an empty string
        /// when no project is found. Otherwise it returns the path looked up after installing,
        /// which is null if the package is not found then.
        /// </summary>
        public string InstallPackage(string id, string projectFilePath, OutputLogger outputLogger = null) {
            try {
                if(string.IsNullOrEmpty(id))
                    return null;
                EnvDTE.Project dteProj = GetDteProject(projectFilePath);
                if(dteProj == null)
                    return string.Empty;
                InstallPackage(id, dteProj);

                return GetPathToPackage(id, projectFilePath, null);
            }
            catch {
                return null;
            }
        }
        /// <summary>
        /// Blocks until NuGet reports this package as installed, or for at most 10000 ms (10
        /// seconds). On timeout it returns quietly and the handler is unsubscribed.
        /// </summary>
        public void InstallPackage(string id, EnvDTE.Project dteProj) {
            using(var evnt = new System.Threading.AutoResetEvent(false)) {
                VsPackageEventHandler handler = null;
                // Events for other package IDs are ignored; only a matching ID signals the wait.
                handler = (e) => {
                    if(NodeJsHelper.IsPackagesIds(e?.Id, id)) {
                        try {
                            evnt?.Set();
                        }
                        catch { }
                        VsPackageInstallerEvents.PackageInstalled -= handler;
                    }
                };

                // Subscribed before the install call, so an event raised while InstallPackage is
                // still running is not missed.
                VsPackageInstallerEvents.PackageInstalled += handler;
                try {
                    VsPackageInstaller.InstallPackage(null, dteProj, id, null, false);
                    evnt.WaitOne(10000);
                }
                finally {
                    VsPackageInstallerEvents.PackageInstalled -= handler;
                }
            }
        }

        #region Properties

        public string Name {
            get { return STR_ManagerName; }
        }

        /// <summary>
        /// Lower values come first in PackageInstaller.OrderedProviders, so this provider is tried
        /// after any provider with an order below 20.
        /// </summary>
        public int Order {
            get { return 20; }
        } 
        public string Description {
            get { return string.Empty; }
        }

        #endregion
    }
}
