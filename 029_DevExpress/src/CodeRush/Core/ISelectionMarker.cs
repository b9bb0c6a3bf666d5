/*
 * A marker that also records an anchor, so the anchor and the marker's position can bound a
 * selection.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
  public interface ISelectionMarker : IMarker {
    int AnchorColumn { get; }
    int AnchorLine { get; }
    int AnchorOffset { get; }
    bool HasAnchor { get; }
    bool HasSelection { get; }
  }
}
