using System;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CSharp;
using MethodCall = DevExpress.CodeRush.StructuralParser.MethodCall;
using Xunit;

// The doc comment test registers the XML doc parser, which every parse in this assembly reads, and the
// resolver tests register the host's services in ParserServices, shared by the whole process: the test
// classes run one after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StructuralParser.CSharp.Tests
{
	public class CSharpParserTests
	{
		static string RepositoryFile(string path)
		{
			DirectoryInfo directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
			while (directory != null && !Directory.Exists(Path.Combine(directory.FullName, "156_HelloWorld")))
				directory = directory.Parent;
			Assert.NotNull(directory);
			return Path.Combine(directory.FullName, path);
		}

		static T Find<T>(LanguageElement parent, string name) where T : LanguageElement
		{
			foreach (object node in parent.Nodes)
			{
				T element = node as T;
				if (element != null && element.Name == name)
					return element;
			}
			return null;
		}

		// 156's TestClass.cs: namespace HelloWorld > class TestClass > TinyMethod1 { if (query < 0) return 42; return 42; }
		[Fact]
		public void ParseFile_BuildsNamespacesTypesMembersStatementsAndExpressions()
		{
			SourceFile file = (SourceFile)new CSharp30Parser().ParseFile(RepositoryFile("156_HelloWorld/src/TestClass.cs"));

			NamespaceReference system = Find<NamespaceReference>(file, "System");
			Assert.Equal(new SourceRange(1, 1, 1, 14), system.Range);
			Namespace helloWorld = Find<Namespace>(file, "HelloWorld");
			Assert.Equal(new SourceRange(2, 11, 2, 21), helloWorld.NameRange);
			Class testClass = Find<Class>(helloWorld, "TestClass");
			Assert.Equal(MemberVisibility.Public, testClass.Visibility);
			Assert.Equal("HelloWorld.TestClass", testClass.FullName);

			Method tiny = Find<Method>(testClass, "TinyMethod1");
			Assert.Same(testClass, tiny.Parent);
			Assert.Equal(new SourceRange(8, 3, 11, 4), tiny.Range);
			Assert.Equal(new SourceRange(8, 14, 8, 25), tiny.NameRange);
			Assert.Equal("int", tiny.MemberType);
			Param query = tiny.GetParameter(0);
			Assert.Equal("query", query.Name);
			Assert.Same(tiny, query.Parent);
			Assert.Contains("Returns 42", tiny.DocComment.Name);

			If check = Assert.IsType<If>(tiny.Nodes[0]);
			Assert.Same(tiny, check.Parent);
			Assert.Equal(new SourceRange(9, 4, 9, 29), check.Range);
			RelationalOperation condition = Assert.IsType<RelationalOperation>(check.Condition);
			Assert.Same(check, condition.Parent);
			Assert.Equal(RelationalOperator.LessThan, condition.RelationalOperator);
			Assert.Equal(new SourceRange(9, 8, 9, 17), condition.Range);
			ElementReferenceExpression left = Assert.IsType<ElementReferenceExpression>(condition.LeftSide);
			Assert.Equal("query", left.Name);
			Assert.Same(condition, left.Parent);
			Return inner = Assert.IsType<Return>(check.Nodes[0]);
			Assert.Equal("42", inner.Expression.Name);
			Assert.IsType<Return>(tiny.Nodes[1]);

			// else if / else follow the if as its siblings.
			Method ifMethod = Find<Method>(testClass, "IfMethod1");
			Assert.IsType<If>(ifMethod.Nodes[0]);
			Assert.IsType<ElseIf>(ifMethod.Nodes[1]);
			Else last = Assert.IsType<Else>(ifMethod.Nodes[2]);
			Assert.Same(ifMethod.Nodes[1], last.ParentIf);
		}

		[Fact]
		public void UsingDirectives_AreListedByTheFile_AliasesApart()
		{
			SourceFile file = (SourceFile)new CSharp30Parser().ParseString(
				"using System;\nusing IO = System.IO;\nnamespace N {\n  using System.Text;\n  class A { }\n}\n");

			Assert.Equal(new[] { "System", "System.Text" }, file.UsingList.Keys.Cast<string>().ToArray());
			Assert.Equal("System.IO", file.AliasList["IO"]);
		}

		[Fact]
		public void ParseString_WithSyntaxErrors_KeepsTheMembersBeforeTheError()
		{
			LanguageElement file = new CSharp30Parser().ParseString(
				"namespace N {\n class A {\n  int count;\n  void Reset() { count = 0; }\n  void Broken( { int z = ; }\n");

			Class a = Find<Class>(Find<Namespace>(file, "N"), "A");
			Assert.IsType<Variable>(Find<Variable>(a, "count"));
			Method reset = Find<Method>(a, "Reset");
			Assignment assignment = Assert.IsType<Assignment>(reset.Nodes[0]);
			Assert.Equal("count", assignment.LeftSide.Name);
		}

		[Fact]
		public void CommentsRegionsAndStrings_AreCollected()
		{
			CSharp30Parser parser = new CSharp30Parser();
			SourceFile file = (SourceFile)parser.ParseString(
				"class C {\n#region Fields\n  // the name\n  string name = \"x\";\n#endregion\n}\n");

			Class c = Find<Class>(file, "C");
			Comment comment = Assert.IsType<Comment>(c.Nodes[0]);
			Assert.Equal(" the name", comment.Name);
			Assert.Equal(new SourceRange(3, 3, 3, 14), comment.Range);
			Assert.IsType<InitializedVariable>(c.Nodes[1]);
			RegionDirective region = Assert.IsType<RegionDirective>(file.RegionRootNode.Nodes[0]);
			Assert.Equal("Fields", region.Name);
			Assert.Equal(new SourceRange(2, 1, 5, 11), region.Range);
			Assert.Equal("x", ((PrimitiveExpression)file.TextStrings[0]).PrimitiveValue);
		}

		[Fact]
		public void SyntaxErrorsAndComments_AreReportedInTheContext()
		{
			CSharp30Parser parser = new CSharp30Parser();
			ParserContext context = new ParserContext();
			context.SourceFile = new SourceFile(string.Empty);
			using (SourceStringReader reader = new SourceStringReader("class C {\n  /* fields */\n  int a = ;\n  // done\n}\n"))
				parser.Parse(context, reader);

			Error error = Assert.Single(parser.ParseErrors);
			Assert.Equal(3, error.Line);
			Assert.Equal(11, error.Col);
			Assert.Contains("Invalid expression term ';'", error.Message);
			Assert.Equal(2, context.Comments.Count);
			Assert.Equal(" fields ", context.Comments[0].Name);
			Assert.Equal(new SourceRange(2, 3, 2, 15), context.Comments[0].Range);
			Assert.Equal(" done", context.Comments[1].Name);
		}

		#region Compiler directives and documentation comments
		[Fact]
		public void CompilerDirectives_AreCollectedWithTheirRangesAndBranches()
		{
			SourceFile file = (SourceFile)new CSharp30Parser().ParseString(
				"#define TRACE\n#undef DEBUG\nclass C {\n#region Members\n#if DEBUG\n  int a;\n#elif TRACE\n  int b;\n#else\n  int c;\n#endif\n#endregion\n}\n");

			CompilerDirectiveCollection directives = file.CompilerDirectives;
			Assert.Equal(6, directives.Count);
			DefineDirective define = Assert.IsType<DefineDirective>(directives[0]);
			Assert.Equal("TRACE", define.Name);
			Assert.Equal(new SourceRange(1, 1, 1, 14), define.Range);
			Assert.Equal(new SourceRange(1, 9, 1, 14), define.NameRange);
			UndefDirective undef = Assert.IsType<UndefDirective>(directives[1]);
			Assert.Equal("DEBUG", undef.Symbol);
			Assert.Equal(new SourceRange(2, 1, 2, 13), undef.Range);
			IfDirective ifDirective = Assert.IsType<IfDirective>(directives[2]);
			Assert.Equal("DEBUG", ifDirective.Expression);
			Assert.False(ifDirective.ExpressionValue);
			Assert.Equal(new SourceRange(5, 1, 5, 10), ifDirective.Range);
			ElifDirective elif = Assert.IsType<ElifDirective>(directives[3]);
			Assert.True(elif.ExpressionValue);
			Assert.Equal(new SourceRange(7, 1, 7, 12), elif.Range);
			Assert.Equal(new SourceRange(9, 1, 9, 6), Assert.IsType<ElseDirective>(directives[4]).Range);
			Assert.Equal(new SourceRange(11, 1, 11, 7), Assert.IsType<EndIfDirective>(directives[5]).Range);
			Assert.Same(file, file.CompilerDirectiveRootNode.Parent);

			RegionDirective region = Assert.IsType<RegionDirective>(file.RegionRootNode.Nodes[0]);
			Assert.Equal(new SourceRange(4, 1, 12, 11), region.Range);
			// Only the taken branch's field is in the model.
			Class c = Find<Class>(file, "C");
			Assert.Null(Find<Variable>(c, "a"));
			Assert.NotNull(Find<Variable>(c, "b"));
			Assert.Null(Find<Variable>(c, "c"));
		}

		[Fact]
		public void DocComment_GetsItsXmlElementsWithRanges()
		{
			ParserServices.RegisterXmlDocParser(new DevExpress.CodeRush.StructuralParser.Xml.NewXmlParser());
			try
			{
				SourceFile file = (SourceFile)new CSharp30Parser().ParseString(
					"class C {\n  /// <summary>Adds.</summary>\n  /// <param name=\"a\">The first.</param>\n  int Add(int a) { return a; }\n}\n");

				Method add = Find<Method>(Find<Class>(file, "C"), "Add");
				XmlDocComment comment = add.DocComment;
				Assert.NotNull(comment);
				Assert.Same(add.Parent, comment.Parent);
				Assert.Equal(new SourceRange(2, 3, 3, 41), comment.Range);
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
				Assert.Equal(new SourceRange(2, 7, 2, 31), summary.Range);
				Assert.NotNull(param);
				Assert.Equal("a", param.GetValue("name"));
				Assert.Equal(new SourceRange(3, 7, 3, 41), param.Range);
			}
			finally
			{
				ParserServices.UnregisterXmlDocParser();
			}
		}
		#endregion

		[Fact]
		public void ParseStatements_ReadsAFragment()
		{
			NodeList statements = new CSharp30Parser().ParseStatements("int a = 1;\nFoo(a);\nfor (int i = 0; i < a; i++) a += i;");

			Assert.Equal(3, statements.Count);
			InitializedVariable a = Assert.IsType<InitializedVariable>(statements[0]);
			Assert.Null(a.Parent);
			Assert.Equal("int", a.MemberType);
			MethodCall call = Assert.IsType<MethodCall>(statements[1]);
			Assert.Equal("Foo", call.Name);
			For loop = Assert.IsType<For>(statements[2]);
			Assert.IsType<Assignment>(loop.Nodes[0]);
		}

		[Fact]
		public void ExpressionParser_ReadsAnExpressionWhereItStands()
		{
			ExpressionParserBase parser = new CSharp30Parser().ExpressionParser;

			// the text starts on line 5 at offset 10 of its document
			Expression sum = parser.Parse(new SourceStringReader("items.Count + Size(1)", 5, 10));
			BinaryOperatorExpression add = Assert.IsType<BinaryOperatorExpression>(sum);
			Assert.Equal(BinaryOperatorType.Add, add.BinaryOperator);
			Assert.Equal(new SourceRange(5, 10, 5, 31), add.Range);
			QualifiedElementReference count = Assert.IsType<QualifiedElementReference>(add.LeftSide);
			Assert.Equal(new SourceRange(5, 16, 5, 21), count.NameRange);
			Assert.Equal("items", count.Qualifier.Name);
			MethodCallExpression call = Assert.IsType<MethodCallExpression>(add.RightSide);
			Assert.Equal("Size", call.Name);
			Assert.Same(call, call.Arguments[0].Parent);

			TypeReferenceExpression type = parser.ParseTypeReferenceExpression("System.Collections.Generic.List<int>");
			Assert.Equal("List", type.Name);
			Assert.Equal("int", type.TypeArguments[0].Name);
			Assert.Equal("Generic", type.Qualifier.Name);
		}

		[Theory]
		[InlineData("153_TestNamespace/src/GreetingProvider.cs")]
		[InlineData("153_TestNamespace/src/NestingHost.cs")]
		[InlineData("153_TestNamespace/src/StringPrinter.cs")]
		[InlineData("156_HelloWorld/src/TestClass.cs")]
		[InlineData("157_TestNameSpace/src/TestClass.cs")]
		public void SampleSources_AreReadIntoTheModel(string path)
		{
			string fullPath = RepositoryFile(path);
			SourceFile file = (SourceFile)new CSharp30Parser().ParseFile(fullPath);

			int types = 0;
			string[] lines = File.ReadAllLines(fullPath);
			foreach (IElement element in new ElementEnumerable(file, typeof(LanguageElement), true))
			{
				LanguageElement node = (LanguageElement)element;
				if (node is TypeDeclaration)
				{
					types++;
					// The name range holds the type's name in the text.
					string line = lines[node.NameRange.Start.Line - 1];
					Assert.Equal(node.Name, line.Substring(node.NameRange.Start.Offset - 1, node.Name.Length));
				}
				// The later variables of a declaration (int i = 0, j = 0;) share the type written before the first.
				BaseVariable variable = node.Parent as BaseVariable;
				if (node is TypeReferenceExpression && variable != null && variable.PreviousVariable != null)
					continue;
				if (node != file && !(node is Comment))
					Assert.True(node.Parent.Range.Contains(node.Range) || node.Parent is SourceFile, node.ElementType + " " + node.Name + " " + node.Range + " in " + node.Parent.ElementType + " " + node.Parent.Name + " " + node.Parent.Range);
			}
			Assert.True(types > 0);
		}

		// The resolver asks the IDE's source model, language and profiling services, which the host hands in;
		// here each hands out the active solution and answers every other call with the default value.
		class Host<T> : RealProxy
		{
			readonly SolutionElement _Solution;
			Host(SolutionElement solution) : base(typeof(T)) { _Solution = solution; }
			public static T Make(SolutionElement solution) { return (T)new Host<T>(solution).GetTransparentProxy(); }
			public override IMessage Invoke(IMessage msg)
			{
				IMethodCallMessage call = (IMethodCallMessage)msg;
				Type type = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
				object result = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
				if (call.MethodName == "get_ActiveSolution")
					result = _Solution;
				return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
		}

		[Fact]
		public void FieldReference_ResolvesToTheFieldDeclaration()
		{
			SourceFile file = new SourceFile("/src/a.cs");
			ParserContext context = new ParserContext();
			context.SourceFile = file;
			using (SourceStringReader reader = new SourceStringReader(
				"namespace Shop { class Cart { int total; void Reset() { total = 1; missing = 2; } } }"))
				new CSharp30Parser().Parse(context, reader);
			Method reset = Find<Method>(Find<Class>(Find<Namespace>(file, "Shop"), "Cart"), "Reset");
			Expression reference = ((Assignment)reset.Nodes[0]).LeftSide;
			Expression missing = ((Assignment)reset.Nodes[1]).LeftSide;

			SolutionElement solution = new SolutionElement("Shop");
			ProjectElement project = new ProjectElement("Shop", "/src/Shop.csproj");
			project.AddSourceFile(file);
			solution.AddProject(project);
			ParserServices.RegisterSourceModelService(Host<ISourceModelService>.Make(solution));
			ParserServices.RegisterLanguageService(Host<ILanguageService>.Make(solution));
			ParserServices.RegisterProfilingService(Host<IProfilingService>.Make(solution));
			try
			{
				project.SourceModel.ForceBuildProjectSymbols(file);
				ISourceTreeResolver resolver = new SourceTreeResolver();
				IElement found = resolver.GetDeclaration(reference);
				Assert.IsAssignableFrom<IFieldElement>(found);
				Assert.Equal("total", found.Name);
				Assert.Equal("Cart", found.Parent.Name);
				Assert.Null(resolver.GetDeclaration(missing));
			}
			finally
			{
				ParserServices.UnregisterSourceModelService();
				ParserServices.UnregisterLanguageService();
				ParserServices.UnregisterProfilingService();
			}
		}
	}
}
