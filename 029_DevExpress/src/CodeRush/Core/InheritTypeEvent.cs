/*
 * A callback that takes a type declaration and a second declaration passed as its ancestor.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
  public delegate void InheritTypeEventHandler(TypeDeclaration type, TypeDeclaration ancestor);
}
