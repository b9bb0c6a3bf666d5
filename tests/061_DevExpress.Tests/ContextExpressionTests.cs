using System.ComponentModel.Composition.Hosting;
using System.Threading.Tasks;
using DevExpress.CodeRush.Foundation.Contexts;
using DevExpress.CodeRush.Foundation.Parameters;
using Xunit;

namespace DevExpress.CodeRush.VSIntelliRush.Tests {
	public abstract class TestContext : DefaultContextProvider {
		public static bool IntellisenseActive, LineFragment;
		public override string Description => Name;
		public override string Category => "Test";
		public override string Language => "";
	}
	[ExportContextProvider]
	public class IntellisenseActiveContext : TestContext {
		public override string Name => "IntellisenseActive";
		public override Task<bool> IsSatisfiedAsync(IProviderContext context, ParameterCollection parameters) => Task.FromResult(IntellisenseActive);
	}
	[ExportContextProvider]
	public class LineFragmentContext : TestContext {
		public override string Name => "SelectionLineFragment";
		public override Task<bool> IsSatisfiedAsync(IProviderContext context, ParameterCollection parameters) => Task.FromResult(LineFragment);
	}

	public class ContextExpressionTests {
		[Fact]
		public void AnExpressionOfContextsIsSatisfiedAsItsProvidersSay() {
			var catalog = new TypeCatalog(typeof(ContextProviderServices), typeof(IntellisenseActiveContext), typeof(LineFragmentContext));
			using (var container = new CompositionContainer(catalog)) {
				IContextProviderServices contexts = container.GetExportedValue<IContextProviderServices>();
				const string embed = "([SelectionLineFragment] || [SelectionMultipleLines]) && !([intellisenseactive])";
				TestContext.LineFragment = true;
				Assert.True(contexts.EvaluateContextExpression(embed));
				TestContext.IntellisenseActive = true;
				Assert.False(contexts.EvaluateContextExpression(embed));
				Assert.True(contexts.EvaluateContextExpression("IntellisenseActive"));
				TestContext.LineFragment = false;
				Assert.False(contexts.EvaluateContextExpression("SelectionLineFragment || [SelectionMultipleLines]"));
				// Not readable: not satisfied.
				Assert.False(contexts.EvaluateContextExpression("(IntellisenseActive"));
				Assert.False(contexts.EvaluateContextExpression("IntellisenseActive ||"));
			}
		}
	}
}
