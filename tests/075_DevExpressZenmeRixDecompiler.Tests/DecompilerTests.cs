using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Decompiler;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.ZenmeRix.StandAlone;
using Xunit;

namespace DevExpressZenmeRixDecompiler.Tests {
	public class DecompilerSampleBase {
		public virtual int Size() {
			return 1;
		}
	}

	// The methods decompiled: this test assembly reads its own IL.
	public class DecompilerSamples : DecompilerSampleBase {
		public int Larger(int a, int b) {
			if (a > b)
				return a;
			return b;
		}
		public int Sum(int count) {
			int total = 0;
			for (int i = 0; i < count; i++)
				total += i;
			return total;
		}
		public string Name(int kind) {
			switch (kind) {
				case 0: return "zero";
				case 1: return "one";
				case 2: return "two";
				default: return "many";
			}
		}
		public int Parse(string text) {
			try {
				return int.Parse(text);
			}
			catch (FormatException) {
				return -1;
			}
		}
		public int Product(int a) {
			int b = a + 1, c = b + 1, d = c + 1, e = d + 1, f = e + 1;
			Console.WriteLine(f.ToString());
			return b * c * d * e * f;
		}
		public int Sizes() {
			return Size() + base.Size();
		}
	}

	// The parser services (the resolver that the normalization of the result asks) are process-wide.
	[CollectionDefinition("StandAlone", DisableParallelization = true)]
	public class StandAloneCollection {
	}

	[Collection("StandAlone")]
	public class DecompilerTests : IDisposable {
		readonly IMetaDataScope _Scope;

		public DecompilerTests() {
			ParserServicesManager.Instance.Register(LanguageID.CSharp);
			_Scope = ScopeManager.FromFile(typeof(DecompilerSamples).Assembly.Location, ScopeOptions.OpenLocal | ScopeOptions.LoadMethodBodies);
		}
		public void Dispose() {
			_Scope.Close(true);
			ParserServicesManager.Instance.UnRegister();
		}

		// As the decompiler window asks for a member: the method's declaration with its body.
		LanguageElement Decompile(string methodName) {
			ITypeInfo type = _Scope.Assembly.GetTypes().Single(t => t.FullName == typeof(DecompilerSamples).FullName);
			IMethodInfo method = type.Methods.Single(m => m.Name == methodName);
			return new InstructionProcessor().GetMethod(method, ParserLanguageID.CSharp, typeof(DecompilerSamples).Assembly.Location);
		}
		static List<LanguageElement> Statements(LanguageElement parent) {
			return parent.Nodes.Cast<LanguageElement>().Where(e => !(e is TypeReferenceExpression)).ToList();
		}
		static List<LanguageElement> All(LanguageElement root) {
			List<LanguageElement> result = new List<LanguageElement>();
			Collect(root, result);
			return result;
		}
		static void Collect(LanguageElement element, List<LanguageElement> result) {
			if (element == null)
				return;
			result.Add(element);
			foreach (object node in element.DetailNodes)
				Collect(node as LanguageElement, result);
			foreach (object node in element.Nodes)
				Collect(node as LanguageElement, result);
		}
		static string Reference(Expression expression) {
			return Assert.IsAssignableFrom<ElementReferenceExpression>(expression).Name;
		}

		[Fact]
		public void DecompilesAMethodIntoStatementsAndExpressions() {
			Method method = Assert.IsType<Method>(Decompile("Larger"));
			Assert.Equal("Larger", method.Name);
			List<LanguageElement> body = Statements(method);
			Assert.Equal(2, body.Count);
			// The compiler jumps over "return a" when a <= b: the if takes the reversed test.
			If test = Assert.IsType<If>(body[0]);
			RelationalOperation condition = Assert.IsType<RelationalOperation>(test.Condition);
			Assert.Equal(RelationalOperator.GreaterThan, condition.RelationalOperator);
			Assert.Equal("a", Reference(condition.LeftSide));
			Assert.Equal("b", Reference(condition.RightSide));
			Assert.Equal("a", Reference(Assert.IsType<Return>(Statements(test).Single()).Expression));
			Assert.Equal("b", Reference(Assert.IsType<Return>(body[1]).Expression));
		}

