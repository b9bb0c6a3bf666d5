using Microsoft.CodeAnalysis.VisualBasic;

namespace DevExpress.CodeRush.StructuralParser.VB
{
	/// <summary>
	/// Reads one Visual Basic expression or type reference with Roslyn's parser and builds its
	/// element, placed at the reader's start position.
	/// </summary>
	public class VBExpressionParser : ExpressionParserBase
	{
		public VBExpressionParser(ParserBase parser)
			: base(parser)
		{
		}

		public override Expression Parse(ISourceReader reader)
		{
			return CreateBuilder(reader).BuildExpression(SyntaxFactory.ParseExpression(VB90Parser.ReadText(reader)));
		}

		public override TypeReferenceExpression ParseTypeReferenceExpression(string expression)
		{
			return ParseTypeReferenceExpression(new SourceStringReader(expression));
		}
		public override TypeReferenceExpression ParseTypeReferenceExpression(ISourceReader reader)
		{
			return CreateBuilder(reader).BuildType(SyntaxFactory.ParseTypeName(VB90Parser.ReadText(reader)));
		}

		static VBElementBuilder CreateBuilder(ISourceReader reader)
		{
			SourceStringReader stringReader = reader as SourceStringReader;
			return stringReader == null ? new VBElementBuilder(1, 1) : new VBElementBuilder(stringReader.StartLine, stringReader.StartOffset);
		}
	}
}
