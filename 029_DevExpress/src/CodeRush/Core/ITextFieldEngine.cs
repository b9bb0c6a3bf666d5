/*
 * Creates a text field over a start and end point of a document, and builds the adornment that
 * draws a field between two edit points, active or not.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;

namespace DevExpress.CodeRush.Core {
  public interface ITextFieldEngine {
    TextDocumentAdornment GetDocumentFieldAdornment(EditPoint start, EditPoint end, bool isActive);
    TextField CreateNewTextField(TextDocument textDocument, SourcePoint start, SourcePoint end, bool clearField, string description);
  }
}
