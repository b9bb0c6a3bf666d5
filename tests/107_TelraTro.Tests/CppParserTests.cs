using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using TelraTro.CppParser;
using Xunit;

namespace TelraTro.Tests
{
	/// <summary>C++ text read by 107's parser (as the core reads an opened file) into 044's model.</summary>
	public class CppParserTests
	{
		static SourceFile Parse(string text, out ParserCpp parser)
		{
			parser = new ParserCpp();
			return (SourceFile)parser.ParseString(text);
		}
		static SourceFile Parse(string text)
		{
			ParserCpp parser;
			SourceFile file = Parse(text, out parser);
			Assert.Empty(parser.ParseErrors);
			return file;
		}
		static List<LanguageElement> NodesOf(LanguageElement parent)
		{
			List<LanguageElement> result = new List<LanguageElement>();
			foreach (LanguageElement node in parent.Nodes)
				if (!(node is Comment))
					result.Add(node);
			return result;
		}
		static SourceRange Range(int line, int column, int endLine, int endColumn)
		{
			return new SourceRange(line, column, endLine, endColumn);
		}

		[Fact]
		public void ClassMemberDefinedOutsideLoopAndDefine_AreReadWithTheirRanges()
		{
			SourceFile file = Parse(
				"#define LIMIT 3\n" +
				"#ifdef LIMIT\n" +
				"int count = LIMIT;\n" +
				"#else\n" +
				"int count = 0;\n" +
				"#endif\n" +
				"class Counter\n" +
				"{\n" +
				"public:\n" +
				"    int Next();\n" +
				"private:\n" +
				"    int _value;\n" +
				"};\n" +
				"int Counter::Next()\n" +
				"{\n" +
				"    for (int i = 0; i < LIMIT; i++)\n" +
				"        _value++;\n" +
				"    return _value;\n" +
				"}\n");

			List<LanguageElement> nodes = NodesOf(file);
			Assert.Equal(3, nodes.Count);
			InitializedVariable count = Assert.IsType<InitializedVariable>(nodes[0]);
			Assert.Equal(Range(3, 1, 3, 19), count.Range);
			PrimitiveExpression limit = Assert.IsType<PrimitiveExpression>(count.Expression);
			Assert.Equal(3, limit.PrimitiveValue);
			Assert.Equal(Range(3, 13, 3, 18), limit.Range);

			Class counter = Assert.IsType<Class>(nodes[1]);
			Assert.Equal("Counter", counter.Name);
			Assert.Equal(Range(7, 1, 13, 3), counter.Range);
			List<LanguageElement> members = NodesOf(counter);
			MethodPrototype prototype = Assert.IsType<MethodPrototype>(members[1]);
			Assert.Equal(MemberVisibility.Public, prototype.Visibility);
			Variable value = Assert.IsType<Variable>(members[3]);
			Assert.Equal(MemberVisibility.Private, value.Visibility);
			Assert.Equal(Range(12, 5, 12, 16), value.Range);

			Method next = Assert.IsType<Method>(nodes[2]);
			Assert.Equal("Next", next.Name);
			Assert.Equal("Counter", next.NameQualifier.Name);
			Assert.Equal(Range(14, 1, 19, 2), next.Range);
			Assert.Equal(Range(14, 14, 14, 18), next.NameRange);
			For loop = Assert.IsType<For>(NodesOf(next)[0]);
			Assert.Equal(Range(16, 5, 17, 18), loop.Range);
			Assert.IsType<Return>(NodesOf(next)[1]);

			List<LanguageElement> directives = NodesOf(file.CompilerDirectiveRootNode);
			Assert.Equal(4, directives.Count);
			DefineDirective define = Assert.IsType<DefineDirective>(directives[0]);
			Assert.Equal("3", define.Expression);
			Assert.Equal(Range(1, 1, 1, 16), define.Range);
			Assert.Equal("LIMIT", Assert.IsType<IfDefDirective>(directives[1]).Expression);
			Assert.Equal(Range(4, 1, 4, 6), Assert.IsType<ElseDirective>(directives[2]).Range);
			Assert.Equal(Range(6, 1, 6, 7), Assert.IsType<EndIfDirective>(directives[3]).Range);
		}

