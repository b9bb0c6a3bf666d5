// Stand-in for the IDE's automation object (EnvDTE.DTE; the IDE can't run here): its version,
// command line and main window's state, in memory. Only the members the package and the core
// call are here (see ComStandIn).
using System;

namespace IdeHost
{
	public partial class Dte
	{
		readonly string _CommandLine;
		readonly Microsoft.VisualStudio.OLE.Interop.IServiceProvider _Services;

		public Dte(string commandLine, Microsoft.VisualStudio.OLE.Interop.IServiceProvider services)
		{
			_CommandLine = commandLine;
			_Services = services;
		}

		/// <summary>The automation object is also the shell's service provider.</summary>
		public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
		{
			return _Services.QueryService(ref guidService, ref riid, out ppvObject);
		}

		/// <summary>The IDE release this stand-in reports itself as (DTE.Version).</summary>
		public string get_Version() { return "17.0"; }

		public string get_CommandLineArguments() { return _CommandLine; }
	}
}
