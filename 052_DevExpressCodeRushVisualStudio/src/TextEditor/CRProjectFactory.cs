using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.VisualStudio.TextEditor {
	/// <summary>Makes the engine's view of a Roslyn project that a document belongs to.</summary>
	static class CRProjectFactory {
		class CRProject : IProject {
			readonly Microsoft.CodeAnalysis.Project project;
			public CRProject(Microsoft.CodeAnalysis.Project project) {
				this.project = project;
			}
			public string Name => project.Name;
		}
		public static IProject CreateProject(Microsoft.CodeAnalysis.Project project) {
			return project == null ? null : new CRProject(project);
		}
	}
}
