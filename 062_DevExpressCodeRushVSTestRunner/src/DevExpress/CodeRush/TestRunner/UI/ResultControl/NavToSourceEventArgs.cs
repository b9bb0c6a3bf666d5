using System;
using DevExpress.CodeRush.TestRunner.Data;

namespace DevExpress.CodeRush.TestRunner.UI.ResultControl {
	/// <summary>
	/// A request to show source: a test's declaration, or a position in a file (a line when IsLine, else a character
	/// offset), as a result's stack line gives it.
	/// </summary>
	public class NavToSourceEventArgs : EventArgs {
		public NavToSourceEventArgs(TestInfo test) {
			Test = test;
		}

		public NavToSourceEventArgs(string file, int position, bool isLine) {
			File = file;
			Position = position;
			IsLine = isLine;
		}

		public TestInfo Test { get; }
		public string File { get; }
		public int Position { get; }
		public bool IsLine { get; }
	}
}
