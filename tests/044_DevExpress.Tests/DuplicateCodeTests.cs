using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using Xunit;

namespace StructuralParser.Tests
{
	public class DuplicateCodeTests
	{
		static BinaryOperatorExpression Operation(BinaryOperatorType binaryOperator)
		{
			return new BinaryOperatorExpression(new ElementReferenceExpression("a"), binaryOperator, new ElementReferenceExpression("b"));
		}

		[Fact]
		public void StrictMatching_OperationsWithOtherOperatorsAreNoDuplicates()
		{
			StrictDuplicateCodeBlockMatching matching = new StrictDuplicateCodeBlockMatching();
			Assert.True(matching.Match(Operation(BinaryOperatorType.Subtract), Operation(BinaryOperatorType.Subtract)).FullMatch);
			Assert.False(matching.Match(Operation(BinaryOperatorType.Add), Operation(BinaryOperatorType.Subtract)).FullMatch);
		}
	}
}
