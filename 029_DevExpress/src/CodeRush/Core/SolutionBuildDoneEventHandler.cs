/*
 * Handler for events carrying SolutionBuildDoneEventArgs.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
  public delegate void SolutionBuildDoneEventHandler(SolutionBuildDoneEventArgs ea);
}