		[Fact]
		public void ABackwardConditionalJumpBecomesALoop() {
			LanguageElement method = Decompile("Sum");
			Assert.Empty(All(method).OfType<Goto>());
			Assert.Empty(All(method).OfType<Label>());
			While loop = All(method).OfType<While>().Single();
			RelationalOperation condition = Assert.IsType<RelationalOperation>(loop.Condition);
			Assert.Equal(RelationalOperator.LessThan, condition.RelationalOperator);
			Assert.Equal("count", Reference(condition.RightSide));
			// The body adds the counter to the total, then steps the counter.
			List<LanguageElement> body = Statements(loop);
			Assert.Equal(2, body.Count);
			Assert.IsType<Assignment>(body[0]);
			Assert.Equal(Reference(condition.LeftSide), Reference(Assert.IsType<UnaryIncrement>(((Statement)body[1]).SourceExpression).Expression));
			Assert.IsType<Return>(Statements(method).Last());
		}

		[Fact]
		public void AnILSwitchBecomesASwitchWithItsCases() {
			LanguageElement method = Decompile("Name");
			Switch statement = All(method).OfType<Switch>().Single();
			Assert.Equal("kind", Reference(statement.Expression));
			List<Case> cases = Statements(statement).Cast<Case>().ToList();
			Assert.Equal(new object[] { 0, 1, 2 }, cases.Select(c => ((PrimitiveExpression)c.Expression).PrimitiveValue).ToArray());
			Assert.Equal("one", ((PrimitiveExpression)Statements(cases[1]).OfType<Return>().Single().Expression).PrimitiveValue);
			// The default target is what follows the switch.
			Assert.Equal("many", ((PrimitiveExpression)Assert.IsType<Return>(Statements(method).Last()).Expression).PrimitiveValue);
			Assert.Empty(All(method).OfType<Goto>());
		}

		[Fact]
		public void ProtectedBlocksBecomeTryAndCatch() {
			LanguageElement method = Decompile("Parse");
			Try tryBlock = All(method).OfType<Try>().Single();
			MethodCallExpression call = Assert.IsType<MethodCallExpression>(Assert.IsType<Return>(Statements(tryBlock).Single()).Expression);
			Assert.Equal("Parse", call.Name);
			Assert.Equal("text", Reference(call.Arguments.Cast<Expression>().Single()));
			Catch handler = All(method).OfType<Catch>().Single();
			Variable exception = Assert.IsAssignableFrom<Variable>(handler.ExceptionVariable);
			Assert.Equal("FormatException", exception.MemberTypeReference.Name);
			Assert.Equal(-1, ((PrimitiveExpression)Assert.IsType<Return>(Statements(handler).Single()).Expression).PrimitiveValue);
		}

		[Fact]
		public void LocalsPastTheFourthAreStoredAndRead() {
			// The fifth local is stored, addressed and read by the short forms that carry its index.
			List<LanguageElement> body = Statements(Decompile("Product"));
			Assert.Equal(7, body.Count);
			Assert.Contains(All(Assert.IsType<MethodCall>(body[5])).OfType<ElementReferenceExpression>(), r => r.Name == body[4].Name);
			Assert.IsType<Return>(body[6]);
		}

		[Fact]
		public void OnlyANonVirtualCallOfAnInheritedMethodBecomesABaseCall() {
			// Size() is a virtual call on this, base.Size() a non-virtual one, to the same method.
			BinaryOperatorExpression sum = Assert.IsAssignableFrom<BinaryOperatorExpression>(Assert.IsType<Return>(Statements(Decompile("Sizes")).Single()).Expression);
			Func<Expression, Expression> receiver = call => Assert.IsType<MethodReferenceExpression>(Assert.IsType<MethodCallExpression>(call).Qualifier).Qualifier;
			Assert.IsType<ThisReferenceExpression>(receiver(sum.LeftSide));
			Assert.IsType<BaseReferenceExpression>(receiver(sum.RightSide));
		}
	}
}
