/*
 * A callback that receives one Visual Studio output window pane from EnvDTE.
 */
using EnvDTE;
namespace DevExpress.CodeRush.Core{
  public delegate void OutputWindowPaneHandler(OutputWindowPane pane);
}
