namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class AccessSpecifiedElement
	{
		/// <summary>
		/// The index of the element's visibility icon in the source model image strip (the strip's
		/// order as the member icons' visibility menu gives it: public 109, protected internal 36,
		/// internal 28, protected 35, private 33); -1 for a visibility with no icon.
		/// </summary>
		public int GetVisibilityImageIndex()
		{
			switch (Visibility)
			{
				case MemberVisibility.Public:
					return 109;
				case MemberVisibility.ProtectedInternal:
				case MemberVisibility.ProtectedFriend:
				case MemberVisibility.FamilyOrAssembly:
					return 36;
				case MemberVisibility.Internal:
				case MemberVisibility.Friend:
				case MemberVisibility.Assembly:
					return 28;
				case MemberVisibility.Protected:
				case MemberVisibility.Family:
					return 35;
				case MemberVisibility.Private:
					return 33;
				default:
					return -1;
			}
		}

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

		/// <summary>
		/// True where the code can't give the element a visibility of its own: explicit interface members, the
		/// members of an interface, enum items, destructors, static constructors and what is declared
		/// outside a type or namespace (locals).
		/// </summary>
		public bool VisibilityIsFixed
		{
			get
			{
				if (IsExplicitInterfaceMember || this is EnumElement || ElementType == LanguageElementType.Destructor)
					return true;
				Method method = this as Method;
				if (method != null && method.IsConstructor && IsStatic)
					return true;
				LanguageElement parent = Parent;
				return parent is Interface || !(parent is TypeDeclaration || parent is Namespace || parent is SourceFile);
			}
		}

		/// <summary>The range of the Overloads keyword (Visual Basic), set by the parser; empty without it.</summary>
		public SourceRange OverloadsRange { get; set; }
		/// <summary>The range of the sealed / NotOverridable / NotInheritable keyword, set by the parser; empty without it.</summary>
		public SourceRange SealedRange { get; set; }
		/// <summary>The range of the virtual, override or abstract keyword (Overridable, Overrides, MustOverride), set by the parser; empty without it.</summary>
		public SourceRange VirtualOverrideAbstractRange { get; set; }
	}
}
