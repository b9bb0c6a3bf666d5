/*
 * Hands out the Visual Studio shell's global service provider, through which the other services
 * here reach shell services such as the status bar.
 */
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using Microsoft.VisualStudio.Shell;
using System;
using System.Composition;

namespace DevExpress.CodeRush.VisualStudio.Services {
    [Export(typeof(IServiceProviderFactory))]
    [Shared]
    class VSServiceProviderFactory : IServiceProviderFactory {
        public IServiceProvider GetGlobalServiceProvider() {
            return ServiceProvider.GlobalProvider;
        }
    }
}
