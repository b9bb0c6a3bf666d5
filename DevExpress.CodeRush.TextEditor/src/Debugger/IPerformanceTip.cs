using System;
using System.Windows;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.Foundation.Debugger {
	/// <summary>
	/// The IDE debugger's performance tip (the elapsed time shown at the end of the current statement's line) in a
	/// view: where it stands, and when its text changes.
	/// </summary>
	public interface IPerformanceTip {
		ITextView TextView { get; }
		Rect GetRect();
		event EventHandler<EventArgs> Changed;
	}
}
