using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A compiler directive (#if, #define, #include ...). A file's directives hang as nodes under
	/// one root CompilerDirective (SourceFile.CompilerDirectiveRootNode); Name is what the directive
	/// names.
	/// </summary>
	[Serializable]
	public class CompilerDirective : PreprocessorDirective
	{
		public CompilerDirective()
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.PreprocessorDirective; } }
	}

	/// <summary>
	/// A #define directive: Name is the symbol or macro it defines, Params the parameters of a
	/// function-like macro (null for none, empty for "()"), Expression the replacement text, if any.
	/// </summary>
	[Serializable]
	public class DefineDirective : CompilerDirective
	{
		public DefineDirective()
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Directive; } }
		public ParamsStringCollection Params { get; set; }
		public string Expression { get; set; }
	}

	/// <summary>A #undef directive: Symbol (also its Name) is the symbol it undefines.</summary>
	[Serializable]
	public class UndefDirective : CompilerDirective
	{
		public UndefDirective()
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Directive; } }
		public string Symbol { get { return Name; } set { Name = value; } }
	}

	/// <summary>
	/// A #if directive: Expression is its condition as written, ExpressionValue whether the code
	/// of its branch is compiled.
	/// </summary>
	[Serializable]
	public class IfDirective : CompilerDirective
	{
		public IfDirective()
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.IfDirective; } }
		public string Expression { get; set; }
		public bool ExpressionValue { get; set; }
	}

	/// <summary>
	/// A #elif directive: Expression is its condition as written, ExpressionValue whether the code
	/// of its branch is compiled (false where an earlier branch was taken).
	/// </summary>
	[Serializable]
	public class ElifDirective : CompilerDirective
	{
		public ElifDirective()
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ElifDirective; } }
		public string Expression { get; set; }
		public bool ExpressionValue { get; set; }
	}

	/// <summary>A #else directive.</summary>
	[Serializable]
	public class ElseDirective : CompilerDirective
	{
		public ElseDirective()
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ElseDirective; } }
	}

	/// <summary>A #endif directive.</summary>
	[Serializable]
	public class EndIfDirective : CompilerDirective
	{
		public EndIfDirective()
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.EndIfDirective; } }
	}

	/// <summary>A #pragma directive: Text is what follows "#pragma" (such as "warning disable 1591").</summary>
	[Serializable]
	public class PragmaDirective : CompilerDirective
	{
		public PragmaDirective()
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.PragmaDirective; } }
		public string Text { get; set; }
	}

	/// <summary>A #error directive: Expression is its message.</summary>
	[Serializable]
	public class ErrorDirective : CompilerDirective
	{
		public ErrorDirective()
		{
		}

		public string Expression { get; set; }
	}

	/// <summary>A #warning directive: Text is its message.</summary>
	[Serializable]
	public class WarningDirective : CompilerDirective
	{
		public WarningDirective()
		{
		}

		public string Text { get; set; }
	}

	/// <summary>A #line directive: the line number it sets (0 for #line default or hidden) and the file name, if any.</summary>
	[Serializable]
	public class LineDirective : CompilerDirective
	{
		public LineDirective()
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.LineNoDirective; } }
		public int LineNumber { get; set; }
		public string FileName { get; set; }
	}

	/// <summary>A list of compiler directives, in order.</summary>
	[Serializable]
	public class CompilerDirectiveCollection : LanguageElementCollection
	{
		public new CompilerDirective this[int index]
		{
			get { return (CompilerDirective)base[index]; }
			set { base[index] = value; }
		}
	}

	/// <summary>A list of #region directives.</summary>
	[Serializable]
	public class RegionDirectiveCollection : LanguageElementCollection
	{
		public int Add(RegionDirective region)
		{
			return base.Add(region);
		}
		public bool Contains(RegionDirective region)
		{
			return base.Contains(region);
		}
		public void Remove(RegionDirective region)
		{
			base.Remove(region);
		}
		public new RegionDirective this[int index]
		{
			get { return (RegionDirective)base[index]; }
			set { base[index] = value; }
		}
	}

	/// <summary>A string literal of the source, as the parser collects it in SourceFile.TextStrings.</summary>
	[Serializable]
	public partial class TextString : SupportElement
	{
		public TextString()
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.String; } }
	}

	/// <summary>The characters that end a line.</summary>
	public enum LineTerminator
	{
		CarriageReturnLineFeed,
		LineFeed,
		CarriageReturn
	}
}
