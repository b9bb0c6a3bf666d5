using EnvDTE;
namespace DevExpress.CodeRush.Core{
	/// <summary>
	/// Receives the project and its old name.
	/// </summary>
	public delegate void ProjectRenamedHandler(Project project, string oldName);
}
