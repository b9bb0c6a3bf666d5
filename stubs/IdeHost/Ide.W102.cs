// Part of the IDE stand-in (see Ide.cs): with IDEHOST_LOG set, the plug-ins the loader made from each assembly it loaded
// go to the error output with the core's log, one a line.
using System;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Loader;

namespace IdeHost
{
	public partial class Ide
	{
		static void ReportPlugInsMade(IPlugInAssembly plugIn)
		{
			PlugInAssembly assembly = plugIn as PlugInAssembly;
			if (Environment.GetEnvironmentVariable("IDEHOST_LOG") == null || assembly == null || assembly.PlugIns == null)
				return;
			foreach (IPlugIn made in assembly.PlugIns)
				if (made != null)
					Console.Error.WriteLine("Plug-in made: {0}", made.GetType().FullName);
		}
	}
}
