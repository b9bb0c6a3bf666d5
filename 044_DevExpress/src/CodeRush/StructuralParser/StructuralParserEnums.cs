namespace DevExpress.CodeRush.StructuralParser {
	using System;

	enum ProjectedMemberType { Method, ReadOnlyProperty, ReadWriteProperty }

	/// <summary>
	/// Raised once for each reference found during a reference search.
	/// </summary>
	public delegate void ReferenceFoundEventHandler(object sender, IElement reference);

	enum RelativeSourceMode { Unknown, PreviousData, TemplatedParent, Self, FindAncestor }

	/// <summary>
	/// Flags: combine ResolveLocals and ResolveTypes with bitwise OR; None resolves neither.
	/// DeepReferencesOnly resolves only the elements below the scope, not the scope itself.
	/// </summary>
	[Flags]
	public enum ScopeReferencesFlags { None = 0, ResolveLocals = 1, ResolveTypes = 2, DeepReferencesOnly = 4, ResolvePartialDeclarations = 8 }

	public enum SearchScope { ThisDeclaration, AllPartialClasses }

	/// <summary>
	/// Navigation is 3, which equals Renaming | DeclarationChange, so a bit test for either of
	/// those also matches Navigation. Declaration asks for the declaring ranges, References for the
	/// usages; Word and SearchEngineSelectedWord say the searched name comes from the word at the
	/// caret or from the search engine's selection; All asks for every range kind.
	/// </summary>
	[Flags]
	public enum SearchTarget {
		None = 0, Renaming = 1, DeclarationChange = 2, Navigation = 3, References = 4, Declaration = 8,
		All = Navigation | References | Declaration, Word = 16, SearchEngineSelectedWord = 32,
		// members found in the descendants of the searched member's type; references in the active document only
		DescendantClasses = 64, CurrentDocument = 128,
		// the rename's ranges: the declarations with their references in the source
		ElementsAndSource = References | Declaration,
		// a member's implementations (its overrides), which an ordinary method has none of (106's method searcher)
		Implementations = 256,
		// the declarations of a markup element (a XAML tag's type), whose end tags are renamed with them;
		// an indexer named Item; a property's getter and setter
		ElementDeclarations = 512, Item = 1024, Get = 2048, Set = 4096,
		// the name 106's MVC searcher gives Renaming
		Rename = Renaming
	}

	/// <summary>
	/// Controls how a normalization rule walks the source tree: once, once in post-order recursion,
	/// or repeatedly. The code cleanup rules name their own walks: None (the source file alone), Postorder
	/// (children before their parent, the result in the element's place), LeavesOnly (each supported
	/// element changed in place), AllElements (every element) and Statement (the statements only).
	/// </summary>
	public enum SourceTreeEnumerationMode { SinglePass, SingleRecursivePostOrderPass, MultiRecursivePass, None, Postorder, LeavesOnly, AllElements, Statement, BranchesOnly }

	/// <summary>
	/// Backed by byte so the value stays one byte wide where it is stored.
	/// </summary>
	public enum TypeConversionMode : byte { ExplicitConversion, ImplicitConversion, ImplicitAndExplicitConversion, ImplicitOrExplicitConversion, None, Default, Normal, StrictOff, Widening, WideningReference, ReferenceAndUnboxing, MayResultInOverload }

	public enum TypeVariableState { UnFixed, Fixed }
}
