// Stand-in for the IDE's automation object (EnvDTE.DTE; the IDE can't run here): its version,
// command line, main window's state, debugger's mode and the text editor's option pages, in memory. Only the members the package and the core
// call are here (see ComStandIn).
using System;
using System.Collections.Generic;
using EnvDTE;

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

		/// <summary>The IDE's mode (DTE.Mode): the stand-in runs no debugger, so it is always designing.</summary>
		public vsIDEMode get_Mode() { return vsIDEMode.vsIDEModeDesign; }

		/// <summary>The IDE's debugger (DTE.Debugger): the stand-in runs no program, so it is always in design mode.</summary>
		public Debugger get_Debugger() { return ComStandIn.Create<Debugger>(new DesignModeDebugger()); }

		class DesignModeDebugger
		{
			public dbgDebugMode get_CurrentMode() { return dbgDebugMode.dbgDesignMode; }
		}

		readonly Dictionary<string, DteProperties> _EditorPages = new Dictionary<string, DteProperties>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// The options of a page of the IDE's options (DTE.Properties): the text editor's page of a
		/// language, whose settings start as the IDE's defaults (the stand-in has no options dialog)
		/// and keep what is written to them. Other categories are unknown, and throw as in the IDE.
		/// </summary>
		public Properties get_Properties(string Category, string PageName)
		{
			if (!string.Equals(Category, "TextEditor", StringComparison.OrdinalIgnoreCase))
				throw new ArgumentException(string.Format("The IDE stand-in has no options page {0}\\{1}.", Category, PageName));
			DteProperties page;
			if (!_EditorPages.TryGetValue(PageName, out page))
			{
				_EditorPages[PageName] = page = new DteProperties();
				foreach (string name in new[] { "AutoListMembers", "AutoListParams", "BraceCompletion", "EnableLeftClickForURLs", "ShowNavigationBar" })
					page.Set(name, true);
				foreach (string name in new[] { "HideAdvancedMembers", "InsertTabs", "ShowLineNumbers", "VirtualSpace", "WordWrap" })
					page.Set(name, false);
				page.Set("IndentSize", (short)4);
				page.Set("TabSize", (short)4);
				page.Set("IndentStyle", vsIndentStyle.vsIndentStyleSmart);
			}
			return ComStandIn.Create<Properties>(page);
		}
	}
}
