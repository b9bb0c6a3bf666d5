using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.CodeIssues.Core {
	/// <summary>The code issues tool window: shown on demand, analyses run in it, and its issues stepped through.</summary>
	public interface ICodeIssuesWindowEngine {
		void Start();
		void Stop();
		void ShowCodeIssuesWindow();
		bool CanAnalyzeActiveSolution();
		void AnalyzeActiveSolution();
		bool CanAnalyzeActiveProject();
		void AnalyzeActiveProject();
		bool CanAnalyzeActiveDocument();
		void AnalyzeActiveDocument();
		void AnalyzeProject(Project project);
		void AnalyzeDocument(Document document);
		object SelectPreviousLocation();
		object SelectNextLocation();
		bool CanSelectNextLocation();
		bool CanSelectPreviousLocation();
	}
}
