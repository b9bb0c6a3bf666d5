using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DebugVisualizer.Tests;
using DevExpress.CodeRush.Core;
using CR_DebuggerVisualizer.ExpressionProcessors;
using DevExpress.CodeRush.StructuralParser;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace CR_DebuggerVisualizer.Tests {
	/// <summary>
	/// The values the visualizer shows beside the expressions of the statement the debugger stopped at: the method is
	/// open in the editor, the IDE's debugger stands stopped in it and holds the values.
	/// </summary>
	public partial class ValueDisplayTests {
		// the test editor keeps the first file it opens active: the tests stop in this one
		const string Shop = "class Shop\n{\n  int Total(int price, ref int count)\n  {\n    count = count + 1;\n    return price * count;\n  }\n}";

		static EditorDocument _Document;

		static EditorDocument Open() {
			if (_Document != null)
				return _Document;
			// where the IDE keeps its settings (the visualizer's fonts and colours start from the editor's)
			CoreTests.Core.Host.Answers["get_RegistryRoot"] = @"Software\Microsoft\VisualStudio\14.0";
			Editor.Start(() => new RallaTo.CSharpLanguage(), () => new RalsaBex.VBLanguagePlugIn(), () => new DX_JavaScriptLanguage.JavaScriptPlugin());
			ParserServices.RegisterSourceTreeResolver(new SourceTreeResolver());
			FontStorage.Serve();
			// the editor draws with GDI: the platform's colours convert once its assembly is loaded
			System.GC.KeepAlive(typeof(DevExpress.ZenmeRix.Platform.Gdi.Drawing.GdiDrawingSurfaceContext));
			_Document = Editor.Open("Shop.cs", Shop);
			MarkedBuffer.Under(CodeRush.Documents.GetTextDocument(_Document.Path));
			return _Document;
		}

		/// <summary>The text shown beside the node: its value as the visualizer formats it.</summary>
		static string Display(ExpressionTreeNode node) {
			var formatted = (IEnumerable<FormattedString>)typeof(ExpressionTreeNode).GetField("_FormattedValue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(node);
			return formatted == null ? null : string.Concat(formatted.Select(part => part.Value));
		}

		static DebuggerContext StoppedAt(StoppedThread thread, ArgumentsCache arguments) {
			return new DebuggerContext(StackFrameCollection.FromDebugThread(thread), new LocalsCache(), arguments, new ExpressionTreeCache());
		}

		[Fact]
		public void TheArgumentsShowTheirValuesOnEntering_ARefArgumentItsNewValueAfterAStep() {
			EditorDocument document = Open();
			ExpressionUtils.SetExpressionProcessorsProvider(new PreRoslynExpressionProcessorsProvider());
			var values = new[] { new DebuggerProperty("price", "int", "6"), new DebuggerProperty("count", "int", "7") }.ToDictionary(v => v.Name);
			var arguments = new ArgumentsCache();
			var locals = new LocalsProcessor();
			// entering the method, at "count = count + 1;" (line 5)
			DebuggerContext context = StoppedAt(new StoppedThread("Shop.Total", document.Path, 5, 5, 23, values), arguments);
			locals.ProcessContext(ProcessingStage.CurrentStatement, context, true, true);
			Assert.Equal(new[] { "count=7", "price=6" }, context.GetArgumentsInfo().Select(a => a.Name + "=" + a.Value.Value).OrderBy(a => a));

			// a step to the next statement of the method: the debugger holds the new values
			values["count"] = new DebuggerProperty("count", "int", "8");
			values["price"] = new DebuggerProperty("price", "int", "9");
			context = StoppedAt(new StoppedThread("Shop.Total", document.Path, 6, 5, 26, values), arguments);
			locals.ProcessContext(ProcessingStage.CurrentStatement, context, true, false);
			// only the ref argument is read again; the other keeps the value it came in with
			Assert.Equal(new[] { "count=8", "price=6" }, context.GetArgumentsInfo().Select(a => a.Name + "=" + a.Value.Value).OrderBy(a => a));
		}

		[Fact]
		public void AtAReturnTheNextStatementIsTheEndOfTheMethod() {
			EditorDocument document = Open();
			var values = new Dictionary<string, DebuggerProperty>();
			DebuggerContext context = StoppedAt(new StoppedThread("Shop.Total", document.Path, 6, 5, 26, values), new ArgumentsCache());

			DebugContextProcessorResult result = new FlowBreaksProcessor().ProcessContext(ProcessingStage.CurrentStatement, context, true, true);

			// the method the return leaves (its closing brace gets the next-statement mark)
			Assert.Equal(context.ActiveMember.Range, result.NextStatementInfo.Location.Range);
		}

		[Fact]
		public void TheStatementsExpressionAndItsPartsShowTheValuesTheDebuggerHolds() {
			EditorDocument document = Open();
			// the debugger evaluates the parts, then the whole with the parts' values in their place (free of side effects)
			var values = new[] {
				new DebuggerProperty("price", "int", "6"), new DebuggerProperty("count", "int", "7"),
				new DebuggerProperty("((global::System.Int32)(6)) * ((global::System.Int32)(7))", "int", "42") };
			// stopped at "return price * count;" (line 6, columns 5 to 26)
			var thread = new StoppedThread("Shop.Total", document.Path, 6, 5, 26, values.ToDictionary(v => v.Name));
			// the expressions' processors, as the plug-in sets them when the debugger breaks
			ExpressionUtils.SetExpressionProcessorsProvider(new PreRoslynExpressionProcessorsProvider());
			var context = StoppedAt(thread, new ArgumentsCache());

			DebugContextProcessorResult result = new ExpressionValueProcessor().ProcessContext(ProcessingStage.CurrentStatement, context, true, true);

			ExpressionTree tree = result.ExpressionTrees.Single();
			Assert.Equal("price * count", tree.TopNode.SourceCode);
			Assert.Equal("42", Display(tree.TopNode));
			Assert.Equal(new[] { "price=6", "count=7" }, tree.GetDirectChildren(tree.TopNode).Select(n => n.SourceCode + "=" + n.EvaluatedValue));
		}
	}
}
