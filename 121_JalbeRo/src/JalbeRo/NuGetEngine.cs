/*
 * Adapts NuGet's Visual Studio package services to CodeRush's INuGetEngine. Initialize must run
 * first: it gets the MEF component model from the host's service provider and fills the imported
 * NuGet service properties. The query methods then wrap each installed package in a
 * PackageMetadata, and any failure is logged and returned as an empty array.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DevExpress.CodeRush.Core.NuGet;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.OLE.Interop;
using DevExpress.CodeRush.Diagnostics.UserInterface;
using NuGet.VisualStudio;
using SComponentModel = Microsoft.VisualStudio.ComponentModelHost.SComponentModel;
using EnvDTE;

namespace JalbeRo
{
    public class NuGetEngine : INuGetEngine
    {
        [Import]
        private IVsPackageInstaller VsPackageInstaller { get; set; }
        [Import]
        private IVsPackageInstallerEvents VsPackageInstallerEvents { get; set; }
        [Import]
        private IVsPackageInstallerServices VsPackageInstallerServices { get; set; }
        [Import]
        private IVsPackageUninstaller VsPackageUninstaller { get; set; }

        private IComponentModel GetComponentModel(object applicationObject)
        {
            System.IServiceProvider sp = new ServiceProvider(applicationObject as Microsoft.VisualStudio.OLE.Interop.IServiceProvider);
            return sp.GetService(typeof(SComponentModel)) as IComponentModel;
        }

        public void Initialize(object applicationObject)
        {
            IComponentModel ic = GetComponentModel(applicationObject);

            // Without a component model the imports stay null, so later queries throw inside their
            // try blocks and return empty arrays.
            if (ic == null)
                return;

            if (ic != null)
                ic.DefaultCompositionService.SatisfyImportsOnce(this);            
        }

        #region INuGetEngine Members

        public IEnumerable<IPackageMetadata> GetInstalledPackages()
        {
            try
            {
                // ToArray enumerates inside the try, so errors raised while listing packages are
                // caught here rather than by the caller.
                return VsPackageInstallerServices.GetInstalledPackages().Select(x => new PackageMetadata(x)).ToArray();
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
                return new IPackageMetadata[0];
            }
        }

        public IEnumerable<IPackageMetadata> GetInstalledPackages(Project project)
        {
            try
            {
                return VsPackageInstallerServices.GetInstalledPackages(project).Select(x => new PackageMetadata(x)).ToArray();
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
                return new IPackageMetadata[0];
            }
        }

        #endregion
    }
}
