/*
 * Marks the end of each condition expression in the active expression trees while debugging, when
 * the ShowBooleanConditionIcons option is on. Processing and reprocessing share one method, so
 * scope changes are ignored. A condition whose top node is known to be true or false gets a
 * BooleanIconModel visual; any other condition gets a visual with only its location. The method
 * returns null when the option is off, there is no stack frame, no trees are returned, or no
 * expression is a condition.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using DevExpress.CodeRush.Platform.Composition;
using System.Threading.Tasks;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
using DevExpress.CodeRush.DebugVisualizer.Options;
using DevExpress.CodeRush.DebugVisualizer.UI;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.DebugVisualizer.ContextProcessors {
	[Export(typeof(IDebuggerContextProcessor))]
	[Name("BooleanCondition")]
	[Order(After = "Expressions")]
	class BooleanConditionProcessor : ContextProcessor {
		[Import]
		IOptionsProvider optionsProvider;
		public override string Name { get { return "BooleanCondition"; } }
		public override Task<DebuggerContextProcessingResult> ProcessContextAsync(IDebuggerContext previousContext, IDebuggerContext context, DebugScopeChange scopeChange, DebugScopeChange nestedScopeChange) {
			return ShowBooleanIcons(context);
		}
		public override Task<DebuggerContextProcessingResult> ReprocessContextAsync(IDebuggerContext context) {
			return ShowBooleanIcons(context);
		}
		async Task<DebuggerContextProcessingResult> ShowBooleanIcons(IDebuggerContext context) {
			if (!optionsProvider.GeneralOptions.ShowBooleanConditionIcons)
				return null;
			if (context.StackFrame == null) return null;
			var expressions = await context.GetActiveExpressionTreesAsync(false).ConfigureAwait(false);
			if (expressions == null) return null;
			DebuggerContextProcessingResult result = null;
			foreach (var expression in expressions) {
				if (!expression.IsCondition)
					continue;
				if (result == null)
					result = new DebuggerContextProcessingResult();
				// This is a zero-length span at the end of the condition, so the mark sits right
				// after it; a condition spanning 10..25 gives 25..25.
				var span = TextSpan.FromBounds(expression.Span.End, expression.Span.End);
				// The location is tied to the parent syntax node of the top expression, not to the
				// expression node itself.
				var booleanLocation = new ConditionLocation(expression.TopNode.Expression.Node.Parent, context.GetTrackingSpan(span));
				if (expression.TopNode.IsBooleanFalseValue || expression.TopNode.IsBooleanTrueValue) {
					// The icon's line and character come from the start of the location's line
					// span, which is the condition's end position.
					var visual = new ElementVisualInfo(booleanLocation, null, new BooleanIconModel(expression.TopNode.IsBooleanTrueValue,
						booleanLocation.LineSpan.Start.Line, booleanLocation.LineSpan.Start.Character));
					result.Add(visual);
				} else {
					// A condition without a known true or false value still adds a visual that has
					// only its location.
					var visual = new ElementVisualInfo(booleanLocation);
					result.Add(visual);
				}
			}
			return result;
		}
		[DebuggerDisplay("{Node}")]
		class ConditionLocation : ElementLocation {
			public ConditionLocation(SyntaxNode node, ITrackingSpan binding) : base(binding) {
				Node = node;
			}
			public SyntaxNode Node { get; }
		}
	}
}
