/*
 * Links the exception tool window to CodeRush: loading the plug-in registers the window's color
 * option extensions, a context provider reports whether the window is visible, and an action
 * refills the window from clipboard text.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.PlugInCore;

namespace CR_DebuggerVisualizer
{
	public partial class ExceptionDetailsPlugin : StandardPlugIn
	{
		public ExceptionDetailsPlugin()
		{
			InitializeComponent();
		}

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();

			ExceptionWindow.Options.ExceptionColors.RegisterExtension();
			ExceptionWindow.Options.CallStackColors.RegisterExtension();
		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}

		void ctxExceptionWindowIsActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
		{
			// Instance is checked for null first so IsVisible is never read before the window
			// exists.
			ea.Satisfied = ExceptionWindow.Instance != null && ExceptionWindow.Instance.IsVisible;
		}
		void actShowExceptionDetails_Execute(ExecuteEventArgs ea)
		{
			if (ExceptionWindow.Instance == null)
				return;

			ExceptionWindow.Instance.FillFromClipboard();
		}
		void actShowExceptionDetails_CheckAvailability(CheckActionAvailabilityEventArgs ea)
		{
			// The action is offered only while the clipboard holds text and the window has focus.
			ea.Available = CodeRush.Clipboard != null && CodeRush.Clipboard.HasText && 
							ExceptionWindow.Instance != null && ExceptionWindow.Instance.ContainsFocus;
		}
	}
}
