/*
 * Pairs a duplicate code item with a code string; both properties are freely settable.
 */
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;

namespace DuplicateCodeApp {
  public class DuplicateCodeItemTag {
    public string Code { get; set; }
    public DuplicateCodeItem DuplicateCodeItem { get; set; }
  }
}
