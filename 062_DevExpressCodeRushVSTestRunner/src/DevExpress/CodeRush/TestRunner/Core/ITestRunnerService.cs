using System;
using System.Collections.Generic;
using DevExpress.CodeRush.TestRunner.Data;

namespace DevExpress.CodeRush.TestRunner.Core {
	/// <summary>The tests the engine knows of in the open solution.</summary>
	public interface ITestRunnerService {
		/// <summary>The tests found so far, of every project.</summary>
		IReadOnlyList<TestInfo> Tests { get; }
		/// <summary>Raised after tests were found, dropped or cleared.</summary>
		event EventHandler TestsChanged;
		void ClearTests();
	}
}
