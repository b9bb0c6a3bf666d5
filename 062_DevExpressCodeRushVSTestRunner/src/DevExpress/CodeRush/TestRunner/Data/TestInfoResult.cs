using System.Collections.Generic;
using DevExpress.CodeRush.Platform.CallStack;

namespace DevExpress.CodeRush.TestRunner.Data {
	/// <summary>
	/// The outcome of a test's last run: why it was ignored, the exception and assertion it failed with, its stack trace
	/// (as text, and parsed), and the results of its inner cases (a parameterized test's rows), each under its display name.
	/// </summary>
	public class TestInfoResult {
		public string DisplayName { get; set; }
		public string IgnoreReason { get; set; }
		public string ExceptionMessage { get; set; }
		public AssertResult AssertResult { get; set; }
		public string StackTrace { get; set; }
		public CallStackInfo StackTraceInfo { get; set; }
		public System.TimeSpan Duration { get; set; }
		public IList<TestInfoResult> InnerResults { get; } = new List<TestInfoResult>();
	}
}
