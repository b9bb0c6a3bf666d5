using System.Collections.Generic;
using System.Linq;

namespace DevExpress.CodeRush.ContinuousTesting.Core {
	/// <summary>One test's run with coverage: the test and the methods its run reached.</summary>
	public class CoverageResult {
		public CoverageResult(IMethodInfo test, IEnumerable<IMethodInfo> coveredMethods) {
			Test = test;
			CoveredMethods = (coveredMethods ?? Enumerable.Empty<IMethodInfo>()).ToList();
		}
		public IMethodInfo Test { get; }
		public IReadOnlyList<IMethodInfo> CoveredMethods { get; }
	}
}
