using System;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	/// <summary>
	/// Reads one C# expression or type reference with Roslyn's parser and builds its element,
	/// placed at the reader's start position.
	/// </summary>
	public class CSharpExpressionParser : ExpressionParserBase
	{
		public CSharpExpressionParser(ParserBase parser)
			: base(parser)
		{
		}

		public override Expression Parse(ISourceReader reader)
		{
			ExpressionSyntax syntax = SyntaxFactory.ParseExpression(CSharp30Parser.ReadText(reader));
			return CreateBuilder(reader).BuildExpression(syntax);
		}

		public override TypeReferenceExpression ParseTypeReferenceExpression(string expression)
		{
			return ParseTypeReferenceExpression(new SourceStringReader(expression));
		}

		public override TypeReferenceExpression ParseTypeReferenceExpression(ISourceReader reader)
		{
			TypeSyntax syntax = SyntaxFactory.ParseTypeName(CSharp30Parser.ReadText(reader));
			return CreateBuilder(reader).BuildType(syntax);
		}

		static CSharpTreeBuilder CreateBuilder(ISourceReader reader)
		{
			SourceStringReader stringReader = reader as SourceStringReader;
			if (stringReader == null)
				return new CSharpTreeBuilder(1, 1, null, null);
			return new CSharpTreeBuilder(stringReader.StartLine, stringReader.StartOffset, null, null);
		}
	}
}
