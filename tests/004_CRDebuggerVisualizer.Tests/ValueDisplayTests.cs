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
	public class ValueDisplayTests {
		const string Shop = "class Shop\n{\n  int Total(int price, int count)\n  {\n    return price * count;\n  }\n}";

		static EditorDocument Open() {
			// where the IDE keeps its settings (the visualizer's fonts and colours start from the editor's)
			CoreTests.Core.Host.Answers["get_RegistryRoot"] = @"Software\Microsoft\VisualStudio\14.0";
			Editor.Start(() => new RallaTo.CSharpLanguage(), () => new RalsaBex.VBLanguagePlugIn(), () => new DX_JavaScriptLanguage.JavaScriptPlugin());
			ParserServices.RegisterSourceTreeResolver(new SourceTreeResolver());
			FontStorage.Serve();
			// the editor draws with GDI: the platform's colours convert once its assembly is loaded
			System.GC.KeepAlive(typeof(DevExpress.ZenmeRix.Platform.Gdi.Drawing.GdiDrawingSurfaceContext));
			EditorDocument document = Editor.Open("Shop.cs", Shop);
			MarkedBuffer.Under(CodeRush.Documents.GetTextDocument(document.Path));
			return document;
		}

		/// <summary>The text shown beside the node: its value as the visualizer formats it.</summary>
		static string Display(ExpressionTreeNode node) {
			var formatted = (IEnumerable<FormattedString>)typeof(ExpressionTreeNode).GetField("_FormattedValue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(node);
			return formatted == null ? null : string.Concat(formatted.Select(part => part.Value));
		}

		[Fact]
		public void TheStatementsExpressionAndItsPartsShowTheValuesTheDebuggerHolds() {
			EditorDocument document = Open();
			// the debugger evaluates the parts, then the whole with the parts' values in their place (free of side effects)
			var values = new[] {
				new DebuggerProperty("price", "int", "6"), new DebuggerProperty("count", "int", "7"),
				new DebuggerProperty("((global::System.Int32)(6)) * ((global::System.Int32)(7))", "int", "42") };
			// stopped at "return price * count;" (line 5, columns 5 to 26)
			var thread = new StoppedThread("Shop.Total", document.Path, 5, 5, 26, values.ToDictionary(v => v.Name));
			// the expressions' processors, as the plug-in sets them when the debugger breaks
			ExpressionUtils.SetExpressionProcessorsProvider(new PreRoslynExpressionProcessorsProvider());
			var context = new DebuggerContext(StackFrameCollection.FromDebugThread(thread), new LocalsCache(), new ArgumentsCache(), new ExpressionTreeCache());

			DebugContextProcessorResult result = new ExpressionValueProcessor().ProcessContext(ProcessingStage.CurrentStatement, context, true, true);

			ExpressionTree tree = result.ExpressionTrees.Single();
			Assert.Equal("price * count", tree.TopNode.SourceCode);
			Assert.Equal("42", Display(tree.TopNode));
			Assert.Equal(new[] { "price=6", "count=7" }, tree.GetDirectChildren(tree.TopNode).Select(n => n.SourceCode + "=" + n.EvaluatedValue));
		}
	}
}
