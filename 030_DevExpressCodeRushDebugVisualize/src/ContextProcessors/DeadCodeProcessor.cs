/*
 * Fades out dead code paths while debugging, when the FadeOutDeadCodePaths option is on and a
 * stack frame exists. Processing and reprocessing share one method. Each dead code item from the
 * context becomes one visual: a location that tracks the item's node span, plus one "CR Debug
 * Visualizer - Dead Code" classification for each of the item's spans. Once the option and stack
 * frame checks pass, the result is never null, even when it holds no items.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Platform.Composition;
using DevExpress.CodeRush.Platform.Debugger;
using System.Threading.Tasks;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.Options;
using DevExpress.CodeRush.DebugVisualizer.UI;

namespace DevExpress.CodeRush.DebugVisualizer.ContextProcessors {
	[Export(typeof(IDebuggerContextProcessor))]
	[Order(After = "Expressions")]
	[Name("DeadCode")]
	class DeadCodeProcessor : ContextProcessor {
		[Import]
		IOptionsProvider optionsProvider;
		public override string Name { get { return "DeadCode"; } }
		public override Task<DebuggerContextProcessingResult> ProcessContextAsync(IDebuggerContext previousContext, IDebuggerContext context, DebugScopeChange scopeChange, DebugScopeChange nestedScopeChange) {
			return ShowDeadCode(context);
		}
		public override Task<DebuggerContextProcessingResult> ReprocessContextAsync(IDebuggerContext context) {
			return ShowDeadCode(context);
		}
		async Task<DebuggerContextProcessingResult> ShowDeadCode(IDebuggerContext context) {
			if (!optionsProvider.GeneralOptions.FadeOutDeadCodePaths)
				return null;
			if (context.StackFrame == null) return null;
			// The result is created up front, unlike in the other processors, so an empty result
			// is returned rather than null.
			DebuggerContextProcessingResult result = new DebuggerContextProcessingResult();
			var items = await context.GetDeadCodeInfoAsync(EvaluationOptions.None).ConfigureAwait(false);
			foreach (var item in items) {
				var location = new DeadCodeLocation(item.Node, context.GetTrackingSpan(item.Node.Span));
				List<TextClassification> classifications = new List<TextClassification>();
				// Each span gets its own tracking span, so one node can be faded in several
				// separate ranges.
				foreach (var span in item.Spans)
					classifications.Add(new TextClassification("CR Debug Visualizer - Dead Code", context.GetTrackingSpan(span)));
				ElementVisualInfo visual = new ElementVisualInfo(location, null, classifications.ToArray());
				result.Add(visual);
			}
			return result;
		}
	}
}
