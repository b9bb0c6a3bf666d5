using System;
using System.IO;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	/// <summary>
	/// The C# parser. Roslyn's C# parser reads the text; CSharpTreeBuilder then builds the element
	/// model from its syntax tree. Roslyn reads past errors, so a text with errors gives the
	/// elements that could be read and nothing throws.
	/// </summary>
	public class CSharp30Parser : ParserBase
	{
		static readonly CSharpParseOptions _Options = new CSharpParseOptions(LanguageVersion.Latest, DocumentationMode.Parse);

		public override string Language { get { return "CSharp"; } }

		public override bool SupportsFileExtension(string fileExtension)
		{
			if (string.IsNullOrEmpty(fileExtension))
				return false;
			return string.Compare(fileExtension.TrimStart('.'), "cs", StringComparison.OrdinalIgnoreCase) == 0;
		}

		/// <summary>
		/// Parses the reader's text into the context: a file (or a namespace or type) receives
		/// the declarations, any other element (a method, a statement) the statements.
		/// </summary>
		protected override LanguageElement DoParse(ParserContext parserContext, ISourceReader reader)
		{
			LanguageElement context = parserContext.Context;
			if (context == null)
				return null;
			string text = ReadText(reader);
			SourceFile file = context as SourceFile ?? parserContext.SourceFile;
			if (file != null && parserContext.Document != null)
				file.SetDocument(parserContext.Document);
			CSharpTreeBuilder builder = CreateBuilder(file, reader);
			builder.Errors = parserContext.Errors;
			builder.Comments = parserContext.Comments;
			if (context is SourceFile || context is Namespace || context is TypeDeclaration)
			{
				SyntaxTree tree = CSharpSyntaxTree.ParseText(text, _Options);
				builder.BuildFile(context, (CompilationUnitSyntax)tree.GetRoot(), tree);
			}
			else
			{
				CompilationUnitSyntax unit = ParseAsStatements(text);
				builder.BuildStatements(context, unit);
			}
			return context;
		}

		/// <summary>The statements of a code fragment, each without a parent.</summary>
		public override NodeList ParseStatements(string code)
		{
			CompilationUnitSyntax unit = ParseAsStatements(code ?? string.Empty);
			Block holder = new Block();
			new CSharpTreeBuilder(1, 1, null, null).BuildStatements(holder, unit);
			NodeList result = new NodeList(holder.Nodes);
			holder.RemoveAllNodes();
			return result;
		}

		public override ExpressionParserBase CreateExpressionParser()
		{
			return new CSharpExpressionParser(this);
		}

		/// <summary>A fragment of statements reads as the top-level statements of a file.</summary>
		static CompilationUnitSyntax ParseAsStatements(string code)
		{
			return (CompilationUnitSyntax)CSharpSyntaxTree.ParseText(code, _Options).GetRoot();
		}

		CSharpTreeBuilder CreateBuilder(SourceFile file, ISourceReader reader)
		{
			int startLine = 1;
			int startOffset = 1;
			SourceStringReader stringReader = reader as SourceStringReader;
			if (stringReader != null)
			{
				startLine = stringReader.StartLine;
				startOffset = stringReader.StartOffset;
			}
			RegionDirective regions = RegionContext as RegionDirective;
			if (regions == null && file != null)
			{
				regions = new RegionDirective();
				regions.SetParent(file);
				file.RegionRootNode = regions;
			}
			CompilerDirective directives = CompilerDirectiveContext as CompilerDirective;
			if (directives == null && file != null)
			{
				directives = new CompilerDirective();
				directives.SetParent(file);
				file.CompilerDirectiveRootNode = directives;
			}
			CompilerDirectiveContext = directives;
			TextStringCollection strings = TextStrings;
			if (strings == null && file != null)
			{
				strings = new TextStringCollection();
				file.TextStrings = strings;
			}
			TextStrings = strings;
			RegionContext = regions;
			return new CSharpTreeBuilder(startLine, startOffset, regions, strings) { DirectiveRoot = directives };
		}

		internal static string ReadText(ISourceReader reader)
		{
			TextReader textReader = reader as TextReader;
			return textReader == null ? string.Empty : textReader.ReadToEnd();
		}
	}
}
