/*
 * Handler for events carrying SolutionItemsRenamedEventArgs.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
  public delegate void SolutionItemsRenamedEventHandler(SolutionItemsRenamedEventArgs ea);
}
