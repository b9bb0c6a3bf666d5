using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// An element of a source tree, whichever model holds it: a full LanguageElement parsed from
	/// source, or a light element read from a cache or an assembly.
	/// </summary>
	public partial interface IElement
	{
		string Name { get; }
		/// <summary>The dotted name from the outermost named parent down to this element.</summary>
		string FullName { get; }
		string RootNamespaceFullName { get; }
		LanguageElementType ElementType { get; }
		int ImageIndex { get; }

		IElement Parent { get; }
		/// <summary>The direct children, as Accept hands them to a visitor.</summary>
		IElementCollection Children { get; }
		IEnumerable<IElement> AllChildren { get; }
		/// <summary>The children that are code (statements and nested elements), without details.</summary>
		IElementCollection CodeChildren { get; }
		IElement NextSibling { get; }
		IElement PreviousSibling { get; }
		IElement ParentMethodOrAccessor { get; }
		IElement ParentMethodOrPropertyOrEvent { get; }
		IProjectElement Project { get; }
		ISolutionElement Solution { get; }

		ISourceFileCollection Files { get; }
		ISourceFile FirstFile { get; }
		ITextRangeCollection Ranges { get; }
		TextRange FirstRange { get; }
		ITextRangeCollection NameRanges { get; }
		TextRange FirstNameRange { get; }

		bool CompletesPrevious { get; }
		bool InReferencedAssembly { get; }
		bool IsFakeNode { get; }
		bool IsMember { get; }
		bool IsNestedType { get; }
		bool IsTypeDeclaration { get; }

		/// <summary>Hands each direct child to the visitor, in order.</summary>
		void Accept(IElementVisitor visitor);
		IElement Clone();
		IElement Clone(ElementCloneOptions options);
		/// <summary>The first element named <paramref name="name"/> in this element's subtree, depth first.</summary>
		IElement FindChildByName(string name);
		/// <summary>The nearest ancestor of one of the given kinds.</summary>
		IElement GetParent(LanguageElementType type, params LanguageElementType[] types);
		bool IsParentedBy(IElement element);
		LanguageElement ToLanguageElement();
	}
}
