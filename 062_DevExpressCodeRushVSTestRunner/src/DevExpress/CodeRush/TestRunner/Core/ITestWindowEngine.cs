using DevExpress.CodeRush.TestRunner.Data;

namespace DevExpress.CodeRush.TestRunner.Core {
	/// <summary>The test runner's tool window: shown on demand, and the test (or its type) located in it.</summary>
	public interface ITestWindowEngine {
		void Start();
		void Stop();
		void ShowTestRunnerWindow();
		void LocateTest(TestInfo test);
		void LocateType(TestInfo test);
	}
}
