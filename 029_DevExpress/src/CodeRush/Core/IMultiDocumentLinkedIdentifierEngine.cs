/*
 * The engine behind multi-document links. NewContainer makes a container, and
 * OpenMultiLidContainerGroup and CloseMultiLidContainerGroup bracket a group of containers.
 * FindLinkRanges and BreakAllLinksInRange look up or clear links by file path and range.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;
using System.ComponentModel;
namespace DevExpress.CodeRush.Core{
  public interface IMultiDocumentLinkedIdentifierEngine{
    IMultiDocumentLinkedIdentifierContainter NewContainer();
    IMultiLidContainerGroup OpenMultiLidContainerGroup();
    void CloseMultiLidContainerGroup();
    [EditorBrowsable(EditorBrowsableState.Never)]
    void AddMultiLink(ITextBuffer buffer, SourceRange range, string text);
    ILinkedIdentifierInfo[] FindLinkRanges(string filePath, SourceRange range);
    /// <summary>
    /// Clears all linked identifier instances in the source range.
    /// </summary>
    void BreakAllLinksInRange(string filePath, SourceRange range);
    /// <summary>
    /// The LinkedIdentifierFindOptions overload lets the caller decide, for example, whether links
    /// that only intersect the range are included.
    /// </summary>
    void BreakAllLinksInRange(string filePath, SourceRange range, LinkedIdentifierFindOptions options);
  }
}
