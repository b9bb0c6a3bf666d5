/*
 * Returns the VSIX plug-in extensions exported through Visual Studio's component model (MEF)
 * service, which is fetched from the global service provider on every read. When the service is
 * unavailable or returns no parts, the result is an empty list rather than null.
 */
using DevExpress.CodeRush.Common;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Shell;
using System.Collections.Generic;

namespace DevExpress.CodeRush.VSCore
{
    public class VsixPluginExtensionService10 : VsixPluginExtensionService
    {
        private static IComponentModel GetComponentModel()
        {
            return ServiceProvider.GlobalProvider.GetService(typeof(SComponentModel)) as IComponentModel;
        }

        private static IEnumerable<T> GetExtensions<T>() where T : class
        {
            List<T> extensions = new List<T>();
            IComponentModel componentModel = GetComponentModel();
            if(componentModel == null)
                return extensions;
            var parts = componentModel.GetExtensions<T>();
            if(parts != null)
                extensions.AddRange(parts);
            return extensions;
        }

        public override IEnumerable<IVsixPluginExtension> VsixExtensions
        {
            get { return GetExtensions<IVsixPluginExtension>(); }
        }
    }
}
