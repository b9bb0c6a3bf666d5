using System;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using DevExpress.CodeRush.Interop;
using DevExpress.CodeRush.Interop.OLE;
using EnvDTE;
using Microsoft.VisualStudio.TextManager.Interop;
using Xunit;
using Guids = DevExpress.CodeRush.Interop.VSIP.Guids;

public class ServicesTests
{
    // The loader hands Services.Start the IDE's DTE, which is also the IDE's OLE service provider.
    // This one serves a command target, a text manager and a status bar, and refuses every other service.
    class Host : RealProxy, IRemotingTypeInfo
    {
        const int E_NOINTERFACE = unchecked((int)0x80004002);
        readonly object _CommandTarget;
        readonly object _TextManager;
        readonly object _Statusbar;

        public Host(object commandTarget, object textManager = null, object statusbar = null) : base(typeof(DTE)) { _CommandTarget = commandTarget; _TextManager = textManager; _Statusbar = statusbar; }

        public string TypeName { get; set; }

        public bool CanCastTo(Type type, object o) { return type == typeof(DTE) || type == typeof(DevExpress.CodeRush.Interop.OLE.IServiceProvider); }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            if (call.MethodName != "QueryService")
                throw new NotSupportedException(call.MethodName);
            Guid service = (Guid)call.Args[0];
            object served = service == Guids.SID_SUIHostCommandDispatcher ? _CommandTarget : service == Guids.SID_SVsTextManager ? _TextManager : service == Guids.SID_SVsStatusbar ? _Statusbar : null;
            IntPtr pointer = served != null ? Marshal.GetIUnknownForObject(served) : IntPtr.Zero;
            return new ReturnMessage(served != null ? 0 : E_NOINTERFACE, new object[] { call.Args[0], call.Args[1], pointer }, 3, call.LogicalCallContext, call);
        }
    }

    class CommandTarget : IOleCommandTarget
    {
        public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText) { return 0; }
        public int Exec(ref Guid pguidCmdGroup, uint nCmdID, OLECMDEXECOPT nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut) { return 0; }
    }

    // The IDE's text manager, as far as listing language services goes; every other call throws.
    class TextManager : RealProxy, IRemotingTypeInfo
    {
        readonly Guid[] _LanguageServices;

        public TextManager(params Guid[] languageServices) : base(typeof(IVsTextManager)) { _LanguageServices = languageServices; }

        public string TypeName { get; set; }

        public bool CanCastTo(Type type, object o) { return type == typeof(IVsTextManager); }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            if (call.MethodName != "EnumLanguageServices")
                throw new NotSupportedException(call.MethodName);
            return new ReturnMessage(0, new object[] { new GuidEnumerator(_LanguageServices) }, 1, call.LogicalCallContext, call);
        }
    }

    // A status bar of the IDE that is only handed out, never called.
    class Statusbar : RealProxy, IRemotingTypeInfo
    {
        public Statusbar() : base(typeof(DevExpress.CodeRush.Interop.VSIP.IVsStatusbar)) { }

        public string TypeName { get; set; }

        public bool CanCastTo(Type type, object o) { return type == typeof(DevExpress.CodeRush.Interop.VSIP.IVsStatusbar); }

        public override IMessage Invoke(IMessage msg) { throw new NotSupportedException(((IMethodCallMessage)msg).MethodName); }
    }

    class GuidEnumerator : IVsEnumGUID
    {
        readonly Guid[] _Guids;

        public GuidEnumerator(Guid[] guids) { _Guids = guids; }

        public int GetCount(out uint pceltCount) { pceltCount = (uint)_Guids.Length; return 0; }
        public int Next(uint celt, Guid[] rgelt, out uint pceltFetched) { Array.Copy(_Guids, rgelt, celt); pceltFetched = celt; return 0; }
        public int Skip(uint celt) { throw new NotSupportedException(); }
        public int Reset() { throw new NotSupportedException(); }
        public int Clone(out IVsEnumGUID ppEnum) { throw new NotSupportedException(); }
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

    [Fact]
    public void StartAfterStopServesTheNewHostsStatusbar()
    {
        object first = new Statusbar().GetTransparentProxy();
        object second = new Statusbar().GetTransparentProxy();
        Services.Start((DTE)new Host(new CommandTarget(), statusbar: first).GetTransparentProxy());
        try
        {
            Assert.Same(first, Services.VsStatusbar);
        }
        finally
        {
            Services.Stop();
        }
        Services.Start((DTE)new Host(new CommandTarget(), statusbar: second).GetTransparentProxy());
        try
        {
            Assert.Same(second, Services.VsStatusbar);
        }
        finally
        {
            Services.Stop();
        }
    }

    [Fact]
    public void GetAllLanguageServiceIdsAsksTheHostForTheTextManager()
    {
        Guid csharp = new Guid("694DD9B6-B865-4C5B-AD85-86356E9C88DC");
        Guid basic = new Guid("E34ACDC0-BAAE-11D0-88BF-00A0C9110049");
        Services.Start((DTE)new Host(new CommandTarget(), new TextManager(csharp, basic).GetTransparentProxy()).GetTransparentProxy());
        try
        {
            // Nothing has read Services.VsTextManager yet.
            Services services = (Services)Activator.CreateInstance(typeof(Services), true);
            Assert.Equal(new[] { csharp, basic }, services.GetAllLanguageServiceIds());
        }
        finally
        {
            Services.Stop();
        }
    }
}
