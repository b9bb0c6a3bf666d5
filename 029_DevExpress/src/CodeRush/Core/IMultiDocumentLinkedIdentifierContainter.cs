/*
 * A container of linked ranges given as FileSourceRange values, so one container can span several
 * files. Add and AddRange register ranges, optionally with a LinkType, a Propagation, a
 * propagation group name and an undo flag. AddNavField and AddNavFields take only a link type.
 * Lists can be stepped forward and back, and links can be broken, enabled or disabled by file path
 * and range.
 */
using DevExpress.CodeRush.StructuralParser;
namespace DevExpress.CodeRush.Core{
  public interface IMultiDocumentLinkedIdentifierContainter{
    /// <summary>
    /// The shorter Add overloads omit type, propagation, group and undo choice, so the
    /// implementation supplies them.
    /// </summary>
    void Add(FileSourceRange range);
    void Add(FileSourceRange range, LinkType type, Propagation propagation);
    void Add(FileSourceRange range, LinkType type, Propagation propagation, string propagationGroup);
    void Add(FileSourceRange range, LinkType type, Propagation propagation, string propagationGroup, bool undoable);
    void AddNavField(FileSourceRange range, LinkType type);
    void AddRange(FileSourceRangeCollection collection);
    void AddRange(FileSourceRangeCollection collection, LinkType type, Propagation propagation);
    void AddNavFields(FileSourceRangeCollection collection, LinkType type);
    ILinkedIdentifierList GetPreviousList(ILinkedIdentifierList list);
    ILinkedIdentifierList GetNextList(ILinkedIdentifierList list);
    /// <summary>
    /// Returns the links registered under the propagationGroup string that was passed to Add.
    /// </summary>
    ILinkedIdentifierInfo[] GetLinksInGroup(string propagationGroup);
    void BreakAllLinks();
    void BreakLink(ILinkedIdentifier link,int linkIndex);
    void EnableLink(string filePath, SourceRange range);
    void DisableLink(string filePath, SourceRange range);
	  event MultiDocumentLidContainerCommittedEventHandler ContainterCommit;
  }
}
