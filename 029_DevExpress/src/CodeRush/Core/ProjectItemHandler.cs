/*
 * Project item callbacks; the rename variant also passes the item's old name as a string.
 */
using EnvDTE;
namespace DevExpress.CodeRush.Core {
  public delegate void ProjectItemHandler(ProjectItem projectItem);
  public delegate void ProjectItemRenamedHandler(ProjectItem projectItem, string oldName);
}
