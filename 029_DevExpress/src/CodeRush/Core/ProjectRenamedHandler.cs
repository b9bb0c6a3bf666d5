/*
 * A callback that receives a renamed EnvDTE project together with its previous name.
 */
using EnvDTE;
namespace DevExpress.CodeRush.Core{
	public delegate void ProjectRenamedHandler(EnvDTE.Project project, string oldName);
}
