using System;
using System.IO;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;
using Xunit;

namespace StructuralParser.CSharp.Tests
{
	public class CSharpCodeGenTests
	{
		const string NL = "\r\n";

		static string RepositoryFile(string path)
		{
			DirectoryInfo directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
			while (directory != null && !Directory.Exists(Path.Combine(directory.FullName, "156_HelloWorld")))
				directory = directory.Parent;
			Assert.NotNull(directory);
			return Path.Combine(directory.FullName, path);
		}

		/// <summary>Same kind, name, visibility and modifiers, and the same parts and children in turn; ranges do not count.</summary>
		static void AssertSameElements(LanguageElement expected, LanguageElement actual)
		{
			Assert.NotNull(actual);
			Assert.Equal(expected.GetType(), actual.GetType());
			Assert.Equal(expected.Name, actual.Name);
			Expression expression = expected as Expression;
			if (expression != null)
				Assert.True(expression.IsIdenticalTo((Expression)actual), expected.Name + " differs");
			AccessSpecifiedElement declaration = expected as AccessSpecifiedElement;
			if (declaration != null)
			{
				AccessSpecifiedElement other = (AccessSpecifiedElement)actual;
				Assert.Equal(declaration.IsDefaultVisibility, other.IsDefaultVisibility);
				Assert.Equal(declaration.Visibility, other.Visibility);
				Assert.Equal(declaration.IsStatic, other.IsStatic);
			}
			AssertSameElements(expected.DetailNodes, actual.DetailNodes);
			AssertSameElements(expected.Nodes, actual.Nodes);
		}
		static void AssertSameElements(NodeList expected, NodeList actual)
		{
			Assert.Equal(expected.Count, actual.Count);
			for (int i = 0; i < expected.Count; i++)
				AssertSameElements((LanguageElement)expected[i], (LanguageElement)actual[i]);
		}

		static Method BuildAddMethod()
		{
			Method method = new Method("int", "Add");
			method.SetVisibility(MemberVisibility.Public);
			method.IsStatic = true;
			method.AddParameter(new Param("int", "a"));
			method.AddParameter(new Param("int", "b"));
			method.AddNode(new Return(new BinaryOperatorExpression(new ElementReferenceExpression("a"), BinaryOperatorType.Add, new ElementReferenceExpression("b"))));
			return method;
		}

		[Fact]
		public void Method_BuiltInTheModel_IsWrittenAsCSharpAndParsesBack()
		{
			Method method = BuildAddMethod();

			string code = new CSharpCodeGen().GenerateCode(method);

			Assert.Equal("public static int Add(int a, int b)" + NL + "{" + NL + "\treturn a + b;" + NL + "}", code);
			Class holder = (Class)((SourceFile)new CSharp30Parser().ParseString("class H {" + code + "}")).Nodes[0];
			AssertSameElements(method, (Method)holder.Nodes[0]);
		}

		[Fact]
		public void Class_BuiltInTheModel_IsWrittenWithItsMembersAndParsesBack()
		{
			Class point = new Class("Point");
			point.SetVisibility(MemberVisibility.Public);
			point.PrimaryAncestorType = new TypeReferenceExpression("Shape");
			InitializedVariable field = new InitializedVariable(null, "_x", new PrimitiveExpression("0"));
			field.SetMemberTypeReference(new TypeReferenceExpression("int"));
			field.SetVisibility(MemberVisibility.Private);
			point.AddNode(field);
			Property x = new Property("int", "X");
			x.SetVisibility(MemberVisibility.Public);
			x.IsAutoImplemented = true;
			x.AddNode(new Get());
			x.AddNode(new Set());
			point.AddNode(x);
			point.AddNode(BuildAddMethod());

			string code = new CSharpCodeGen().GenerateCode(point);

			Assert.Equal(
				"public class Point : Shape" + NL + "{" + NL +
				"\tprivate int _x = 0;" + NL +
				"\tpublic int X { get; set; }" + NL +
				"\tpublic static int Add(int a, int b)" + NL + "\t{" + NL + "\t\treturn a + b;" + NL + "\t}" + NL +
				"}", code);
			AssertSameElements(point, ((SourceFile)new CSharp30Parser().ParseString(code)).Nodes[0] as LanguageElement);
		}

		[Fact]
		public void Expression_BuiltInTheModel_IsWrittenByTheExpressionGeneratorAndParsesBack()
		{
			Expression expression = new BinaryOperatorExpression(
				new ParenthesizedExpression(new BinaryOperatorExpression(new ElementReferenceExpression("a"), BinaryOperatorType.Add, new PrimitiveExpression("1"))),
				BinaryOperatorType.Multiply,
				new MethodCallExpression(new MethodReferenceExpression(new ElementReferenceExpression("list"), "IndexOf"), new[] { new PrimitiveExpression("\"x\"") }));

			// As 108's language plug-in hands out the generator of an expression.
			string code = new CSharpExpressionCodeGen(new CSharpCodeGen()).GenerateCode(expression);

			Assert.Equal("(a + 1) * list.IndexOf(\"x\")", code);
			AssertSameElements(expression, new CSharp30Parser().ExpressionParser.Parse(new SourceStringReader(code)));
		}

