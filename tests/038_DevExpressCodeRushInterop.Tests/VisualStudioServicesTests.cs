using System;
using System.Runtime.InteropServices;
using DevExpress.ZenmeRix.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Xunit;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

// Both start and stop the one static VisualStudioServices, so they never run side by side.
[Collection("VisualStudioServices")]
public class VisualStudioServicesTests
{
    // The IDE's extension manager, as the updaters and VSCore's ExtensionManager ask for it.
    static readonly Guid ExtensionManagerId = new Guid("316F4DE6-3CA4-4f0d-B003-962D28F65238");

    // The package starts VisualStudioServices with the provider the shell sites it with. This one
    // serves a single service and refuses every other one.
    class Shell : IOleServiceProvider
    {
        const int E_NOINTERFACE = unchecked((int)0x80004002);
        public readonly object Service = new object();
        public int Queries;

        public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
        {
            Queries++;
            bool served = guidService == ExtensionManagerId;
            ppvObject = served ? Marshal.GetIUnknownForObject(Service) : IntPtr.Zero;
            return served ? 0 : E_NOINTERFACE;
        }
    }

    [Fact]
    public void StartServesTheShellsServicesUntilStop()
    {
        Guid unknown = new Guid("00000000-0000-0000-C000-000000000046");
        Shell shell = new Shell();
        VisualStudioServices.Start(shell);
        try
        {
            Assert.Same(shell.Service, VisualStudioServices.Query(ExtensionManagerId, unknown));
            // asked once, then kept
            Assert.Same(shell.Service, VisualStudioServices.Query(ExtensionManagerId, unknown));
            Assert.Equal(1, shell.Queries);
            // a refused service is null, and asked for again
            Assert.Null(VisualStudioServices.VsUIShell);
            Assert.Null(VisualStudioServices.VsUIShell);
            Assert.Equal(3, shell.Queries);
        }
        finally
        {
            VisualStudioServices.Stop();
        }
        Assert.Throws<InvalidOperationException>(() => VisualStudioServices.Query(ExtensionManagerId, unknown));
    }
}
