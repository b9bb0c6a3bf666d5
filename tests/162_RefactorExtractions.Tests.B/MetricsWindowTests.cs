using System.Linq;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>
	/// The folder that holds no refactoring (Refactor_ComplexityMetrics): its Metrics tool window, on C# open in the
	/// editor, as the IDE shows it.
	/// </summary>
	public class MetricsWindowTests
	{
		/// <summary>The window, with the tree of types and the list of members that it keeps to itself.</summary>
		class MetricsWindow : Refactor_ComplexityMetrics.ComplexityMetricsWindow
		{
			public TreeListNodes Types { get { return TreeList.Nodes; } }
			public object[] Members { get { return lstComplexMembers.Items.Cast<object>().ToArray(); } }
			public ICodeMetricProvider TypeMetric { get { return _TypeMetric; } }
		}

		/// <summary>
		/// Shown, the window measures the active file: its tree holds the file's class with the class's value of the type
		/// metric picked, and its list the members of the class at the caret.
		/// </summary>
		[Fact]
		public void MetricsWindow_ShowsTheFilesClassWithItsMetric_AndListsTheMembersOfTheCaretsClass()
		{
			// the core starts once for all the project's tests, with the plug-ins the others need, whichever runs first
			Editor.Start(() => new RallaTo.CSharpLanguage(), () => new DX_SourceTreeResolver.SourceTreeResolverPlugIn(),
				() => new Refactor_Temps.InlineTemp.InlineTempPlugIn(), () => new Refactor_Statements.LockToTryFinallyPlugIn(),
				() => new Refactor_Loops.ForEachToForPlugIn(), () => new Refactor_IntroduceConstant.IntroduceConstantPlugIn(),
				() => new ElmeLix.LinkedIdentifiersPlugIn(), () => new VeldeTro.TextExpansionEnginePlugin());
			// the metrics the window offers, which the program loads from 106
			MivoVo.CoreMetricsPlugIn metrics = new MivoVo.CoreMetricsPlugIn();
			try
			{
				EditorDocument document = Editor.Open("Metrics.cs",
					"class C\n{\n  int F(int a)\n  {\n    if (a > 0)\n      return 1;\n    return 2;\n  }\n  void G()\n  {\n  }\n}");
				document.SetCaret(5, 5);
				using (Form form = new Form())
				using (MetricsWindow window = new MetricsWindow())
				{
					form.Controls.Add(window);
					form.Show();

					Assert.NotNull(window.TypeMetric);
					TreeListNode file = window.Types[0];
					Assert.Same(CodeRush.Source.ActiveFileNode, file.Tag);
					TreeListNode type = file.Nodes[0];
					LanguageElement c = (LanguageElement)type.Tag;
					Assert.Equal("C", c.Name);
					Assert.Equal(window.TypeMetric.GetValue(c).ToString(), type.GetValue(1));
					Assert.Equal(new[] { "F", "G" }, window.Members.Cast<LanguageElement>().Select(member => member.Name).OrderBy(name => name));
				}
			}
			finally
			{
				metrics.FinalizePlugIn();
			}
		}
	}
}
