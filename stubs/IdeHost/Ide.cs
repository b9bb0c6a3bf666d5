// Stand-in for the IDE (it can't run here): the shell that loads the package, sites it with its
// services, tells it when the shell is up, and runs the work the package posts to its thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Shell;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;

namespace IdeHost
{
	public partial class Ide
	{
		readonly TextWriter _Out;
		readonly ShellServiceProvider _Services = new ShellServiceProvider();
		readonly VsShell _Shell = new VsShell();
		readonly VsMonitorSelection _Selection = new VsMonitorSelection();
		readonly VsPriorityCommandTargets _CommandTargets = new VsPriorityCommandTargets();
		readonly ShellThread _Thread = new ShellThread();
		readonly Dte _Dte;
		IVsPackage _Package;

		public Ide(TextWriter output)
		{
			_Out = output;
			_Dte = new Dte(string.Empty, _Services);
			_Dte.RunCommand = RunCommand;
			_Dte.CommandTable.Status = IsEnabled;
			_Dte.Object = ComStandIn.Create<DTE>(_Dte, typeof(EnvDTE80.DTE2), typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider), typeof(DevExpress.CodeRush.Interop.OLE.IServiceProvider));
			_Services.Add<SVsShell>(ComStandIn.Create<IVsShell>(_Shell));
			_Services.Add<SVsShellMonitorSelection>(ComStandIn.Create<IVsMonitorSelection>(_Selection));
			_Services.Add<SVsRegisterPriorityCommandTarget>(ComStandIn.Create<IVsRegisterPriorityCommandTarget>(_CommandTargets));
			_Services.Add<SVsProfferCommands>(ComStandIn.Create<IVsProfferCommands4>(_Dte.CommandTable));
			_Services.Add<SVsCmdNameMapping>(ComStandIn.Create<IVsCmdNameMapping>(_Dte.CommandTable));
			_Services.Add<SProfferService>(ComStandIn.Create<IProfferService>(new VsProfferService(_Services)));
			_Services.Add<SDTE>(_Dte.Object);
			AddEditorServices();
			AddFontAndColorStorage();
			AddFontAndColorDefaults();
			AddToolWindows();
			AddCommandBars();
			AddLinkedUndo();
			AddKeyboard();
			AddStatusbar();
			AddSourceControl();
		}

