/*
 * A group of multi-document link containers, exposed as an array, that can be closed.
 */
namespace DevExpress.CodeRush.Core{
  public interface IMultiLidContainerGroup{
    void Close();
    IMultiDocumentLinkedIdentifierContainter[] Containers{get;}
  }
}
