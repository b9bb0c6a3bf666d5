using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using DevExpress.ZenmeRix.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace CR_DebuggerVisualizer.Tests {
	/// <summary>
	/// The IDE's font and colour storage, which 095's test editor doesn't serve: its categories open and hold nothing
	/// (the visualizer's fonts and colours keep their defaults). The editor's other services are served as before.
	/// </summary>
	class FontStorage : RealProxy, IOleServiceProvider {
		readonly IOleServiceProvider services;

		FontStorage(IOleServiceProvider services) : base(typeof(IVsFontAndColorStorage)) { this.services = services; }

		/// <summary>Adds the storage to the services the core asks the IDE for.</summary>
		public static void Serve() {
			FieldInfo field = typeof(VisualStudioServices).GetField("m_ServiceProvider", BindingFlags.NonPublic | BindingFlags.Static);
			if (!(field.GetValue(null) is FontStorage))
				field.SetValue(null, new FontStorage((IOleServiceProvider)field.GetValue(null)));
		}

		public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject) {
			if (guidService != typeof(SVsFontAndColorStorage).GUID)
				return services.QueryService(ref guidService, ref riid, out ppvObject);
			ppvObject = Marshal.GetIUnknownForObject(GetTransparentProxy());
			return 0;
		}

		/// <summary>Each call of the storage succeeds and gives nothing.</summary>
		public override IMessage Invoke(IMessage msg) {
			var call = (IMethodCallMessage)msg;
			return new ReturnMessage(0, call.Args, call.ArgCount, call.LogicalCallContext, call);
		}
	}
}