		/// <summary>
		/// Loads the package as the shell does: creates it, sites it, and once the shell is up
		/// (no longer a zombie) runs what the package posted, which loads the core and plug-ins.
		/// </summary>
		public void Start()
		{
			AppDomain.CurrentDomain.AssemblyResolve += ResolveWpfStandIn;
			// The IDE's output window: with IDEHOST_LOG set, the core's log goes to the error output.
			if (Environment.GetEnvironmentVariable("IDEHOST_LOG") != null)
			{
				DevExpress.CodeRush.Diagnostics.MasterLog.EnableLoggingMessages = true;
				System.Diagnostics.Trace.Listeners.Add(new System.Diagnostics.ConsoleTraceListener(true));
				DevExpress.CodeRush.Platform.Diagnostics.Log.AddLogger(new OutputWindowLogger());
			}
			// The shell thread's own context stays, though Windows Forms controls are made on it.
			System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
			SynchronizationContext.SetSynchronizationContext(_Thread);
			// The shell's main thread is the SDK's UI thread: its service provider answers there only.
			typeof(Microsoft.VisualStudio.Shell.ThreadHelper).GetMethod("SetUIThread", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
			_Package = new ZenmeRixPackage();
			int hr = _Package.SetSite(_Services);
			if (hr < 0)
				throw new InvalidOperationException(string.Format("The package refused its site (0x{0:x8}).", hr));
			_Out.WriteLine("Package sited: {0}", _Package.GetType().FullName);
			LoadEnginePackage();
			_Shell.SetProperty((int)__VSSPROPID.VSSPROPID_Zombie, false);
			_Thread.RunPosted();
			_Out.WriteLine("Core loaded: {0}", CodeRush.IsLoaded);
			FollowIssueChecks();
			ReportEnginePackage();
			ReportPlugIns();
		}

		/// <summary>
		/// WPF's PresentationFramework, which Mono lacks, is its stand-in (stubs/PresentationFramework).
		/// </summary>
		static System.Reflection.Assembly ResolveWpfStandIn(object sender, ResolveEventArgs args)
		{
			if (new System.Reflection.AssemblyName(args.Name).Name != "PresentationFramework")
				return null;
			string path = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WpfStandIn"), "PresentationFramework.dll");
			return File.Exists(path) ? System.Reflection.Assembly.LoadFrom(path) : null;
		}

		void ReportPlugIns()
		{
			ILoaderEngine loader = CodeRush.LoaderEngine;
			if (loader == null)
			{
				_Out.WriteLine("No loader engine.");
				return;
			}
			HashSet<string> known = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (IPlugInAssemblyCollection collection in new IPlugInAssemblyCollection[] { loader.SystemPlugIns, loader.PlugIns, loader.CommunitySystemAssemblies, loader.CommunityPlugIns })
			{
				if (collection == null)
					continue;
				foreach (IPlugInAssembly plugIn in collection)
				{
					known.Add(Path.GetFullPath(plugIn.FileName));
					_Out.WriteLine("Plug-in {0}: {1}", Path.GetFileName(plugIn.FileName), plugIn.Loaded ? "loaded" : "not loaded");
					ReportPlugInsMade(plugIn);
				}
			}
			ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();
			foreach (string folder in new string[] { paths.SystemPlugInsPath, paths.PlugInsPath })
				if (Directory.Exists(folder))
					foreach (string file in Directory.GetFiles(folder, "*.dll"))
						if (!known.Contains(Path.GetFullPath(file)))
							_Out.WriteLine("Plug-in {0}: refused by the loader (a product claims it, or it is no plug-in)", Path.GetFileName(file));
		}

		/// <summary>
		/// Opens a file from disk: the core's parser for the file's language reads it, and the
		/// parsed types and their members are listed.
		/// </summary>
		public SourceFile OpenFile(string path)
		{
			string text = File.ReadAllText(path);
			ParserBase parser = CodeRush.Language.GetParserFromFileExt(Path.GetExtension(path));
			if (parser == null)
			{
				_Out.WriteLine("Opened {0}: no loaded plug-in parses it.", path);
				return null;
			}
			SourceFile file = parser.ParseString(text) as SourceFile;
			_Out.WriteLine("Opened {0} ({1}):", path, parser.Language);
			if (file != null)
				Report(file, 1);
			return file;
		}

		void Report(LanguageElement element, int depth)
		{
			foreach (LanguageElement node in element.Nodes)
			{
				if (node is TypeDeclaration || node is Namespace || node is Member)
				{
					_Out.WriteLine("{0}{1} {2}", new string(' ', depth * 2), node.ElementType, node.Name);
					Report(node, depth + 1);
				}
			}
		}

		/// <summary>Closes the package as the shell does on exit: it unloads the core and plug-ins.</summary>
		public void Close()
		{
			if (_Package == null)
				return;
			ReportToolWindowRows();
			_Package.Close();
			CloseEnginePackage();
			_Thread.RunPosted();
			_Package = null;
			_Out.WriteLine("Package closed; core loaded: {0}", CodeRush.IsLoaded);
		}
	}

	/// <summary>
	/// The shell's main thread: what is posted to it runs, in order, when the shell gets to it.
	/// </summary>
	class ShellThread : SynchronizationContext
	{
		readonly Queue<KeyValuePair<SendOrPostCallback, object>> _Posted = new Queue<KeyValuePair<SendOrPostCallback, object>>();

		public override void Post(SendOrPostCallback d, object state)
		{
			lock (_Posted)
				_Posted.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
		}

		public override void Send(SendOrPostCallback d, object state)
		{
			d(state);
		}

		/// <summary>
		/// Runs what was posted here and what Windows Forms posted to the thread's message queue
		/// (its controls bring their own synchronization context), until nothing is left.
		/// </summary>
		public void RunPosted()
		{
			System.Windows.Forms.Application.DoEvents();
			while (true)
			{
				KeyValuePair<SendOrPostCallback, object> work;
				lock (_Posted)
				{
					if (_Posted.Count == 0)
						break;
					work = _Posted.Dequeue();
				}
				work.Key(work.Value);
				System.Windows.Forms.Application.DoEvents();
			}
		}
	}
}
