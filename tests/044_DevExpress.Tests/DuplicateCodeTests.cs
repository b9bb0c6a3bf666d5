using System.Linq;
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

		[Fact]
		public void SpatialRanges_StatementsWithOtherCodeBetweenStaySeparate()
		{
			Return first = new Return();
			first.SetRange(1, 1, 1, 10);
			Return second = new Return();
			second.SetRange(3, 1, 3, 10);
			SourceRange[] ranges = new DuplicateCodeVectorRangeCalculator().CalcSpatialRanges(new IElement[] { first, second },
				(top, bottom) => "return 1;\nCall();\nreturn 2;\n").ToArray();
			Assert.Equal(new[] { new SourceRange(1, 1, 2, 1), new SourceRange(3, 1, 4, 1) }, ranges);
		}

		static DuplicateCodeVector ReturnVector(ElementTypeDuplicateCodeSettings settings, int line)
		{
			Return node = new Return();
			node.SetRange(line, 1, line, 10);
			DuplicateCodeVector vector = settings.CreateVector();
			vector.AddNode(node);
			vector.SetValueByKey(LanguageElementType.BinaryOperatorExpression, 12);
			return vector;
		}

		[Fact]
		public void ContainsExpressions_HoldsOnlyWhenANodeIsAnExpression()
		{
			ElementTypeDuplicateCodeSettings settings = new ElementTypeDuplicateCodeSettings();
			settings.RelevantNodeTypes = new DefaultRelevantNodeTypes();
			DuplicateCodeVector vector = settings.CreateVector();
			vector.AddNode(new Return());
			Assert.False(vector.ContainsExpressions());
			vector.AddNode(Operation(BinaryOperatorType.Add));
			Assert.True(vector.ContainsExpressions());
		}

		[Fact]
		public void ZeroClusterDistance_GroupsEqualVectorsAboveFirstGroupSize()
		{
			ElementTypeDuplicateCodeSettings settings = new ElementTypeDuplicateCodeSettings();
			settings.RelevantNodeTypes = new DefaultRelevantNodeTypes();
			settings.ClusterDistance = 0;
			DuplicateCodeVector first = ReturnVector(settings, 1);
			DuplicateCodeVector second = ReturnVector(settings, 5);
			DuplicateCodeVectorList vectors = new DuplicateCodeVectorList();
			vectors.AddVector(first);
			vectors.AddVector(second);

			DuplicateCodeVectorList duplicates = vectors.GetDuplicateVectors(first, settings);

			Assert.NotNull(duplicates);
			Assert.Equal(new[] { first, second }, duplicates.Vectors);
		}
	}
}
