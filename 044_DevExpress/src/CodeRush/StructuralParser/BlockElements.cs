using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// What LanguageElement.GetFullBlockRange adds around an element's own range. The element's own
	/// parts (its attributes, modifiers, braces, missing braces and the layout of its structure)
	/// always lie inside its range; the flags naming them ask for nothing more.
	/// </summary>
	[Flags]
	public enum BlockElements
	{
		None = 0,
		/// <summary>The comments and XML doc comments written just before the element.</summary>
		Documentation = 0x01,
		/// <summary>A region that wraps the element and none of its code siblings.</summary>
		Regions = 0x02,
		/// <summary>Comments that follow the element's end on its last line.</summary>
		RightMost = 0x04,
		Missing = 0x08,
		BraceFormat = 0x10,
		Structure = 0x20,
		/// <summary>The using directives inside the element (a file or namespace) stay in its range, as they always do.</summary>
		KeepUsings = 0x40,
		/// <summary>The comments written just before the element: Documentation.</summary>
		IncludeLeadingComments = Documentation,
		/// <summary>The attribute sections before the element; they lie in its range already.</summary>
		IncludeLeadingAttributes = 0x80,
		/// <summary>The preprocessor directives standing just before the element among its siblings.</summary>
		IncludeLeadingDirectives = 0x100,
		/// <summary>The whole member: its own range with the comments on its last line.</summary>
		FullMethod = RightMost | Missing | BraceFormat | Structure,
		/// <summary>Everything: the documentation, a wrapping region and the comments on the last line.</summary>
		All = Documentation | Regions | FullMethod,
		/// <summary>The XML doc comment and comments just before the element: Documentation.</summary>
		XmlDocumentation = Documentation,
		/// <summary>The attribute sections before the element: IncludeLeadingAttributes.</summary>
		Attributes = IncludeLeadingAttributes,
		/// <summary>The attribute sections before the element, as create backing store names them: IncludeLeadingAttributes.</summary>
		AttributeSections = IncludeLeadingAttributes,
		/// <summary>The XML doc comment before the element, as create backing store names it: Documentation.</summary>
		DocComment = Documentation,
		/// <summary>The comments before the element, as create auto-implemented property names them: Documentation.</summary>
		Comments = Documentation,
		/// <summary>The blank lines after the element, so none stays where it is cut out: TrailingBlankLines.</summary>
		Whitespace = TrailingBlankLines,
		/// <summary>The element's modifiers; they lie in its range already.</summary>
		Modifiers = 0x200,
		/// <summary>The element's body; it lies in its range already.</summary>
		Implementation = 0x400,
		/// <summary>The blank lines just before the element, which a cut range (GetFullBlockCutRange) takes too.</summary>
		LeadingBlankLines = 0x800,
		/// <summary>The blank lines just after the element, which a cut range (GetFullBlockCutRange) takes too.</summary>
		TrailingBlankLines = 0x1000,
		/// <summary>The comments written just before the element, as remove unused member names them: Documentation.</summary>
		LeadingComments = Documentation,
		/// <summary>The element's own code, its modifiers and body; they lie in its range already.</summary>
		Content = Modifiers | Implementation,
		/// <summary>Everything around the element, as the References window's preview names it: All.</summary>
		IncludeAll = All,
		/// <summary>The element's child nodes, as add to interface names them; they lie in its range already: Implementation.</summary>
		Nodes = Implementation,
		/// <summary>The XML doc comment and comments before the element, as the member icons' menu names them: Documentation.</summary>
		DocComments = Documentation,
		/// <summary>The element's body from its start, as the member icons' menu names it; it lies in its range already.</summary>
		BodyFromPoint = Implementation,
		/// <summary>The element's body, as decompose parameters names it; it lies in its range already: Implementation.</summary>
		Body = Implementation,
		/// <summary>The parts of a member from its header to its trailer, as move method names them; they lie in its range already.</summary>
		HeaderBegin = Modifiers,
		StatementsBegin = Implementation,
		StatementsEnd = Implementation,
		TrailerEnd = Implementation,
		/// <summary>The comments after the element on its last line, as move method names them: RightMost.</summary>
		TrailingComment = RightMost,
		Postcomment = RightMost,
		/// <summary>The blank lines after the element, so no gap stays where it is cut out, as move method names them: TrailingBlankLines.</summary>
		SourceGap = TrailingBlankLines,
		/// <summary>The formatting tokens of the element's layout (its spaces and line breaks), as inline method names them; they lie in its range already: Structure.</summary>
		Tokens = Structure,
		/// <summary>The whole member with its documentation and the comments on its last line, as property to method names it.</summary>
		EntireBlock = Documentation | FullMethod,
		/// <summary>What stands around a member for it, as method to property names it: its documentation, a wrapping
		/// region, the comments on its last line, its attribute sections and the directives before it.</summary>
		AllSupportElements = All | IncludeLeadingAttributes | IncludeLeadingDirectives,
		/// <summary>The element's body, as method to property names it; it lies in its range already: Implementation.</summary>
		BlockCode = Implementation,
	}
}