		[Fact]
		public void RefClassAndGcnew_AreManaged()
		{
			SourceFile file = Parse(
				"public ref class Shape\n" +
				"{\n" +
				"public:\n" +
				"    Shape(int sides) { }\n" +
				"};\n" +
				"void Make()\n" +
				"{\n" +
				"    Shape^ shape = gcnew Shape(3);\n" +
				"}\n");

			ManagedClass shape = Assert.IsType<ManagedClass>(NodesOf(file)[0]);
			Assert.Equal("Shape", shape.Name);
			Assert.Equal(MemberVisibility.Public, shape.Visibility);
			Method make = Assert.IsType<Method>(NodesOf(file)[1]);
			InitializedVariable variable = Assert.IsType<InitializedVariable>(NodesOf(make)[0]);
			Assert.True(variable.MemberTypeReference.IsPointerType && variable.MemberTypeReference.IsManaged);
			ManagedObjectCreationExpression creation = Assert.IsType<ManagedObjectCreationExpression>(variable.Expression);
			Assert.Equal("Shape", creation.ObjectType.Name);
			Assert.Equal(3, ((PrimitiveExpression)creation.Arguments[0]).PrimitiveValue);
			Assert.Equal(Range(8, 20, 8, 34), creation.Range);
		}

		[Fact]
		public void SyntaxError_IsReported_AndTheDeclarationsBeforeAndAfterItAreKept()
		{
			ParserCpp parser;
			SourceFile file = Parse(
				"class Good\n" +
				"{\n" +
				"public:\n" +
				"    void Set(int v);\n" +
				"};\n" +
				"void Good::Set(int v) { }\n" +
				"int broken(int a\n" +
				"{\n" +
				"    return a +;\n" +
				"}\n" +
				"int after = 1;\n", out parser);

			Assert.NotEmpty(parser.ParseErrors);
			Assert.Equal(8, parser.ParseErrors[0].Line);
			Assert.Equal("PARENCLOSE expected", parser.ParseErrors[0].Message);
			List<LanguageElement> nodes = NodesOf(file);
			Assert.Equal("Good", Assert.IsType<Class>(nodes[0]).Name);
			Assert.Equal("Set", Assert.IsType<Method>(nodes[1]).Name);
			Assert.Equal("after", Assert.IsType<InitializedVariable>(nodes[nodes.Count - 1]).Name);
		}

		[Fact]
		public void ParsedFunction_IsGeneratedBackByCppCodeGen()
		{
			SourceFile file = Parse(
				"int Sum(int n)\n" +
				"{\n" +
				"    int total = 0;\n" +
				"    for (int i = 0; i < n; i++)\n" +
				"        total += i;\n" +
				"    return total;\n" +
				"}\n");

			string code = new CppCodeGen().GenerateCode(NodesOf(file)[0]);

			Assert.Equal(
				"int Sum(int n)\r\n" +
				"{\r\n" +
				"\tint total = 0;\r\n" +
				"\tfor (int i = 0; i < n; i++)\r\n" +
				"\t\ttotal += i;\r\n" +
				"\treturn total;\r\n" +
				"}\r\n", code);
		}

