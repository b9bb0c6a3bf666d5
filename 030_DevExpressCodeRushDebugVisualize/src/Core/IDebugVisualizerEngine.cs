/*
 * Contract for the engine that starts and stops visualization, raising events on leaving break
 * mode and after a context is processed.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.DebugVisualizer.Core
{
	public interface IDebugVisualizerEngine
	{
		event EventHandler<DebuggerExitBreakModeEventArgs> ExitBreakMode;
		event EventHandler<DebuggerContextProcessedEventArgs> ContextProcessed;
		bool IsRunning { get; }
		void Initialize();
		void ResetState();

		/// <summary>
		/// Start is asynchronous while Stop is synchronous; each flag tells whether the debugger
		/// itself started or stopped.
		/// </summary>
		Task StartAsync(bool debuggerStarted);
		void Stop(bool debuggerStopped);
		bool ShowDataTip(string sourceCode, System.Windows.Point point);
	}
}
