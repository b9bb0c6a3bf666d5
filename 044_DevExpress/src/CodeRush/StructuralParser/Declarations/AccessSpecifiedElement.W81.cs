namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class AccessSpecifiedElement
	{
		MemberVisibility[] _ValidVisibilities;

		/// <summary>
		/// The visibilities the element may be given where it stands (set by a parser where its
		/// language says otherwise, as for a C++/CLI nested type): none when its visibility is
		/// fixed; public and internal for a type outside any type; public, internal and private in
		/// a structure; else public, protected internal, internal, protected and private.
		/// </summary>
		public MemberVisibility[] ValidVisibilities
		{
			get
			{
				if (_ValidVisibilities != null)
					return _ValidVisibilities;
				if (VisibilityIsFixed)
					return new MemberVisibility[0];
				LanguageElement parent = Parent;
				if (IsTypeDeclaration && !(parent is TypeDeclaration))
					return new[] { MemberVisibility.Public, MemberVisibility.Internal };
				if (parent != null && parent.ElementType == LanguageElementType.Struct)
					return new[] { MemberVisibility.Public, MemberVisibility.Internal, MemberVisibility.Private };
				return new[] { MemberVisibility.Public, MemberVisibility.ProtectedInternal, MemberVisibility.Internal, MemberVisibility.Protected, MemberVisibility.Private };
			}
			set { _ValidVisibilities = value; }
		}

		/// <summary>
		/// Writes the code in the element's place in its document, formatted when asked; the
		/// operation names the change (the undo unit the caller's refactoring opens).
		/// </summary>
		public void ReplaceWith(string code, string operation, bool format)
		{
			IDocument document = Document;
			if (document == null)
				return;
			SourceRange newRange = document.SetText(Range, code);
			if (format)
				document.Format(newRange);
		}
	}
}
