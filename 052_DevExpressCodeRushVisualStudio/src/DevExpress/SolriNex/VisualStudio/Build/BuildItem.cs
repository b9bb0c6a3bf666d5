/*
 * Holds one project's build entry: its Roslyn Project, IVsProject, assembly path and success flag;
 * ToString gives the assembly name, or empty text without a project.
 */
using Microsoft.CodeAnalysis;
using Microsoft.VisualStudio.Shell.Interop;

namespace DevExpress.SolriNex.VisualStudio.Build
{
  class BuildItem
  {
    public override string ToString()
    {
      if (Project == null)
        return string.Empty;

      return Project.AssemblyName;
    }

    #region Properties
    public string AssemblyPath { get; set; }
    public Project Project { get; set; }
    public IVsProject VsProject { get; set; }
    public bool Success { get; set; }
    #endregion

    public BuildItem()
    {
    }
  }
}
