using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;
using DevExpress.Refactor.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor.Core.Tests
{
	public class RefactorCoreTests
	{
		static Expression ParseExpression(string code)
		{
			return new CSharp30Parser().ExpressionParser.Parse(new SourceStringReader(code));
		}
		static PrimitiveExpression FindPrimitive(LanguageElement root, string value)
		{
			if (root is PrimitiveExpression primitive && primitive.Name == value)
				return primitive;
			foreach (LanguageElement child in root.Nodes.OfType<LanguageElement>().Concat(root.DetailNodes.OfType<LanguageElement>()))
			{
				PrimitiveExpression found = FindPrimitive(child, value);
				if (found != null)
					return found;
			}
			return null;
		}

		[Fact]
		public void ChainedOperators_SplitIntoTheirOperandsInSourceOrder()
		{
			ExpressionCollection parts = ExpressionHelper.GetAssociativeExpressionParts(ParseExpression("a + b * c + d"));
			Assert.Equal(3, parts.Count);
			Assert.Equal("a", parts[0].Name);
			Assert.Equal(BinaryOperatorType.Multiply, ((BinaryOperatorExpression)parts[1]).BinaryOperator);
			Assert.Equal("d", parts[2].Name);
			Assert.True(ExpressionHelper.IsAssociativeExpression(ParseExpression("a + b + c")));
			Assert.False(ExpressionHelper.IsAssociativeExpression(ParseExpression("a + b")));
		}

		[Fact]
		public void IntroduceConstant_IsOfferedForLiteralsThatAreNotConstantsAlready()
		{
			SourceFile file = (SourceFile)new CSharp30Parser().ParseString(
				"class C {\n const int Limit = 11;\n int count = 22;\n [DefaultValue(33)] int P { get; set; }\n void M(int x) { int y = x * 44; }\n}");
			Assert.False(ConstantsHelper.IsValidParentElement(FindPrimitive(file, "11")));
			Assert.True(ConstantsHelper.IsValidParentElement(FindPrimitive(file, "22")));
			Assert.False(ConstantsHelper.IsValidParentElement(FindPrimitive(file, "33")));
			Assert.True(ConstantsHelper.IsValidParentElement(FindPrimitive(file, "44")));
		}

		[Fact]
		public void ReferenceUse_IsFoundOnlyInNodesThatReadTheVariable()
		{
			SourceFile file = (SourceFile)new CSharp30Parser().ParseString(
				"class C {\n void M() { int a = 1; int b = 2; b = 3; F(a); }\n void F(int v) { }\n}");
			Method method = (Method)((LanguageElement)file.Nodes[0]).Nodes[0];
			// A read is matched to its declaration through the parser's resolver, which 133's plug-in
			// registers once the core is up.
			RefactoringTests.Editor.Start(() => new RallaTo.CSharpLanguage());
			ParserServices.RegisterSourceTreeResolver(new SourceTreeResolver());
			Assert.False(NearestElementDetection.AnalyzeElementReferenceUse(new System.Collections.ArrayList { method.Nodes[2] }, "a"));
			Assert.True(NearestElementDetection.AnalyzeElementReferenceUse(new System.Collections.ArrayList { method.Nodes[2], method.Nodes[3] }, "a"));
		}

		[Fact]
		public void RefactoringHistory_RanksTheRefactoringPickedBeforeFirst()
		{
			RefactoringProvider rename = new RefactoringProvider { ProviderName = "Rename" };
			RefactoringProvider inline = new RefactoringProvider { ProviderName = "Inline Temp" };
			RefactoringHistory history = RefactoringHistory.Instance;
			history.Clear();
			history.SortRefactorings(new RefactoringProviderBase[] { rename, inline });
			history.Track(inline);
			RefactoringProviderBase[] sorted = history.SortRefactorings(new RefactoringProviderBase[] { rename, inline });
			Assert.Equal(new[] { "Inline Temp", "Rename" }, sorted.Select(p => p.ProviderName).ToArray());
			history.Clear();
		}
	}
}
