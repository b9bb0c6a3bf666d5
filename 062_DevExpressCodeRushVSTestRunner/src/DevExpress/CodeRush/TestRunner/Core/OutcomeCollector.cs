using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.TestRunner.Data;

namespace DevExpress.CodeRush.TestRunner.Core {
	/// <summary>Counts the passed, failed and ignored tests and adds up their run times.</summary>
	[Export(typeof(IOutcomeCollector))]
	public class OutcomeCollector : IOutcomeCollector {
		class Summary : ISummaryInfo {
			public int Passed { get; set; }
			public int Failed { get; set; }
			public int Ignored { get; set; }
			public TimeSpan Duration { get; set; }
		}

		public ISummaryInfo Collect(IEnumerable<TestInfo> tests) {
			var summary = new Summary();
			foreach (TestInfo test in tests) {
				switch (test.State) {
					case TestInfoState.Passed:
						summary.Passed++;
						break;
					case TestInfoState.Failed:
						summary.Failed++;
						break;
					case TestInfoState.Ignored:
						summary.Ignored++;
						break;
				}
				if (test.Result != null)
					summary.Duration += test.Result.Duration;
			}
			return summary;
		}
	}
}
