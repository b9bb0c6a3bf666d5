/*
 * Declares a handler that returns a full name string for an IElement.
 */
using DevExpress.CodeRush.StructuralParser;

#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate string GetElementFullNameEventHandler(IElement element);
}
#pragma warning restore 1591
