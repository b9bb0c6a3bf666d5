using System;
using System.Diagnostics;

namespace DevExpress.CodeRush.Platform.Diagnostics {
	/// <summary>
	/// A file log (Performance.log) whose lines also tell the time since the logger started and
	/// the process's memory, so slow or heavy steps of the package show between two messages.
	/// </summary>
	public class PerformanceLogger : FileLogger {
		readonly Stopwatch watch = Stopwatch.StartNew();

		public PerformanceLogger() : base("Performance") {
		}

		protected override string Format(LogLevel level, string message) {
			long memory = Environment.WorkingSet / (1024 * 1024);
			return String.Format("{0,10} ms {1,6} MB {2}", watch.ElapsedMilliseconds, memory, base.Format(level, message));
		}
	}
}
