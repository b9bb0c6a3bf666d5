/*
 * Builds the path of the PrivateAssemblies folder inside the running Visual Studio's install
 * folder. The version comes from the imported provider, or is Default when no provider was
 * imported. Returns null when no install path can be found.
 */
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.TestRunner.Core;
using System;
using System.ComponentModel.Composition;
using System.IO;

namespace DevExpress.CodeRush.VSTestRunner
{
    [Export(typeof(IPrivateAssembliesPathProvider))]
    public class VSPrivateAssembliesPathProvider : IPrivateAssembliesPathProvider
    {
        [Import]
        public IVSVersionProvider VSVersionProvider { get; set; }
        public string GetPrivateAssembliesPath()
        {
            VisualStudioVersions version = VisualStudioVersions.Default;
            if (VSVersionProvider != null)
                version = VSVersionProvider.GetActiveHostVersion();
            string vsInstallPath = CodeRushPaths.GetVSInstallPath(version);
            // An install path that is empty or does not end in Common7\IDE is replaced by the
            // folder of the current process's executable, but only for VS2013Express. Other
            // versions keep the path as found.
            if (string.IsNullOrWhiteSpace(vsInstallPath) || !vsInstallPath.EndsWith(@"Common7\IDE"))
            {
                if (version == VisualStudioVersions.VS2013Express)
                    vsInstallPath = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            }
            if (string.IsNullOrWhiteSpace(vsInstallPath))
                return null;
            string privateAssembliesPath = Path.Combine(vsInstallPath, "PrivateAssemblies");
            return privateAssembliesPath;
        }
    }
}
