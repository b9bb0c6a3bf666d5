using System;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using DevExpress.CodeRush.Interop;
using DevExpress.CodeRush.Interop.OLE;
using EnvDTE;
using Xunit;
using Guids = DevExpress.CodeRush.Interop.VSIP.Guids;

public class ServicesTests
{
    // The loader hands Services.Start the IDE's DTE, which is also the IDE's OLE service provider.
    // This one serves a single command target and refuses every other service.
    class Host : RealProxy, IRemotingTypeInfo
    {
        const int E_NOINTERFACE = unchecked((int)0x80004002);
        readonly object _CommandTarget;

        public Host(object commandTarget) : base(typeof(DTE)) { _CommandTarget = commandTarget; }

        public string TypeName { get; set; }

        public bool CanCastTo(Type type, object o) { return type == typeof(DTE) || type == typeof(DevExpress.CodeRush.Interop.OLE.IServiceProvider); }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            if (call.MethodName != "QueryService")
                throw new NotSupportedException(call.MethodName);
            Guid service = (Guid)call.Args[0];
            bool served = service == Guids.SID_SUIHostCommandDispatcher;
            IntPtr pointer = served ? Marshal.GetIUnknownForObject(_CommandTarget) : IntPtr.Zero;
            return new ReturnMessage(served ? 0 : E_NOINTERFACE, new object[] { call.Args[0], call.Args[1], pointer }, 3, call.LogicalCallContext, call);
        }
    }

    class CommandTarget : IOleCommandTarget
    {
        public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText) { return 0; }
        public int Exec(ref Guid pguidCmdGroup, uint nCmdID, OLECMDEXECOPT nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut) { return 0; }
    }

    [Fact]
    public void StartServesHostServicesUntilStop()
    {
        CommandTarget commandTarget = new CommandTarget();
        DTE dte = (DTE)new Host(commandTarget).GetTransparentProxy();

        Services.Start(dte);
        try
        {
            Assert.Same(dte, Services.ApplicationObject);
            Assert.Same(commandTarget, Services.UIHostCommandDispatcher);
            // A service the host refuses comes back as null, not as an exception.
            Assert.Null(Services.VsUIShell);
        }
        finally
        {
            Services.Stop();
        }
        Assert.Throws<ObjectDisposedException>(() => Services.ApplicationObject);
        Assert.Throws<ObjectDisposedException>(() => Services.QueryService(Guids.SID_SUIHostCommandDispatcher));
    }
}
