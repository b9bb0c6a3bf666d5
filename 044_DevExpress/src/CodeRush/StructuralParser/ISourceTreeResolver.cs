using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Finds the declarations that names and references in a source tree stand for, looking in
	/// the enclosing scopes, the files of the solution and the referenced assemblies.
	/// </summary>
	public partial interface ISourceTreeResolver
	{
		/// <summary>Brackets a run of lookups that may share cached results.</summary>
		void BeginResolve();
		void EndResolve();

		/// <summary>The declaration an element (a reference, a namespace, a type name) stands for, or null.</summary>
		IElement GetDeclaration(IElement element);
		IElement FindFirstElementDeclaration(IElement element);
		IElementCollection FindAllElementDeclarations(IElement element);
		/// <summary>The declaration of a local (variable, parameter) named <paramref name="name"/>, seen from <paramref name="start"/>.</summary>
		IElement FindLocalDeclaration(IElement start, string name);
		/// <summary>The declarations a dotted name stands for, seen from <paramref name="start"/>.</summary>
		ArrayList Resolve(IElement start, string fullName);
		IElement ResolveFirst(IElement start, string fullName);
		IElement ResolveType(IElement start, string typeName);
		/// <summary>The types a name stands for, seen from <paramref name="start"/>; only the first found when <paramref name="breakOnFirstFound"/>.</summary>
		IElementCollection ResolveTypes(IElement start, string typeName, bool breakOnFirstFound);
		/// <summary>The member among <paramref name="members"/> whose signature matches <paramref name="member"/>, or null.</summary>
		IElement FindMatchingMember(IElementCollection members, IMemberElement member);
		/// <summary>The type of an element: a type for itself, the declared type of a variable or member.</summary>
		IElement ResolveElementType(IElement element);
		bool IsTypeReference(IElement type, IElement start);
	}
}
