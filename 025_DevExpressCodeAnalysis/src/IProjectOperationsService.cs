using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	/// <summary>
	/// What the IDE knows of a project beyond the Roslyn workspace (implemented by the IDE integration, 052).
	/// </summary>
	public interface IProjectOperationsService {
		/// <summary>The project's root namespace, or null when it sets none.</summary>
		string GetDefaultNamespace(string projectFilePath);
		/// <summary>Whether the project is of the project system that lists folders innermost first.</summary>
		bool IsCpsProject(Project project);
	}
}
