using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.VB;
using DevExpress.ZenmeRix.Common;
using Xunit;

namespace StructuralParser.Tests
{
	public class VBParserTests
	{
		const string Source =
			"Imports System.Text\r\n" +                              // 1
			"Namespace Shop\r\n" +                                   // 2
			"    ' Sums the prices\r\n" +                            // 3
			"    Public Class Cart\r\n" +                            // 4
			"        Private total As Integer\r\n" +                 // 5
			"#Region \"Sums\"\r\n" +                                 // 6
			"        Public Function Sum(ByVal count As Integer) As Integer\r\n" + // 7
			"            For i As Integer = 1 To count\r\n" +        // 8
			"                total = total + i * 2\r\n" +            // 9
			"            Next\r\n" +                                 // 10
			"            Return total\r\n" +                         // 11
			"        End Function\r\n" +                             // 12
			"#End Region\r\n" +                                      // 13
			"    End Class\r\n" +                                    // 14
			"End Namespace\r\n";                                     // 15

		static SourceFile Parse(ParserBase parser, string text)
		{
			SourceFile file = new SourceFile("/src/Cart.vb");
			ParserContext context = new ParserContext();
			context.SourceFile = file;
			using (SourceStringReader reader = new SourceStringReader(text))
				parser.Parse(context, reader);
			return file;
		}

		[Fact]
		public void Module_ParsesIntoTheModelWithRanges()
		{
			VB10Parser parser = new VB10Parser();
			parser.VsVersion = ParserServices.GetParserVersion(VisualStudioVersion.Dev14);
			SourceFile file = Parse(parser, Source);

			NamespaceReference imports = (NamespaceReference)file.Nodes[0];
			Assert.Equal("System.Text", imports.Name);
			Assert.Equal(new SourceRange(1, 1, 1, 20), imports.Range);

			Namespace shop = (Namespace)file.Nodes[1];
			Assert.Equal(new SourceRange(2, 1, 15, 14), shop.Range);
			Assert.Equal(new SourceRange(2, 11, 2, 15), shop.NameRange);
			Comment comment = (Comment)shop.Nodes[0];
			Assert.Equal(" Sums the prices", comment.Name);
			Class cart = (Class)shop.Nodes[1];
			Assert.Equal("Shop.Cart", cart.FullName);
			Assert.Equal(MemberVisibility.Public, cart.Visibility);
			Assert.Equal(new SourceRange(4, 5, 14, 14), cart.Range);

			Variable total = (Variable)cart.Nodes[0];
			Assert.Equal("Integer", total.MemberType);
			Assert.True(total.IsField);

			Method sum = (Method)cart.Nodes[1];
			Assert.Same(cart, sum.Parent);
			Assert.Equal(new SourceRange(7, 9, 12, 21), sum.Range);
			Assert.Equal(new SourceRange(7, 25, 7, 28), sum.NameRange);
			Assert.Equal("Integer", sum.MemberType);
			Param count = sum.GetParameter(0);
			Assert.Equal("count", count.Name);
			Assert.Equal(new SourceRange(7, 29, 7, 51), count.Range);

			VBFor loop = (VBFor)sum.Nodes[0];
			Assert.Equal(new SourceRange(8, 13, 10, 17), loop.Range);
			Assert.Equal("i", ((InitializedVariable)loop.ImplicitVariable).Name);
			Assert.Equal("count", loop.ToExpression.Name);
			Assignment assignment = (Assignment)loop.Nodes[0];
			Assert.Same(loop, assignment.Parent);
			Assert.Equal(new SourceRange(9, 17, 9, 38), assignment.Range);
			// total + i * 2: the product binds first.
			BinaryOperatorExpression add = (BinaryOperatorExpression)assignment.Expression;
			Assert.Equal(BinaryOperatorType.Add, add.BinaryOperator);
			Assert.Equal(new SourceRange(9, 25, 9, 38), add.Range);
			BinaryOperatorExpression product = (BinaryOperatorExpression)add.RightSide;
			Assert.Equal(BinaryOperatorType.Multiply, product.BinaryOperator);
			Assert.Equal(2, ((PrimitiveExpression)product.RightSide).PrimitiveValue);
			Assert.Same(add, product.Parent);
			Assert.IsType<Return>(sum.Nodes[1]);

			RegionDirective region = (RegionDirective)file.RegionRootNode.Nodes[0];
			Assert.Equal("Sums", region.Name);
			Assert.Equal(new SourceRange(6, 1, 13, 12), region.Range);
		}

		[Fact]
		public void Method_GeneratedAsVisualBasic_ParsesBack()
		{
			Method twice = new Method("Integer", "Twice");
			twice.MethodType = MethodTypeEnum.Function;
			twice.SetVisibility(MemberVisibility.Public);
			twice.Parameters.Add(new Param("Integer", "x"));
			If check = new If(new RelationalOperation(new ElementReferenceExpression("x"), RelationalOperator.LessThan, new PrimitiveExpression("0")));
			check.AddNode(new Return(new PrimitiveExpression("0")));
			twice.AddNode(check);
			twice.AddNode(new Else());
			twice.AddNode(new Return(new BinaryOperatorExpression(new ElementReferenceExpression("x"), BinaryOperatorType.Multiply, new PrimitiveExpression("2"))));

			string code = new VBCodeGen().GenerateCode(twice);

			Assert.Equal(
				"Public Function Twice(ByVal x As Integer) As Integer\r\n" +
				"\tIf x < 0 Then\r\n" +
				"\t\tReturn 0\r\n" +
				"\tElse\r\n" +
				"\tEnd If\r\n" +
				"\tReturn x * 2\r\n" +
				"End Function", code);
			SourceFile file = Parse(new VB90Parser(), "Module M\r\n" + code + "\r\nEnd Module\r\n");
			Method parsed = (Method)((Module)file.Nodes[0]).Nodes[0];
			Assert.Equal("Twice", parsed.Name);
			Assert.Equal(MemberVisibility.Public, parsed.Visibility);
			Assert.Equal("Integer", parsed.MemberType);
			Assert.Equal("x", parsed.GetParameter(0).Name);
			Assert.IsType<If>(parsed.Nodes[0]);
			Assert.IsType<Else>(parsed.Nodes[1]);
			Return result = (Return)parsed.Nodes[2];
			Assert.Equal(BinaryOperatorType.Multiply, ((BinaryOperatorExpression)result.Expression).BinaryOperator);
			Assert.Equal(new SourceRange(7, 2, 7, 14), result.Range);
		}