		[Fact]
		public void Query_BuiltInTheModel_IsWrittenClauseByClause()
		{
			QueryExpression query = new QueryExpression();
			FromExpression from = new FromExpression();
			from.AddInExpression(new InExpression(new QueryIdent("c"), new ElementReferenceExpression("cs")));
			query.AddDetailNode(from);
			query.AddDetailNode(new WhereExpression(new RelationalOperation(new ElementReferenceExpression("c"), RelationalOperator.GreaterThan, new PrimitiveExpression("1"))));
			OrderByExpression orderBy = new OrderByExpression();
			orderBy.AddOrderings(new[] { new OrderingExpression(OrderingType.Descending, new ElementReferenceExpression("c")) });
			query.AddDetailNode(orderBy);
			SelectExpression select = new SelectExpression();
			select.AddReturnedExpression(new ElementReferenceExpression("c"));
			query.AddDetailNode(select);

			Assert.Equal("from c in cs where c > 1 orderby c descending select c", new CSharpCodeGen().GenerateCode(query));
		}

		[Fact]
		public void ParsedFile_IsWrittenAsCSharpThatParsesBackToTheSameElements()
		{
			string source =
				"using System;\nusing L = System.Collections.Generic.List<int>;\nnamespace N\n{\n" +
				"  [Serializable]\n  public abstract class C<T> : Base, IFoo where T : class, new()\n  {\n" +
				"    private int _x = 1, _y;\n    public const string Name = \"n\";\n    public int X { get; protected set; }\n" +
				"    public string this[int i] { get { return _n[i]; } }\n    public event EventHandler Changed;\n" +
				"    protected abstract void Run();\n    public C() : base(1) { }\n" +
				"    public static int Sum(int a, ref int b, params int[] rest)\n    {\n" +
				"      if (a > 0 && b != 0)\n        return a + b * 2;\n      else if (a < 0) { b++; }\n      else\n        b = -a;\n" +
				"      for (int i = 0, j = 1; i < 10; i++) { Foo(i, j); }\n      foreach (var item in rest) total += item;\n" +
				"      while (b-- > 0) continue;\n      do { a <<= 1; } while (a < 100);\n" +
				"      try { Do(); } catch (Exception e) when (e != null) { throw; } finally { Done(); }\n" +
				"      switch (a) { case 1: break; default: return 0; }\n      using (var s = Open()) lock (s) { s.Close(); }\n" +
				"      var list = new List<int>() { 1, 2 };\n      int[] values = new int[] { 1, 2 };\n      Func<int, int> f = x => x * 2;\n" +
				"      Action g = delegate { Console.WriteLine(typeof(T).Name); };\n" +
				"      return a is int ? (int)b : default(int) ?? (b as object).GetHashCode();\n    }\n  }\n" +
				"  public enum E : byte { A = 1, B }\n  public delegate void D<in T>(T value);\n}\n";
			SourceFile parsed = (SourceFile)new CSharp30Parser().ParseString(source);

			string code = new CSharpCodeGen().GenerateCode(parsed);

			AssertSameElements(parsed, new CSharp30Parser().ParseString(code));
		}

		[Fact]
		public void RepositoryFile_IsWrittenAsCSharpThatParsesBackToTheSameElements()
		{
			LanguageElement parsed = new CSharp30Parser().ParseFile(RepositoryFile("156_HelloWorld/src/TestClass.cs"));

			string code = new CSharpCodeGen().GenerateCode(parsed);

			LanguageElement again = new CSharp30Parser().ParseString(code);
			AssertSameElements(parsed.Nodes, again.Nodes);
		}

		[Fact]
		public void Options_ChangeTheLayoutTheFormatterGives()
		{
			CodeGenOptions options = new CodeGenOptions(ParserLanguageID.CSharp);
			options.LineBreaks.PlaceOpenBraceOnNewLineForMethods = false;
			options.Spacing.AroundOneCharOperators = false;
			options.IndentString = "    ";

			string code = new CSharpCodeGen(options).GenerateCode(BuildAddMethod());

			Assert.Equal("public static int Add(int a, int b) {" + NL + "    return a+b;" + NL + "}", code);
		}

		[Fact]
		public void GenerateCode_IndentsAsDeepAsTheElementStandsOrAfterThePrecedingWhiteSpace()
		{
			Class holder = new Class("H");
			Method method = BuildAddMethod();
			holder.AddNode(method);
			CSharpCodeGen codeGen = new CSharpCodeGen();

			Assert.Equal("\tpublic static int Add(int a, int b)" + NL + "\t{" + NL + "\t\treturn a + b;" + NL + "\t}", codeGen.GenerateCode(method, true));
			Assert.Equal("public static int Add(int a, int b)" + NL + "  {" + NL + "  \treturn a + b;" + NL + "  }", codeGen.GenerateCode(method, 2));
		}

		[Fact]
		public void LanguageUtils_CreatesTheCSharpParserAndGeneratorByExtensionOrLanguage()
		{
			LanguageUtils utils = LanguageUtils.Create(".cs");

			Assert.IsType<CSharp30Parser>(utils.CreateParser());
			Assert.IsType<CSharpCodeGen>(LanguageUtils.Create(ParserLanguageID.CSharp).CreateCodeGen());
			Assert.Null(LanguageUtils.Create(".unknown"));
		}

		[Fact]
		public void Generate_AnElementCSharpHasNot_Throws()
		{
			With with = new With();
			with.Expression = new ElementReferenceExpression("a");

			Assert.Throws<NotSupportedException>(() => new CSharpCodeGen().GenerateCode(with));
		}
	}
}