		[Fact]
		public void Preprocessor_TakesTheBranchItsConditionGives_AndExpandsMacroOperators()
		{
			SourceFile file = Parse(
				"#define DEBUG\n" +
				"#define LEVEL 2\n" +
				"#define CAT(a, b) a##b\n" +
				"#define STR(x) #x\n" +
				"#if defined(DEBUG) && LEVEL > 1\n" +
				"int CAT(first, second) = 1;\n" +
				"#elif LEVEL\n" +
				"int wrong1;\n" +
				"#else\n" +
				"int wrong2;\n" +
				"#endif\n" +
				"#undef DEBUG\n" +
				"#ifndef DEBUG\n" +
				"const char* name = STR(hello);\n" +
				"#endif\n");

			List<LanguageElement> nodes = NodesOf(file);
			Assert.Equal(2, nodes.Count);
			Assert.Equal("firstsecond", nodes[0].Name);
			InitializedVariable name = Assert.IsType<InitializedVariable>(nodes[1]);
			Assert.Equal("hello", ((PrimitiveExpression)name.Expression).PrimitiveValue);
			List<LanguageElement> directives = NodesOf(file.CompilerDirectiveRootNode);
			Assert.True(Assert.IsType<IfDirective>(directives[4]).ExpressionValue);
			Assert.False(Assert.IsType<ElifDirective>(directives[5]).ExpressionValue);
		}

		[Fact]
		public void NestedTemplateArguments_ClosedByShiftRight_AndDocComments_AreRead()
		{
			SourceFile file = Parse(
				"/// The rows.\n" +
				"std::vector<std::vector<int>> rows;\n");

			Variable rows = Assert.IsType<Variable>(NodesOf(file)[0]);
			TypeReferenceExpression type = rows.MemberTypeReference;
			Assert.Equal("vector", type.Name);
			Assert.Equal("vector", type.TypeArguments[0].Name);
			Assert.Equal("int", type.TypeArguments[0].TypeArguments[0].Name);
			Assert.IsType<XmlDocComment>(file.Nodes[0]);
		}

		[Fact]
		public void MacroWithSlashesInAString_KeepsTheWholeString()
		{
			SourceFile file = Parse(
				"#define URL \"http://example.com\"\n" +
				"const char* url = URL;\n");

			Assert.Equal("\"http://example.com\"", Assert.IsType<DefineDirective>(NodesOf(file.CompilerDirectiveRootNode)[0]).Expression);
			InitializedVariable url = Assert.IsType<InitializedVariable>(NodesOf(file)[0]);
			Assert.Equal("http://example.com", ((PrimitiveExpression)url.Expression).PrimitiveValue);
		}

		[Fact]
		public void DefineContinuedWithABackslash_EndsOnItsLastLine()
		{
			SourceFile file = Parse(
				"#define MAX(a, b) \\\n" +
				"    ((a) > (b) ? (a) : (b))\n" +
				"int top = MAX(1, 2);\n");

			DefineDirective define = Assert.IsType<DefineDirective>(NodesOf(file.CompilerDirectiveRootNode)[0]);
			Assert.Equal(1, define.Range.Start.Line);
			Assert.Equal(2, define.Range.End.Line);
		}

		[Fact]
		public void LogicalOr_KeepsItsOperatorAndWhereItStands()
		{
			InitializedVariable either = Assert.IsType<InitializedVariable>(NodesOf(Parse("bool either = a || b;\n"))[0]);

			LogicalOperation or = Assert.IsType<LogicalOperation>(either.Expression);
			Assert.Equal("||", or.OperatorText);
			Assert.Equal(Range(1, 17, 1, 19), or.OperatorRange);
		}

		[Fact]
		public void AbstractAndSealed_OnOneClass_AreBothKept()
		{
			Class utility = Assert.IsType<ManagedClass>(NodesOf(Parse("ref class Utility abstract sealed { };\n"))[0]);

			Assert.True(utility.IsAbstract);
			Assert.True(utility.IsSealed);
		}

		[Fact]
		public void ExplicitSpecialization_WithAnEmptyTemplateList_IsRead()
		{
			SourceFile file = Parse(
				"template<typename T> class Box { };\n" +
				"template<> class Box<int> { };\n");

			Assert.Equal("Box", Assert.IsType<Class>(NodesOf(NodesOf(file)[1])[0]).Name);
		}
	}
}