		[Fact]
		public void TextWithErrors_KeepsWhatItCanAndLinksTheDocComment()
		{
			SourceFile file = Parse(new VB10Parser(), "''' <summary>A cart</summary>\r\nPublic Class Cart\r\n    Sub Add(\r\n    End Sub\r\n    Try\r\n");

			XmlDocComment doc = (XmlDocComment)file.Nodes[0];
			Assert.Equal("<summary>A cart</summary>", doc.Name);
			Class cart = (Class)file.Nodes[1];
			Assert.Same(doc, cart.DocComment);
			Assert.Same(cart, doc.TargetNode);
			Assert.Equal(new SourceRange(1, 1, 1, 30), doc.Range);
			Method add = (Method)cart.Nodes[0];
			Assert.Equal("Add", add.Name);
			Assert.Equal(0, add.ParameterCount);
			Assert.Equal(new SourceRange(3, 5, 4, 12), add.Range);
		}

		[Fact]
		public void Lambda_IsSingleLineForVB9AndABlockForLaterLevels()
		{
			SourceFile file = Parse(new VB10Parser(), "Module M\r\nSub S()\r\nDim twice = Function(x As Integer)\r\nReturn x * 2\r\nEnd Function\r\nEnd Sub\r\nEnd Module\r\n");
			ImplicitVariable twice = Assert.IsType<ImplicitVariable>(Assert.IsType<Method>(Assert.IsType<Module>(file.Nodes[0]).Nodes[0]).Nodes[0]);
			LambdaExpression lambda = Assert.IsAssignableFrom<LambdaExpression>(twice.Expression);
			Assert.IsType<Return>(lambda.Nodes[0]);

			Assert.Equal("Function(ByVal x As Integer)\r\n\tReturn x * 2\r\nEnd Function", new VBCodeGen().GenerateCode(lambda));
			Assert.Equal("Function(ByVal x As Integer) x * 2", new VB90CodeGen().GenerateCode(lambda));
		}

		[Fact]
		public void Expression_ParsesAtTheReadersStart()
		{
			ExpressionParserBase parser = new VB10Parser().ExpressionParser;

			RelationalOperation test = (RelationalOperation)parser.Parse(new SourceStringReader("items.Count(1) >= 2", 3, 5));

			Assert.Equal(RelationalOperator.GreaterOrEqual, test.RelationalOperator);
			Assert.Equal(new SourceRange(3, 5, 3, 24), test.Range);
			MethodCallExpression call = (MethodCallExpression)test.LeftSide;
			Assert.Equal("Count", call.Qualifier.Name);
			Assert.Equal("items", ((MethodReferenceExpression)call.Qualifier).Qualifier.Name);
			Assert.Equal(new SourceRange(3, 5, 3, 19), call.Range);
			Assert.Equal("List", parser.ParseTypeReferenceExpression("List(Of String)").Name);
		}

		[Fact]
		public void ErrorHandler_KeepsItsStatementsAndWritesThemBack()
		{
			string method = "Sub Scan(ByVal s As String)\r\n\tOn Error GoTo Failed\r\n\tFor Each c As Char In s\r\n\tNext\r\nFailed:\r\n\tResume Next\r\nEnd Sub";
			SourceFile file = Parse(new VB10Parser(), "Module M\r\n" + method + "\r\nEnd Module\r\n");
			Method scan = (Method)((Module)file.Nodes[0]).Nodes[0];

			Assert.Equal("On Error GoTo Failed", ((ExpressionStatement)scan.Nodes[0]).Name);
			VBForEach loop = (VBForEach)scan.Nodes[1];
			Assert.Equal("c", loop.Initializer.Name);
			Assert.Equal("Failed", ((Label)scan.Nodes[2]).Name);
			Assert.True(((Resume)scan.Nodes[3]).IsNext);
			Assert.Equal(method, new VBCodeGen().GenerateCode(scan).Replace("\tFailed:", "Failed:"));
		}

		[Fact]
		public void LanguageLevel_FollowsTheReleaseFromVB10On()
		{
			VB10Parser parser = new VB10Parser();
			Assert.Equal(Microsoft.CodeAnalysis.VisualBasic.LanguageVersion.VisualBasic9, new VB90Parser().LanguageVersion);
			parser.VsVersion = ParserVersion.VisualStudio2008;
			Assert.Equal(Microsoft.CodeAnalysis.VisualBasic.LanguageVersion.VisualBasic10, parser.LanguageVersion);
			parser.VsVersion = ParserServices.GetParserVersion(VisualStudioVersion.Dev12);
			Assert.Equal(Microsoft.CodeAnalysis.VisualBasic.LanguageVersion.VisualBasic12, parser.LanguageVersion);
		}
	}
}
