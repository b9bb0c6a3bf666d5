/*
 * Kinds of text field; None comes first, so it is the zero default.
 */
namespace DevExpress.CodeRush.Core {
  public enum IntelliRushTextFieldType {
    None,
    CodeRush,
    VisualStudio,
    CodeRushExpanded
  }
}
