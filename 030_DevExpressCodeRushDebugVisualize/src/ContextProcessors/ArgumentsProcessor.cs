/*
 * Builds visuals for the method arguments of the current stack frame. ProcessContextAsync fetches
 * the argument list, evaluates each argument that ShouldUpdateArgumentValue selects and collects
 * their visual info. ReprocessContextAsync runs the same selection with both scope changes treated
 * as unchanged, and it rebuilds visual info without evaluating anything. Both return null when the
 * context has no argument list or no argument qualifies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Platform.Composition;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis.Debugger;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.Variables;
using DevExpress.CodeRush.Foundation;

namespace DevExpress.CodeRush.DebugVisualizer.ContextProcessors {
	[Export(typeof(IDebuggerContextProcessor))]
	[Name("Arguments")]
	internal class ArgumentsProcessor : ContextProcessor {
		public override string Name { get { return "Arguments"; } }
		public override async Task<DebuggerContextProcessingResult> ProcessContextAsync(IDebuggerContext previousContext, IDebuggerContext context, DebugScopeChange scopeChange, DebugScopeChange nestedScopeChange) {
			var arguments = await context.GetArgumentsInfoAsync().ConfigureAwait(false);
			if (arguments == null)
				return null;
			var visuals = await ShowCurrentArgumentsAsync(context, scopeChange, nestedScopeChange, arguments).ConfigureAwait(false);
			return visuals;
		}
		public override async Task<DebuggerContextProcessingResult> ReprocessContextAsync(IDebuggerContext context) {
			var arguments = await context.GetArgumentsInfoAsync().ConfigureAwait(false);
			if (arguments == null)
				return null;
			var visuals = InvalidateArgumentValues(context, arguments);
			return visuals;
		}
		async Task<DebuggerContextProcessingResult> ShowCurrentArgumentsAsync(IDebuggerContext context, DebugScopeChange scopeChange, DebugScopeChange nestedScopeChange, IEnumerable<Argument> arguments) {
			DebuggerContextProcessingResult result = null;
			foreach (var argument in arguments) {
				// The result is created before evaluation, so one qualifying argument without
				// visual info still produces a non-null, empty result.
				if (ShouldUpdateArgumentValue(context, scopeChange, nestedScopeChange, argument)) {
					if (result == null)
						result = new DebuggerContextProcessingResult();
					await argument.EvaluateAsync(context.StackFrame, VisualInfoFactory, this.Options, context.CodeGenerator, context.GetSymbolCache(), EvaluateExpressionReason.CurrentStatementEnter).ConfigureAwait(false);
					// Only arguments that are not yet visible get new visual info here; visible
					// ones reuse their current VisualInfo.
					if(!argument.IsVisible)
						argument.CreateVisualInfo(VisualInfoFactory);
					ElementVisualInfo visualInfo = argument.VisualInfo;
					if (visualInfo != null)
						result.Add(visualInfo);
				}
			}
			return result;
		}
		DebuggerContextProcessingResult InvalidateArgumentValues(IDebuggerContext context, IEnumerable<Argument> arguments) {
			DebuggerContextProcessingResult result = null;
			foreach (var argument in arguments) {
				// With SameScope for both changes, a reprocess refreshes only arguments that are
				// not visible or are out or ref arguments.
				if (ShouldUpdateArgumentValue(context, DebugScopeChange.SameScope, DebugScopeChange.SameScope, argument)) {
					argument.UpdateVisualInfo(VisualInfoFactory, this.Options);
					ElementVisualInfo visualInfo = argument.VisualInfo;
					if (visualInfo != null) {
						if (result == null)
							result = new DebuggerContextProcessingResult();
						result.Add(visualInfo);
					}
				}
			}
			return result;
		}
		/// <summary>
		/// The checks run in order and the first match wins. For example, a visible plain argument
		/// returns false in an unchanged scope, returns true when the scope changes, and on a
		/// nested-only change returns true only if IsNested. Out and ref arguments are always
		/// refreshed.
		/// </summary>
		bool ShouldUpdateArgumentValue(IDebuggerContext context, DebugScopeChange scopeChange, DebugScopeChange nestedScopeChange, Argument argument) {
			if (argument == null)
				return false;
			if (!argument.IsVisible)
				return true;
			if (scopeChange.IsChanged())
				return true;
			if (nestedScopeChange.IsChanged() && argument.IsNested)
				return true;
			if (argument.IsOutArgument || argument.IsRefArgument)
				return true;
			return false;
		}
	}
}
