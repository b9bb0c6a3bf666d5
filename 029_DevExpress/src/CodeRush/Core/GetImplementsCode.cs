/*
 * Declares a handler that returns code text for a member of an Interface, with a flag marking the
 * first implement.
 */
using DevExpress.CodeRush.StructuralParser;

#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate string GetImplementsCodeEventHandler(Interface element,
		Member member,
		bool isFirstImplement);

}
#pragma warning restore 1591
