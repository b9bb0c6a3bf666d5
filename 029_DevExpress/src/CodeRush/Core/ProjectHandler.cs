/*
 * A callback that receives one EnvDTE Project object from the Visual Studio automation model.
 */
using EnvDTE;
namespace DevExpress.CodeRush.Core {
  public delegate void ProjectHandler(EnvDTE.Project project);
}
