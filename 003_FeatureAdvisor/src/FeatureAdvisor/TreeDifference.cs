/*
 * Extends CodeDifference with X and Y coordinates and an Invalid flag, and prints all of them in
 * ToString.
 */
using DevExpress.CodeRush.StructuralParser;

namespace FeatureAdvisor {
  internal class TreeDifference: CodeDifference {
    public TreeDifference(CodeDifferenceType difference) : base(difference) { }
    public TreeDifference(CodeDifferenceType difference, IElement element) : base(difference, element) { }
    public TreeDifference(CodeDifferenceType difference, IElement element, IElement newElement) : base(difference, element, newElement) { }

    public int X { get; set; }
    public int Y { get; set; }
    public bool Invalid { get; set; }

    /// <summary>
    /// Produces the difference followed by the element, then ", " and the new element only when
    /// both exist. The "Invalid" prefix and coordinates are added after that, for example "Invalid
    /// &lt;diff&gt;: a, b (3,4)". When Invalid is false, the text starts with a space.
    /// </summary>
    public override string ToString() {
      string text = string.Format("{0}: {1}{2}{3}", Difference,
        Element == null ? string.Empty : Element.ToString(),
        Element == null || NewElement == null ? string.Empty : ", ",
        NewElement == null ? string.Empty : NewElement.ToString());
      text = string.Format("{0} {1} ({2},{3})", Invalid ? "Invalid" : string.Empty,
        text, X, Y);
      return text;
    }
  }
}
