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

	/// <summary>A #define directive: Name is the symbol or macro it defines.</summary>
	[Serializable]
	public class DefineDirective : CompilerDirective
	{
		public DefineDirective()
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Directive; } }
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
	public class TextString : SupportElement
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
