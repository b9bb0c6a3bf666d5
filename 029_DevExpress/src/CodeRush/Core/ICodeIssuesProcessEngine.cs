/*
 * Defines the code issue engine, which runs solution or active-document analysis, reports
 * wide-analysis progress, can stop a running calculation and exposes the issues cache.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	public interface ICodeIssuesProcessEngine {
		void RunSolutionAnalysis();
		void RefreshActiveDocumentIssues();
		WideAnalysisProgressInfo GetWideAnalysisProgressInfo();
		bool CanCheckCodeIssues(ISourceFile file);
		void StopCalculation();
		bool CalculationIsActive { get; }
		CodeIssuesCache IssuesCache { get; }
	}
}
