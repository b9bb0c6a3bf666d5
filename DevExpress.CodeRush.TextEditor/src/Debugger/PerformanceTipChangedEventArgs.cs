using System;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.Foundation.Debugger {
	/// <summary>The performance tip of a view changed; the tip is null when it went.</summary>
	public class PerformanceTipChangedEventArgs : EventArgs {
		public PerformanceTipChangedEventArgs(IPerformanceTip performanceTip, ITextView textView) {
			PerformanceTip = performanceTip;
			TextView = textView;
		}
		public IPerformanceTip PerformanceTip { get; }
		public ITextView TextView { get; }
	}
}
