using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using Xunit;

namespace StructuralParser.Tests
{
	public class RedundantParensCheckTests
	{
		static ParenthesizedExpression RightParens(string op)
		{
			// a op (b op c)
			ParenthesizedExpression parens = new ParenthesizedExpression(new BinaryOperatorExpression(new ElementReferenceExpression("b"), op, new ElementReferenceExpression("c")));
			new BinaryOperatorExpression(new ElementReferenceExpression("a"), op, parens);
			return parens;
		}

		[Fact]
		public void ParensOfARightOperand_GoOnlyWhereTheOperatorIsAssociative()
		{
			RedundantParensCheck check = new RedundantParensCheck();
			Assert.False(check.IsAvailable(RightParens("%")));
			Assert.True(check.IsAvailable(RightParens("&&")));
		}
	}
}
