using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Media;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Debugger;
using DevExpress.CodeRush.Platform.CallStack;
using DevExpress.CodeRush.Platform.Debugger;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Xunit;
using FormattableString = DevExpress.CodeRush.Foundation.Debugger.FormattableString;

namespace DebugVisualizer.Tests {
	/// <summary>
	/// The statement the debugger stopped at, read by the engine's analyzer for the frame's language into its expressions,
	/// evaluated in the frame, and shown with the display text of the debug visualizer's formatters.
	/// </summary>
	public class CurrentStatementTests {
		const string Code = "class Checkout {\n  string Total(int count, string name) {\n    var text = $\"Total {count} of {name}\";\n    return text;\n  }\n}";
		const string Statement = "var text = $\"Total {count} of {name}\";";

		/// <summary>WPF's stand-in, which the colours need, is handed in by the display text's tests.</summary>
		static CurrentStatementTests() {
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DisplayTextTests).TypeHandle);
		}

		[Fact]
		public async Task AnInterpolatedStringOfTheStatementShowsItsInterpolationsInAlternatingColours() {
			var count = new DebuggerProperty("count", "int", "3");
			var whole = new DebuggerProperty("$\"Total {count} of {name}\"", "string", "\"Total 3 of Ann\"");
			FormattableString text = await CurrentStatementValue(count, new DebuggerProperty("name", "string", "\"Ann\""), whole);
			Assert.Equal("\"Total 3 of Ann\"", text.Text);
			const string black = "#FF000000", red = "#FFC44444", blue = "#FF2B91AF";
			Assert.Equal(new[] { black, red, black, blue, blue, blue, black }, ColoursAt(text, 6, 7, 8, 12, 13, 14, 15));

			// An interpolation the debugger can't evaluate leaves the offsets unknown: nothing is coloured.
			text = await CurrentStatementValue(count, whole);
			Assert.All(ColoursAt(text, Enumerable.Range(0, text.Text.Length).ToArray()), colour => Assert.Equal(black, colour));
		}

		[Fact]
		public void StepIntoMemberEntersTheCallAtTheCaret_SameMemberCallsTakenInTheOrderTheyRun() {
			const string code = "class Order { public Order(int n) { } public int Sum() => 0; }\n" +
				"class Checkout {\n  int Price(int n) => n;\n  int Total() {\n    var total = Price(Price(1)) + new Order(2).Sum();\n    return total;\n  }\n}";
			const string statement = "var total = Price(Price(1)) + new Order(2).Sum();";
			Document document = Document(code);
			var statementSpan = new TextSpan(code.IndexOf(statement), statement.Length);
			// The calls a step into can enter, as the debugger lists them: in the order they run.
			var paths = new[] { "Checkout.Price(int)", "Checkout.Price(int)", "Order.Order(int)", "Order.Sum()" }.Select((name, i) => new CodePath(name, i)).ToArray();
			CurrentStatementAnalyzer analyzer = LanguageFeatures.GetFeature<CurrentStatementAnalyzer>(LanguageNames.CSharp);
			int? PathAt(string caretBefore) {
				SyntaxNode root = document.GetSyntaxRootAsync().Result;
				SyntaxNode node = root.FindToken(code.IndexOf(caretBefore, statementSpan.Start)).Parent;
				return analyzer.SelectMatchingCodePath(node, paths, document, statementSpan)?.Index;
			}
			Assert.Equal(1, PathAt("Price(Price"));  // the outer call runs after the one in its argument
			Assert.Equal(0, PathAt("Price(1)"));
			Assert.Equal(2, PathAt("Order(2)"));
			Assert.Equal(3, PathAt("Sum"));
			Assert.Null(PathAt("total"));
		}

		[Fact]
		public async Task TheBranchThatTheConditionsValueLeavesOutIsDeadCode() {
			const string code = "class Checkout {\n  int Total(int count) {\n    if (count > 5) { count = 5; } else { count++; }\n    return count;\n  }\n}";
			Document document = Document(code);
			int start = code.IndexOf("if ("), end = code.IndexOf("return");
			var statementSpan = new TextSpan(start, code.LastIndexOf('}', end) + 1 - start);
			CurrentStatementAnalyzer analyzer = LanguageFeatures.GetFeature<CurrentStatementAnalyzer>(LanguageNames.CSharp);
			SyntaxNode statement = analyzer.GetActiveNode(document, statementSpan);
			ISymbolCache cache = analyzer.CreateSymbolCache(await document.GetSemanticModelAsync(), document.Project.Solution);
			async Task<string[]> DeadCode(params DebuggerProperty[] values) {
				IStackFrame frame = DisplayTextTests.StoppedFrame("Shop.Checkout.Total", values);
				var expressions = await analyzer.GetExpressionsAsync(statement, cache, statementSpan, true);
				return (await analyzer.GetDeadCodeInfoAsync(statement, cache, statementSpan, expressions, frame, EvaluationOptions.None))
					.SelectMany(info => info.Spans).Select(span => code.Substring(span.Start, span.Length)).ToArray();
			}
			Assert.Equal(new[] { "{ count = 5; }" }, await DeadCode(new DebuggerProperty("count > 5", "bool", "false"), new DebuggerProperty("count", "int", "2")));
			Assert.Equal(new[] { "{ count++; }" }, await DeadCode(new DebuggerProperty("count > 5", "bool", "true"), new DebuggerProperty("count", "int", "7")));
			Assert.Empty(await DeadCode(new DebuggerProperty("count", "int", "7")));  // the debugger can't evaluate the condition
		}

		class CodePath : ICodePath {
			public CodePath(string name, int index) { Name = name; Index = index; }
			public string Name { get; }
			public int Index { get; }
		}

		static Document Document(string code) => new AdhocWorkspace().AddProject("Shop", LanguageNames.CSharp)
			.AddMetadataReference(MetadataReference.CreateFromFile(typeof(object).Assembly.Location))
			.AddDocument("Checkout.cs", code);

		/// <summary>
		/// The statement's one expression, read by the analyzer (its interpolations are its sub-expressions) and evaluated
		/// in the frame the debugger stopped in with the given values, then its display text.
		/// </summary>
		static async Task<FormattableString> CurrentStatementValue(params DebuggerProperty[] values) {
			Document document = Document(Code);
			var statementSpan = new TextSpan(Code.IndexOf(Statement), Statement.Length);
			IStackFrame frame = DisplayTextTests.StoppedFrame("Shop.Checkout.Total", values);

			CurrentStatementAnalyzer analyzer = LanguageFeatures.GetFeature<CurrentStatementAnalyzer>(frame.Language);
			SyntaxNode statement = analyzer.GetActiveNode(document, statementSpan);
			ISymbolCache cache = analyzer.CreateSymbolCache(await document.GetSemanticModelAsync(), document.Project.Solution);
			ExpressionInfo expression = Assert.Single(await analyzer.GetExpressionsAsync(statement, cache, statementSpan, true));
			Assert.Equal(new[] { "count", "name" }, expression.SubExpressions.Select(e => e.SourceCode));
			await expression.EvaluateAsync(frame, analyzer.CodeGenerator, cache, EvaluationOptions.None);
			IEvaluationInfo evaluation = expression.Evaluation;
			return await DisplayTextTests.DisplayText(frame, expression, evaluation.GetRuntimeValue(), evaluation.HasSideEffects, evaluation.ThrewException, evaluation.IsEvaluationEngineError);
		}

		/// <summary>The characters' colours (the formatted text keeps them for the view that draws it), as #AARRGGBB.</summary>
		static string[] ColoursAt(FormattableString text, params int[] indices) {
			var colours = (Color[])typeof(FormattableString).GetField("colors", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(text);
			return indices.Select(i => $"#{colours[i].A:X2}{colours[i].R:X2}{colours[i].G:X2}{colours[i].B:X2}").ToArray();
		}
	}
}
