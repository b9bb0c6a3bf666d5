using System;
using System.IO;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeRush.StructuralParser.VB
{
	/// <summary>
	/// The Visual Basic parser of the language level of Visual Studio 2008 (VB 9). Roslyn's Visual
	/// Basic parser reads the text; VBElementBuilder builds the element model from its syntax tree.
	/// Errors in the text don't throw: Roslyn recovers and the model holds what it made of the text.
	/// </summary>
	public class VB90Parser : ParserBase
	{
		ParserVersion _VsVersion;

		public VB90Parser()
		{
			_VsVersion = ParserVersion.VisualStudio2008;
		}

		/// <summary>The IDE release whose language level the parser reads (set by the language extensions).</summary>
		public ParserVersion VsVersion
		{
			get { return _VsVersion; }
			set { _VsVersion = value; }
		}

		public override string Language { get { return "Basic"; } }
		public override bool SupportsFileExtension(string fileExtension)
		{
			return string.Equals((fileExtension ?? string.Empty).TrimStart('.'), "vb", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>Roslyn's language level for the IDE release: VB 9 for 2008, then the release's own.</summary>
		public virtual LanguageVersion LanguageVersion
		{
			get { return GetLanguageVersion(_VsVersion); }
		}
		protected static LanguageVersion GetLanguageVersion(ParserVersion version)
		{
			switch (version)
			{
				case ParserVersion.VisualStudio2008:
					return LanguageVersion.VisualBasic9;
				case ParserVersion.Dev10:
					return LanguageVersion.VisualBasic10;
				case ParserVersion.Dev11:
					return LanguageVersion.VisualBasic11;
				case ParserVersion.Dev12:
					return LanguageVersion.VisualBasic12;
				case ParserVersion.Dev14:
					return LanguageVersion.VisualBasic14;
				case ParserVersion.Dev15:
					return LanguageVersion.VisualBasic15_5;
				case ParserVersion.Dev16:
					return LanguageVersion.VisualBasic16;
				default:
					return LanguageVersion.VisualBasic16_9;
			}
		}
		protected VisualBasicParseOptions ParseOptions
		{
			get { return new VisualBasicParseOptions(LanguageVersion); }
		}

		protected override LanguageElement DoParse(ParserContext parserContext, ISourceReader reader)
		{
			string text = ReadText(reader ?? parserContext.SourceReader);
			int startLine = 1, startOffset = 1;
			SourceStringReader stringReader = (reader ?? parserContext.SourceReader) as SourceStringReader;
			if (stringReader != null)
			{
				startLine = stringReader.StartLine;
				startOffset = stringReader.StartOffset;
			}
			CompilationUnitSyntax root = (CompilationUnitSyntax)VisualBasicSyntaxTree.ParseText(text, ParseOptions).GetRoot();
			LanguageElement target = Context ?? parserContext.SourceFile;
			SourceFile file = parserContext.SourceFile;
			if (file != null && parserContext.Document != null)
				file.SetDocument(parserContext.Document);
			if (TextStrings == null && file != null)
				TextStrings = file.TextStrings = new TextStringCollection();
			if (CompilerDirectiveContext == null && file != null)
			{
				if (file.CompilerDirectiveRootNode == null)
				{
					file.CompilerDirectiveRootNode = new CompilerDirective();
					file.CompilerDirectiveRootNode.SetParent(file);
				}
				CompilerDirectiveContext = file.CompilerDirectiveRootNode;
			}
			VBElementBuilder builder = new VBElementBuilder(startLine, startOffset);
			builder.RegionContext = RegionContext;
			builder.DirectiveRoot = CompilerDirectiveContext;
			builder.TextStrings = TextStrings;
			builder.Errors = parserContext.Errors;
			builder.Comments = parserContext.Comments;
			builder.BuildCompilationUnit(target, root, parserContext.SourceFile);
			return target;
		}
		public override ExpressionParserBase CreateExpressionParser()
		{
			return new VBExpressionParser(this);
		}
		internal static string ReadText(ISourceReader reader)
		{
			TextReader textReader = reader as TextReader;
			return textReader == null ? string.Empty : textReader.ReadToEnd();
		}
	}

	/// <summary>
	/// The Visual Basic parser of Visual Studio 2010 and later: VB 10 at least, else the level of
	/// the release that VsVersion names (callers set it from ParserServices.GetParserVersion).
	/// </summary>
	public class VB10Parser : VB90Parser
	{
		public VB10Parser()
		{
			VsVersion = ParserVersion.VisualStudio2010;
		}

		public override LanguageVersion LanguageVersion
		{
			get
			{
				LanguageVersion version = base.LanguageVersion;
				return version < LanguageVersion.VisualBasic10 ? LanguageVersion.VisualBasic10 : version;
			}
		}
	}
}
