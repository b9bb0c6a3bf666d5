// Stand-in for the IDE's main window, status bar and registry root (EnvDTE; the IDE can't run
// here): the status bar keeps the text and progress it is given, the main window has no handle.
using System;
using EnvDTE;

namespace IdeHost
{
	/// <summary>The status bar (DTE.StatusBar): its text and progress, in memory.</summary>
	public class DteStatusBar
	{
		public string Text = string.Empty;
		public int ProgressDone;
		public int ProgressTotal;

		public string get_Text() { return Text; }
		public void set_Text(string text) { Text = text ?? string.Empty; }
		public void Clear() { Text = string.Empty; }

		public void Progress(bool InProgress, string Label, int AmountCompleted, int Total)
		{
			ProgressDone = InProgress ? AmountCompleted : 0;
			ProgressTotal = InProgress ? Total : 0;
			if (InProgress)
				Text = Label ?? string.Empty;
		}
	}

	/// <summary>The IDE's main window (DTE.MainWindow): no native window stands behind it here.</summary>
	public class DteMainWindow
	{
		public IntPtr get_HWnd() { return IntPtr.Zero; }
		public bool get_Visible() { return true; }
		public string get_Caption() { return "IdeHost"; }
		/// <summary>Shown as it is: neither minimized nor maximized (the progress visualizer hides itself under a minimized IDE).</summary>
		public vsWindowState get_WindowState() { return vsWindowState.vsWindowStateNormal; }
	}

	public partial class Dte
	{
		readonly DteStatusBar _StatusBar = new DteStatusBar();
		StatusBar _StatusBarProxy;
		Window _MainWindow;

		/// <summary>The automation object as the package and the core see it.</summary>
		public DTE Object { get; set; }

		public StatusBar get_StatusBar() { return _StatusBarProxy ?? (_StatusBarProxy = ComStandIn.Create<StatusBar>(_StatusBar)); }

		public Window get_MainWindow() { return _MainWindow ?? (_MainWindow = ComStandIn.Create<Window>(new DteMainWindow())); }

		/// <summary>The registry key of the IDE release this stand-in reports itself as.</summary>
		public string get_RegistryRoot() { return @"Software\Microsoft\VisualStudio\" + get_Version(); }
	}
}
