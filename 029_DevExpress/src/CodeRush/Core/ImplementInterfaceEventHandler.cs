/*
 * A callback that takes a TypeDeclaration and an Interface element as its two arguments.
 */
using DevExpress.CodeRush.StructuralParser;
namespace DevExpress.CodeRush.Core{
  public delegate void ImplementInterfaceEventHandler(TypeDeclaration type, Interface newInterface);
}
