/*
 * The handler must assign both out parameters, giving the insertion point and the code that adds
 * an ancestor to a type.
 */
using DevExpress.CodeRush.StructuralParser;

#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetTypeInheritanceArgsEventHandler(TypeDeclaration type, string ancestorName, out SourcePoint insertionPoint, out string code);
}
#pragma warning restore 1591
