// Stand-in for the IDE (it can't run here): the IDE loads every registered package, so beside 080's
// it loads the second engine's (039's CodeRushPackage), an asynchronous package: created, sited,
// and initialized on the shell's thread before the shell is up. The IDE's task library, which runs
// such an initialization as a task of its own, is not rebuilt: the shell's thread runs the package's
// initialization itself, with the shell's joinable-task context.
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeRush.Package;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Threading;

namespace IdeHost
{
	public partial class Ide
	{
		CodeRushPackage _EnginePackage;

		void LoadEnginePackage()
		{
			// The shell's joinable-task context, which the IDE makes on its main thread at start and
			// ThreadHelper.JoinableTaskContext hands out (the IDE's task library gives it there).
#pragma warning disable VSSDK005
			JoinableTaskContext context = new JoinableTaskContext(Thread.CurrentThread, _Thread);
#pragma warning restore VSSDK005
			typeof(ThreadHelper).GetField("_joinableTaskContextCache", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, context);
			_Services.Add<SVsActivityLog>(ComStandIn.Create<IVsActivityLog>(new VsActivityLog()));
			_EnginePackage = new CodeRushPackage();
			int hr = ((IVsPackage)_EnginePackage).SetSite(_Services);
			if (hr < 0)
				throw new InvalidOperationException(string.Format("The engine's package refused its site (0x{0:x8}).", hr));
			MethodInfo initialize = typeof(AsyncPackage).GetMethod("InitializeAsync", BindingFlags.NonPublic | BindingFlags.Instance);
			Task initialization = (Task)initialize.Invoke(_EnginePackage, new object[] { CancellationToken.None, new Progress<ServiceProgressData>() });
			while (!initialization.IsCompleted)
				_Thread.RunPosted();
			_Out.WriteLine("Package sited: {0}", _EnginePackage.GetType().FullName);
		}

		void ReportEnginePackage()
		{
			_Out.WriteLine("Engine started: {0}", _EnginePackage.GetCodeRushEngine() != null);
		}

		void CloseEnginePackage()
		{
			if (_EnginePackage == null)
				return;
			((IVsPackage)_EnginePackage).Close();
			_EnginePackage = null;
		}
	}

	/// <summary>The IDE's activity log (SVsActivityLog): with IDEHOST_LOG set, its entries go to the error output.</summary>
	class VsActivityLog
	{
		public int LogEntry(uint actType, string pszSource, string pszDescription)
		{
			if (Environment.GetEnvironmentVariable("IDEHOST_LOG") != null)
				Console.Error.WriteLine("Activity log: {0}: {1}", pszSource, pszDescription);
			return 0;
		}
	}
}
