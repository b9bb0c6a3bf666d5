using System.ComponentModel.Composition.Hosting;
using System.Linq;
using DevExpress.CodeAnalysis.Diagnostics;
using DevExpress.CodeRush.CodeMetric;
using DevExpress.CodeRush.Platform;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;
using Xunit;

namespace DevExpress.CodeRush.CodeMetric.Tests {
	public class CodeMetricServiceTests {
		const string Code = @"class C {
	int M(int a, int[] items) {
		if (a > 0 && a < 10)
			return a;
		foreach (var item in items)
			a += item > 0 ? item : -item;
		return a;
	}
}";

		[Fact]
		public void ComposedServiceGivesAMethodItsDefaultMetric() {
			var workspace = new AdhocWorkspace();
			Project project = workspace.AddProject("Metrics", LanguageNames.CSharp);
			Document document = workspace.AddDocument(project.Id, "C.cs", SourceText.From(Code));
			SyntaxNode method = document.GetSyntaxRootAsync().Result.DescendantNodes().OfType<MethodDeclarationSyntax>().Single();

			// The part's exports by type: its metric icons are WPF controls, which Mono can't load.
			var container = new CompositionContainer(new TypeCatalog(typeof(CodeMetricService), typeof(Options.CodeMetricOptionsProvider), typeof(CyclomaticComplexityMetricProvider)));
			ICodeMetricService service = container.GetExportedValue<ICodeMetricService>();
			string selected = null;
			service.MetricSelected += (s, e) => selected = e.Name;
			((IService)service).InitializeService();

			Assert.Equal(CyclomaticComplexityMetricProvider.MetricName, selected);
			// if, &&, foreach and ?: are four branches beside the method's own path.
			Assert.Equal(5, service.Calculate(method));
		}
	}
}
