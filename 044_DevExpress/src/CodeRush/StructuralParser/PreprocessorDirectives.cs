using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A C++ #ifdef directive: Expression is the symbol it tests.</summary>
	[Serializable]
	public class IfDefDirective : CompilerDirective
	{
		public IfDefDirective()
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.IfDirective; } }
		public string Expression { get; set; }
	}

	/// <summary>A C++ #ifndef directive: Expression is the symbol it tests.</summary>
	[Serializable]
	public class IfnDefDirective : CompilerDirective
	{
		public IfnDefDirective()
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.IfDirective; } }
		public string Expression { get; set; }
	}

	/// <summary>
	/// A C++ #include directive: Name is the file it includes, IsSystemFile whether it is written
	/// in angle brackets (#include &lt;vector&gt;) rather than quotes.
	/// </summary>
	[Serializable]
	public class IncludeDirective : CompilerDirective
	{
		public IncludeDirective()
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Directive; } }
		public bool IsSystemFile { get; set; }
	}

	/// <summary>
	/// A directive that sets an option for the whole file; like an include, it stands before the
	/// file's namespace references.
	/// </summary>
	[Serializable]
	public class OptionDirective : CompilerDirective
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.Directive; } }
	}

	/// <summary>A C++ #import directive: Name is the type library it imports.</summary>
	[Serializable]
	public class ImportDirective : CompilerDirective
	{
		public ImportDirective()
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Directive; } }
	}

	/// <summary>The directive that closes a region (#endregion, #pragma endregion): Comment is the text after it.</summary>
	[Serializable]
	public class EndRegionDirective : PreprocessorDirective
	{
		string _Comment = string.Empty;

		public EndRegionDirective()
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.EndRegionDirective; } }
		public string Comment { get { return _Comment; } set { _Comment = value ?? string.Empty; } }
	}
}
