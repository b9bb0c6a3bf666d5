/*
 * Records one code change as a CodeDifferenceType plus the element it concerns and, when there is
 * one, the element replacing it; the shorter constructors leave the element fields null, and all
 * three values are read-only after construction.
 */
namespace DevExpress.CodeRush.StructuralParser {
  public class CodeDifference {
    CodeDifferenceType _Difference;
    IElement _Element;
    IElement _NewElement;
    public CodeDifference(CodeDifferenceType difference, IElement element, IElement newElement) {
      _Difference = difference;
      _Element = element;
      _NewElement = newElement;
    }
    public CodeDifference(CodeDifferenceType difference, IElement element) {
      _Difference = difference;
      _Element = element;
    }
    public CodeDifference(CodeDifferenceType difference) {
      _Difference = difference;
    }
    public CodeDifferenceType Difference { get { return _Difference; } }
    public IElement Element { get { return _Element; } }
    public IElement NewElement { get { return _NewElement; } }
  }
}
