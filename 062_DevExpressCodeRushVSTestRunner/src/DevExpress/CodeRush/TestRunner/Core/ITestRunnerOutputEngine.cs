using DevExpress.CodeRush.TestRunner.Data;

namespace DevExpress.CodeRush.TestRunner.Core {
	/// <summary>Where test results go: the output pane's lines and the status bar's progress.</summary>
	public interface ITestRunnerOutputEngine {
		void Clear();
		void Activate(bool focus);
		void ActivatePane(string pane);
		void WriteTestResult(TestInfo test);
		void WriteLine(string format, params object[] args);
		void WriteLine(string text);
		void WriteSummary(ISummaryInfo summary);
		void ShowStartFeedback();
		void ShowFinishFeedback(ISummaryInfo summary);
		void ShowActiveTestFeedback(TestInfo test);
		void UpdateFeedbackProgress(int percent);
	}
}
