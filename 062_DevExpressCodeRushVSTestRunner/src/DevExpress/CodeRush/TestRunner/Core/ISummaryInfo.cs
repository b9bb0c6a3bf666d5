using System;

namespace DevExpress.CodeRush.TestRunner.Core {
	/// <summary>The counts of a set of tests by outcome, and the time they took.</summary>
	public interface ISummaryInfo {
		int Passed { get; }
		int Failed { get; }
		int Ignored { get; }
		TimeSpan Duration { get; }
	}
}
