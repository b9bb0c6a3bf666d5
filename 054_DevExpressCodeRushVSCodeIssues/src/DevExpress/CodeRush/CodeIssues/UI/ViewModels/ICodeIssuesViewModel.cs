using DevExpress.CodeRush.CodeIssues.Core;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.CodeIssues.UI.ViewModels {
	/// <summary>The code issues window's model: the engine's issues, analyses started from the window, and the selected issue.</summary>
	public interface ICodeIssuesViewModel {
		void Start(ICodeIssuesEngine engine);
		void Stop();
		/// <summary>Hands the view model a service of the window (fonts and colours, options).</summary>
		void RegisterService(object service);
		void OnVisibleChanged(bool oldValue, bool newValue);
		void AnalyzeActiveSolution();
		void AnalyzeActiveProject();
		void AnalyzeActiveDocument();
		void AnalyzeProject(Project project);
		void AnalyzeDocument(Document document);
		object SelectPreviousLocation();
		object SelectNextLocation();
		bool CanSelectNextLocation();
		bool CanSelectPreviousLocation();
	}
}
