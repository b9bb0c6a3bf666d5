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
				"End Function\r\n", code);
			SourceFile file = Parse(new VB90Parser(), "Module M\r\n" + code + "End Module\r\n");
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
			VB10Parser parser = new VB10Parser();
			SourceFile file = Parse(parser, "''' <summary>A cart</summary>\r\nPublic Class Cart\r\n    Sub Add(\r\n    End Sub\r\n    Try\r\n");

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
			Assert.Equal(4, parser.ParseErrors.Count);
			Error error = parser.ParseErrors[2];
			Assert.Equal(3, error.Line);
			Assert.Equal(13, error.Col);
			Assert.Equal("')' expected.", error.Message);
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
			Assert.Equal(method + "\r\n", new VBCodeGen().GenerateCode(scan).Replace("\tFailed:", "Failed:"));
		}

		#region Compiler directives and documentation comments
		[Fact]
		public void CompilerDirectives_AreCollectedWithTheirRangesAndBranches()
		{
			SourceFile file = Parse(new VB10Parser(),
				"#Const DEBUG = False\r\n" +         // 1
				"#Const LEVEL = 2\r\n" +             // 2
				"Module M\r\n" +                     // 3
				"#Region \"Fields\"\r\n" +           // 4
				"#If DEBUG Then\r\n" +               // 5
				"    Dim a As Integer\r\n" +         // 6
				"#ElseIf LEVEL > 1 Then\r\n" +       // 7
				"    Dim b As Integer\r\n" +         // 8
				"#Else\r\n" +                        // 9
				"    Dim c As Integer\r\n" +         // 10
				"#End If\r\n" +                      // 11
				"#End Region\r\n" +                  // 12
				"End Module\r\n");

			CompilerDirectiveCollection directives = file.CompilerDirectives;
			Assert.Equal(6, directives.Count);
			DefineDirective debug = Assert.IsType<DefineDirective>(directives[0]);
			Assert.Equal("DEBUG", debug.Name);
			Assert.Equal(new SourceRange(1, 1, 1, 21), debug.Range);
			Assert.Equal(new SourceRange(1, 8, 1, 13), debug.NameRange);
			Assert.Equal("LEVEL", Assert.IsType<DefineDirective>(directives[1]).Name);
			IfDirective ifDirective = Assert.IsType<IfDirective>(directives[2]);
			Assert.Equal("DEBUG", ifDirective.Expression);
			Assert.False(ifDirective.ExpressionValue);
			Assert.Equal(new SourceRange(5, 1, 5, 15), ifDirective.Range);
			ElifDirective elseIf = Assert.IsType<ElifDirective>(directives[3]);
			Assert.Equal("LEVEL > 1", elseIf.Expression);
			Assert.True(elseIf.ExpressionValue);
			Assert.Equal(new SourceRange(7, 1, 7, 23), elseIf.Range);
			Assert.Equal(new SourceRange(9, 1, 9, 6), Assert.IsType<ElseDirective>(directives[4]).Range);
			Assert.Equal(new SourceRange(11, 1, 11, 8), Assert.IsType<EndIfDirective>(directives[5]).Range);
			Assert.Same(file, file.CompilerDirectiveRootNode.Parent);

			RegionDirective region = Assert.IsType<RegionDirective>(file.RegionRootNode.Nodes[0]);
			Assert.Equal("Fields", region.Name);
			Assert.Equal(new SourceRange(4, 1, 12, 12), region.Range);
			// Only the taken branch's field is in the model.
			Module module = (Module)file.Nodes[0];
			Assert.Single(module.Nodes);
			Assert.Equal("b", ((Variable)module.Nodes[0]).Name);
		}

		[Fact]
		public void IfDirectives_AreTakenUnderTheCompiledConstantsAndOnlyOnceAChain()
		{
			SourceFile file = Parse(new VB90Parser(),
				"#If False Then\r\n" +
				"#Const TRACE = True\r\n" +
				"#End If\r\n" +
				"#If TRACE Then\r\n" +
				"#ElseIf True Then\r\n" +
				"#ElseIf 1 = 1 Then\r\n" +
				"#End If\r\n");

			CompilerDirectiveCollection directives = file.CompilerDirectives;
			Assert.Equal(6, directives.Count);
			Assert.False(((IfDirective)directives[0]).ExpressionValue);
			// TRACE is set only in code that isn't compiled; the first empty branch that holds is taken.
			Assert.False(((IfDirective)directives[2]).ExpressionValue);
			Assert.True(((ElifDirective)directives[3]).ExpressionValue);
			Assert.False(((ElifDirective)directives[4]).ExpressionValue);
		}

		[Fact]
		public void OtherDirectives_KeepTheirLineAndText()
		{
			SourceFile file = Parse(new VB10Parser(), "#ExternalSource(\"Page.aspx\", 30)\r\n#End ExternalSource\r\n#Disable Warning BC42024\r\n");

			LineDirective line = Assert.IsType<LineDirective>(file.CompilerDirectives[0]);
			Assert.Equal(30, line.LineNumber);
			Assert.Equal("Page.aspx", line.FileName);
			Assert.Equal(new SourceRange(1, 1, 1, 33), line.Range);
			Assert.Equal(0, Assert.IsType<LineDirective>(file.CompilerDirectives[1]).LineNumber);
			PragmaDirective pragma = Assert.IsType<PragmaDirective>(file.CompilerDirectives[2]);
			Assert.Equal("Disable Warning BC42024", pragma.Text);
			Assert.Equal(new SourceRange(3, 1, 3, 25), pragma.Range);
		}

		[Fact]
		public void DocComment_GetsItsXmlElementsWithRanges()
		{
			ParserServices.RegisterXmlDocParser(new DevExpress.CodeRush.StructuralParser.Xml.NewXmlParser());
			try
			{
				SourceFile file = Parse(new VB10Parser(),
					"Module M\r\n" +
					"    ''' <summary>Adds.</summary>\r\n" +
					"    ''' <param name=\"a\">The first.</param>\r\n" +
					"    Function Add(a As Integer) As Integer\r\n" +
					"        Return a\r\n" +
					"    End Function\r\n" +
					"End Module\r\n");

				Method add = (Method)((Module)file.Nodes[0]).Nodes[1];
				XmlDocComment comment = add.DocComment;
				Assert.Same(add.Parent, comment.Parent);
				Assert.Equal(new SourceRange(2, 5, 3, 43), comment.Range);
				XmlElement summary = null, param = null;
				foreach (object node in comment.Nodes)
				{
					XmlElement element = node as XmlElement;
					if (element != null && element.Name == "summary")
						summary = element;
					else if (element != null && element.Name == "param")
						param = element;
				}
				Assert.NotNull(summary);
				Assert.Equal(new SourceRange(2, 9, 2, 33), summary.Range);
				Assert.NotNull(param);
				Assert.Equal("a", param.GetValue("name"));
				Assert.Equal(new SourceRange(3, 9, 3, 43), param.Range);
			}
			finally
			{
				ParserServices.UnregisterXmlDocParser();
			}
		}
		#endregion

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
