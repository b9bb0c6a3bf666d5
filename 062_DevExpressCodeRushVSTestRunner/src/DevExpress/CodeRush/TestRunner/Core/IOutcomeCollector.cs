using System.Collections.Generic;
using DevExpress.CodeRush.TestRunner.Data;

namespace DevExpress.CodeRush.TestRunner.Core {
	/// <summary>Sums up the outcomes of tests.</summary>
	public interface IOutcomeCollector {
		ISummaryInfo Collect(IEnumerable<TestInfo> tests);
	}
}
