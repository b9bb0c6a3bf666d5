/*
 * Defines the IntelliSense bridge. It reports the state of completion, tip window and smart tag
 * sessions, commits, creates or collapses sessions, and registers a space reservation agent for
 * each TextView.
 */
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.CodeRush.Core {			
	public interface IIntellisenseEngine {
		bool HasSelectedCompletionSet(TextView textView);
		void RegisterSpaceRaservationAgent(TextView view, IDXSpaceReservationAgent agent);
		void CommitCompletionSession();
		void CreateIntellisenseSession(string providerName);
		void CollapseAllSessions();
		bool HasSelectedCompletion();

		bool IsIntellisenseActive { get; }
		bool IsAnyIntellisenseSessionActive { get; }
		bool IsTipWindowActive { get; }
		/// <summary>
		/// Both rectangles use the platform Rect type imported above, not System.Drawing.
		/// </summary>
		Rect ActiveTipWindowRect { get; }
		Rect IntellisenseRect { get; }
		bool SmartTagSessionActive { get; }
	}
}
