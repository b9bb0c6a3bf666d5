/*
 * Supplies a context named ExpressionVisualizerIsActive that is satisfied exactly when the
 * imported expression visualizer engine reports IsActive. The answer is returned as an already
 * completed task.
 */
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
using DevExpress.CodeRush.Foundation.Contexts;
using DevExpress.CodeRush.Foundation.Parameters;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.DebugVisualizer.Contexts {
	[ExportContextProvider]
	sealed class ExpressionVisualizerIsActiveContextProvider : DefaultContextProvider {
		[Import]
		internal IExpressionVisualizerEngine expressionVisualizer { get; set; }
		public override string Language { get { return string.Empty; } }
		public override string Name { get { return "ExpressionVisualizerIsActive"; } }
		public override string Description { get { return "Satisfied when expression visualizer is active while debugging."; } }
		public override string Category { get { return @"Features\DebugVisualizer"; } }
		public override Task<bool> IsSatisfiedAsync(IProviderContext context, ParameterCollection parameters) {
			// When the engine was not imported, the context is reported as not satisfied.
			if (expressionVisualizer == null) return Task.FromResult(false);
			return Task.FromResult(expressionVisualizer.IsActive);
		}
	}
}
