using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Debugger;
using DevExpress.CodeRush.DebugVisualizer;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
using DevExpress.CodeRush.DebugVisualizer.Options;
using DevExpress.CodeRush.DebugVisualizer.Variables;
using DevExpress.CodeRush.Foundation.Debugger;
using DevExpress.CodeRush.Platform.CallStack;
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Xunit;
using FormattableString = DevExpress.CodeRush.Foundation.Debugger.FormattableString;

namespace DebugVisualizer.Tests {
	/// <summary>
	/// The locals and arguments of the member the debugger stopped in, read by the engine's analyzer for the frame's
	/// language, evaluated by their names in the frame, and shown with the debug visualizer's display text.
	/// </summary>
	public class VariablesTests {
		const string Code = "class Checkout {\n  string Total(ref int count, string[] names) {\n    var first = names[0];\n" +
			"    foreach (var name in names) {\n      System.Func<int, int> twice = n => { var doubled = n * 2; return doubled; };\n" +
			"      count += twice(1);\n    }\n    return first;\n  }\n}";
		const string Statement = "count += twice(1);";

		static VariablesTests() {
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DisplayTextTests).TypeHandle);
		}

		[Fact]
		public async Task TheLocalsAndArgumentsOfTheFrameAreListedWithTheirValues() {
			IStackFrame frame = DisplayTextTests.StoppedFrame("Shop.Checkout.Total",
				new DebuggerProperty("count", "int", "3"),
				new DebuggerProperty("names", "string[]", "{string[2]}", new DebuggerProperty("[0]", "string", "\"Ann\""), new DebuggerProperty("[1]", "string", "\"Bo\"")),
				new DebuggerProperty("first", "string", "\"Ann\""), new DebuggerProperty("name", "string", "\"Bo\""));
			Document document = new AdhocWorkspace().AddProject("Shop", LanguageNames.CSharp)
				.AddMetadataReference(MetadataReference.CreateFromFile(typeof(object).Assembly.Location)).AddDocument("Checkout.cs", Code);
			CurrentStatementAnalyzer analyzer = LanguageFeatures.GetFeature<CurrentStatementAnalyzer>(frame.Language);
			SyntaxNode statement = analyzer.GetActiveNode(document, new TextSpan(Code.IndexOf(Statement), Statement.Length));
			ISymbolCache cache = analyzer.CreateSymbolCache(await document.GetSemanticModelAsync(), document.Project.Solution);

			List<VariableInfo> locals = analyzer.GetLocals(statement, cache).ToList();
			Assert.Equal(new[] { "first", "name", "twice", "doubled" }, locals.Select(l => l.Name));
			Assert.Equal(new[] { false, true, false, false }, locals.Select(l => l.IsForeachIterator));
			Assert.Equal(new[] { false, false, false, true }, locals.Select(l => l.IsNested));  // declared in the lambda
			Assert.Equal(Code.IndexOf("first"), locals[0].NameSpan.Start);
			Assert.Equal("first = names[0]", Code.Substring(locals[0].Span.Start, locals[0].Span.Length));

			List<ArgumentInfo> arguments = analyzer.GetArguments(statement, cache).ToList();
			Assert.Equal(new[] { "count", "names" }, arguments.Select(a => a.Name));
			Assert.Equal(new[] { true, false }, arguments.Select(a => a.IsRefArgument));

			var shown = new List<string>();
			foreach (VariableInfo variable in locals.Take(2).Concat(arguments)) {
				await variable.EvaluateAsync(frame, analyzer.CodeGenerator, cache, EvaluationOptions.RequestRepresentation | EvaluationOptions.FormatTextRepresentation);
				shown.Add((await DisplayTextTests.DisplayText(frame, variable, variable.GetRuntimeValue(), variable.HasSideEffects, variable.ThrewException, variable.IsEvaluationEngineError)).Text);
			}
			Assert.Equal(new[] { "\"Ann\"", "\"Bo\"", "3", "[2] { \"Ann\", \"Bo\" }" }, shown);

			// A local that the frame doesn't hold (the lambda's, not yet run) is an evaluation error.
			await locals[3].EvaluateAsync(frame, analyzer.CodeGenerator, cache, EvaluationOptions.None);
			Assert.True(locals[3].IsError);
		}

		/// <summary>Formats a value as the frame's text of it and shows it as one classification; keeps the text last shown.</summary>
		class ShownValues : IVisualInfoFactory {
			public string Shown;
			public Task<object> GetAdditionalData(IEvaluationInfo evaluationInfo) => Task.FromResult<object>(null);
			public Task<FormattableString> FormatEvaluatedValue(IExpressionEvaluator evaluator, object info, IEvaluationInfo evaluationInfo, bool isConclusiveBoolean) =>
				Task.FromResult(new FormattableString(evaluationInfo.GetRuntimeValue().Value, new FormattedStringFont("Consolas", 8), Colors.Black));
			public ElementVisualInfo CreateVariableVisualInfo(FormattableString formattableString, object additionalData, IVisualInfoOwner owner, VariableInfo variable, VariableLocation location, bool lockLeft, bool lockRight) {
				Shown = formattableString.Text;
				return new ElementVisualInfo(location, owner, new TextClassification("value", null));
			}
			public ElementVisualInfo CreateExpressionVisualInfo(IOptionsProvider optionsProvider, FormattableString formattableString, object additionalData, ITextBuffer buffer, IVisualInfoOwner owner, ExpressionInfo expression, int level, bool isNestedTopNode, ExpressionTreeNodeState state, ExpressionTreeNodeState parentState, ExpressionTreeNodeLocation spans, IElementLocationWithModel<SideEffectCallModel>[] epseCalls) => throw new NotSupportedException();
			public ElementVisualInfo CreateExpressionVisualizerVisualInfo(ITextDocument document, IElementLocation treeLocation, ExpressionTreeNodeLocation topNodeLocation) => throw new NotSupportedException();
		}

		[Fact]
		public async Task AShownArgumentEvaluatedAtTheNextStopShowsItsNewValue() {
			IStackFrame first = DisplayTextTests.StoppedFrame("Shop.Checkout.Total", new DebuggerProperty("count", "int", "3"));
			IStackFrame next = DisplayTextTests.StoppedFrame("Shop.Checkout.Total", new DebuggerProperty("count", "int", "4"));
			Document document = new AdhocWorkspace().AddProject("Shop", LanguageNames.CSharp)
				.AddMetadataReference(MetadataReference.CreateFromFile(typeof(object).Assembly.Location)).AddDocument("Checkout.cs", Code);
			CurrentStatementAnalyzer analyzer = LanguageFeatures.GetFeature<CurrentStatementAnalyzer>(first.Language);
			SyntaxNode statement = analyzer.GetActiveNode(document, new TextSpan(Code.IndexOf(Statement), Statement.Length));
			ISymbolCache cache = analyzer.CreateSymbolCache(await document.GetSemanticModelAsync(), document.Project.Solution);
			Argument count = Argument.Create(new EditorTextModel.TextBuffer(Code).ToCRTextBuffer(), analyzer.GetArguments(statement, cache).First());

			var shown = new ShownValues();
			await count.EvaluateAsync(first, shown, null, analyzer.CodeGenerator, cache, EvaluateExpressionReason.CurrentStatementEnter);
			count.CreateVisualInfo(shown);
			Assert.Equal("3", shown.Shown);
			await count.EvaluateAsync(next, shown, null, analyzer.CodeGenerator, cache, EvaluateExpressionReason.CurrentStatementEnter);
			Assert.Equal("4", shown.Shown);
		}
	}
}
