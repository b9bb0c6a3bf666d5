/*
 * The handler type of ContainterCommit on the multi-document linked identifier container.
 */
namespace DevExpress.CodeRush.Core {
  public delegate void MultiDocumentLidContainerCommittedEventHandler(MultiDocumentLidContainerCommittedEventArgs ea);
}
