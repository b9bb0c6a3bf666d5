using System;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Debugger;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
using DevExpress.CodeRush.DebugVisualizer.Variables;
using DevExpress.CodeRush.Platform.CallStack;
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeRush.VisualStudio.Debugger;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.VisualStudio.Debugger.Interop;
using Xunit;

namespace DebugVisualizer.Tests {
	/// <summary>
	/// The debugger's context of a stop, built over the engine's caches as the debug visualizer's engine builds it when the
	/// IDE's debugger stops at a statement of an open document: its scope, arguments, expression trees and dead code.
	/// </summary>
	public class DebuggerContextTests {
		const string Code = "class Checkout {\n  int Total(int count, string name) {\n    if (count > 5 && name != null) { count = 5; } else { count++; }\n" +
			"    return count;\n  }\n}";
		const string Statement = "if (count > 5 && name != null)";

		static DebuggerContextTests() {
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DisplayTextTests).TypeHandle);
		}

		/// <summary>The context of the stop at the if statement, where the frame holds the given values.</summary>
		static IDebuggerContext Stop(params DebuggerProperty[] values) => Stop(new ExpressionTreeCache(), values);

		/// <summary>The same over the expression trees the engine keeps from the stops before.</summary>
		static IDebuggerContext Stop(ExpressionTreeCache trees, params DebuggerProperty[] values) => Stop(Code, Statement, trees, values);

		/// <summary>The same at the statement of other code.</summary>
		static IDebuggerContext Stop(string code, string statement, ExpressionTreeCache trees, params DebuggerProperty[] values) {
			int start = code.IndexOf(statement), column = start - code.LastIndexOf('\n', start) - 1;
			uint line = (uint)code.Take(start).Count(c => c == '\n');
			var listener = new DebuggerEventsListener();
			ICallStack callStack = null;
			listener.CurrentStatementChanged += (sender, e) => callStack = e.CallStack;
			var thread = new DebuggerThread("Shop.Checkout.Total", "C#", values) {
				Statement = new[] { new TEXT_POSITION { dwLine = line, dwColumn = (uint)column }, new TEXT_POSITION { dwLine = line, dwColumn = (uint)(column + statement.Length) } }
			};
			Guid processContinue = new Guid("C703EBEA-42E7-4768-85A9-692EECBA567B"), statementChanged = new Guid("ce6f92d3-4222-4b1e-830d-3ecff112bf22");
			((IDebugEventCallback2)listener).Event(null, null, null, thread, new DebuggerEvent(), ref processContinue, 0);
			((IDebugEventCallback2)listener).Event(null, null, null, thread, new DebuggerEvent(), ref statementChanged, 0);
			Document document = new AdhocWorkspace().AddProject("Shop", LanguageNames.CSharp)
				.AddMetadataReference(MetadataReference.CreateFromFile(typeof(object).Assembly.Location)).AddDocument("Checkout.cs", code);
			var textDocument = new EditorTextModel.TextDocument("Checkout.cs", new EditorTextModel.TextBuffer(code)).ToCRTextDocument();
			CurrentStatementAnalyzer analyzer = LanguageFeatures.GetFeature<CurrentStatementAnalyzer>(callStack.FirstFrame.Language);
			return new DebuggerContext(callStack, new LocalsCache(), new ArgumentsCache(), trees, new DeclarationsCache(), document, textDocument, analyzer);
		}

		static string TextOf(TextSpan span) => Code.Substring(span.Start, span.Length);

		[Fact]
		public async Task TheStopGivesItsScopeArgumentsAndTheConditionsTree() {
			IDebuggerContext context = Stop(new DebuggerProperty("count > 5 && name != null", "bool", "false"),
				new DebuggerProperty("count > 5", "bool", "false"), new DebuggerProperty("name != null", "bool", "true"),
				new DebuggerProperty("count", "int", "3"), new DebuggerProperty("name", "string", "\"Ann\""));
			Assert.Equal(Statement, TextOf(context.CurrentStatementSpan));
			Assert.StartsWith("int Total(", TextOf(context.Scope.Span));
			Assert.Null(context.NestedScope);
			Assert.Equal("(int count, string name)", TextOf(context.ArgumentsSpan));
			Assert.Equal(new[] { "count", "name" }, (await context.GetArgumentsInfoAsync()).Select(a => a.Name));

			// The statement's trees, analyzed as the expressions' processor asks for them, are kept for the scope.
			ExpressionTree tree = Assert.Single(await context.GetActiveExpressionTreesAsync(true));
			Assert.Same(tree, Assert.Single(await context.GetExpressionTreesAsync()));
			ExpressionTreeNode condition = tree.TopNode;
			Assert.Equal("count > 5 && name != null", condition.SourceCode);
			Assert.True(condition.IsCondition);
			Assert.Equal(new[] { "count > 5", "name != null" }, condition.GetChildren().Select(c => c.SourceCode));
			Assert.Equal(new[] { "count" }, condition.GetChildren().First().GetChildren().Select(c => c.SourceCode));

			// Evaluated in the frame: the false left operand alone decides the and; the right one is skipped.
			await condition.Expression.EvaluateAsync(context.StackFrame, context.CodeGenerator, context.GetSymbolCache(), EvaluationOptions.None);
			Assert.True(condition.IsBooleanFalseValue);
			Assert.Equal(BooleanConclusiveness.SingleConclusive, condition.BooleanConclusive);
			Assert.Equal("name != null", TextOf(condition.Expression.UnevaluatedSpan));
		}

		[Fact]
		public async Task AValueThatChangedSinceTheStopBeforeIsModified() {
			var trees = new ExpressionTreeCache();
			IDebuggerContext first = Stop(trees, new DebuggerProperty("count > 5 && name != null", "bool", "false"),
				new DebuggerProperty("count > 5", "bool", "false"), new DebuggerProperty("name != null", "bool", "true"));
			ExpressionTree before = Assert.Single(await first.GetActiveExpressionTreesAsync(true));
			await before.TopNode.Expression.EvaluateAsync(first.StackFrame, first.CodeGenerator, first.GetSymbolCache(), EvaluationOptions.None);

			// The next stop at the statement takes the values over from the trees before, then evaluates in its frame.
			IDebuggerContext second = Stop(trees, new DebuggerProperty("count > 5 && name != null", "bool", "true"),
				new DebuggerProperty("count > 5", "bool", "true"), new DebuggerProperty("name != null", "bool", "true"));
			ExpressionTree after = Assert.Single(await second.GetActiveExpressionTreesAsync(true, new[] { before }));
			Assert.False(after.TopNode.IsEvaluatedValueModified);
			await after.TopNode.Expression.EvaluateAsync(second.StackFrame, second.CodeGenerator, second.GetSymbolCache(), EvaluationOptions.None);
			Assert.Equal(new[] { true, true, false }, new[] { after.TopNode }.Concat(after.TopNode.GetChildren()).Select(n => n.IsEvaluatedValueModified));
			Assert.Equal(BooleanConclusiveness.NotConclusive, after.TopNode.BooleanConclusive);
		}

		[Fact]
		public async Task TheTreesOfAStopInALambdaAreKeptForTheLambda() {
			const string code = "class Checkout {\n  int Total(int count) {\n    System.Func<int, int> cap = n => {\n      if (n > 5) { n = 5; }\n" +
				"      return n;\n    };\n    return cap(count);\n  }\n}";
			IDebuggerContext context = Stop(code, "if (n > 5)", new ExpressionTreeCache(), new DebuggerProperty("n > 5", "bool", "false"));
			Assert.StartsWith("n => {", code.Substring(context.NestedScope.Span.Start));
			// The trees the next stop takes its values over from, and that the dead code is read with.
			ExpressionTree tree = Assert.Single(await context.GetActiveExpressionTreesAsync(true));
			Assert.Same(tree, Assert.Single(await context.GetExpressionTreesAsync()));
		}

		[Fact]
		public async Task TheConditionsValueInTheFrameMakesABranchDeadCode() {
			IDebuggerContext context = Stop(new DebuggerProperty("count > 5 && name != null", "bool", "false"));
			DeadCodeInfo dead = Assert.Single(await context.GetDeadCodeInfoAsync(EvaluationOptions.None));
			Assert.Equal("{ count = 5; }", TextOf(Assert.Single(dead.Spans)));

			context = Stop(new DebuggerProperty("count > 5 && name != null", "bool", "true"));
			Assert.Equal("{ count++; }", TextOf(Assert.Single(Assert.Single(await context.GetDeadCodeInfoAsync(EvaluationOptions.None)).Spans)));
		}
	}
}
