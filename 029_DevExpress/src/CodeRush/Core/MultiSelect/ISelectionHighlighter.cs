/*
 * Colors source ranges in a text view under caller-chosen indexes; Remove takes the same index.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.CodeRush.Core.MultiSelect {
  public interface ISelectionHighlighter {
    void Add(TextView textView, SourceRange highlightRange, Color highlightColor, int index);
    void Remove(int index);
  }
}
