/*
 * Handler for events carrying TextChangeCommitEventArgs.
 */
namespace DevExpress.CodeRush.Core {
  public delegate void TextChangeCommitEventHandler(TextChangeCommitEventArgs ea);
}
