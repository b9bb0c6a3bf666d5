/*
 * Reports the host's Visual Studio version from the imported VS services, falling back to Default
 * when that import is missing.
 */
using DevExpress.CodeRush.TestRunner.Core;
using DevExpress.CodeRush.VisualStudio;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.VSTestRunner
{
    [Export(typeof(IVSVersionProvider))]
    public class VSVersionProvider : IVSVersionProvider
    {
        [Import]
        public IVsServices VsServices { get; set; }
        public Platform.VisualStudioVersions GetActiveHostVersion()
        {
            if (VsServices == null)
                return Platform.VisualStudioVersions.Default;
            return VsServices.VSVersion;
        }
    }
}
