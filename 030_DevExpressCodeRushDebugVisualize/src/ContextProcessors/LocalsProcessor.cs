/*
 * Exported debugger context processor named Locals, ordered after Arguments, that displays values
 * only for foreach iteration variables and query identifiers. When the previous frame can be
 * processed and neither scope changed, ProcessContextAsync first re-evaluates the previous
 * statement's locals. It then threads that result into ShowCurrentLocalsAsync, so both passes add
 * to one result. ReprocessContextAsync refreshes the visuals of all active locals without
 * re-evaluating them. Results are created lazily, so a step can return null.
 */
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.Variables;
using DevExpress.CodeRush.Platform.Composition;
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeRush.VisualStudio;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.DebugVisualizer.ContextProcessors
{
	[Export(typeof(IDebuggerContextProcessor))]
	[Platform.Composition.Name(@"Locals")]
	[Order(After = @"Arguments")]
	class LocalsProcessor : ContextProcessor
	{
		#region Name
		public override string Name
		{
			get { return "Locals"; }
		}
		#endregion

		#region Reprocess Context (override)
		public override Task<DebuggerContextProcessingResult> ReprocessContextAsync(IDebuggerContext context)
		{
			return InvalidateAllLocals(context);
		}
		#endregion

		#region ProcessContext() (override)
		/// <summary>
		/// The result starts null and stays null when the historical update is skipped or finds
		/// nothing to update.
		/// </summary>
		public override async Task<DebuggerContextProcessingResult> ProcessContextAsync(IDebuggerContext previousContext, IDebuggerContext context, DebugScopeChange scopeChange, DebugScopeChange nestedScopeChange)
		{
			DebuggerContextProcessingResult result = null;
			if (context.CanProcessPreviousFrame && !scopeChange.IsChanged() && !nestedScopeChange.IsChanged())
				result = await UpdatePreviousLocalsAsync(previousContext, context).ConfigureAwait(false);

			return await ShowCurrentLocalsAsync(previousContext, context, scopeChange, result).ConfigureAwait(false);
		}
		#endregion

		async Task<DebuggerContextProcessingResult> ShowCurrentLocalsAsync(IDebuggerContext previousContext, IDebuggerContext context, DebugScopeChange scopeChange, DebuggerContextProcessingResult result)
		{
			IEnumerable<Local> localsInfo;
			// Same scope-name rule as for expressions: the previous locals are passed to the
			// lookup only when the scope name is unchanged.
			if (previousContext?.Scope?.Name == context.Scope.Name)
				localsInfo = (await context.GetActiveLocalsInfoAsync(await previousContext.GetLocalsInfoAsync().ConfigureAwait(false)).ConfigureAwait(false)).ToList();
			else
				localsInfo = (await context.GetActiveLocalsInfoAsync().ConfigureAwait(false)).ToList();
			foreach (Local localInfo in localsInfo)
			{
				localInfo.VisualInfo?.ClearMergedExpressionValueAdornments();
				// Every active local is evaluated, but visuals are created and reported only for
				// those accepted by ShouldShowLocal.
				await localInfo.EvaluateAsync(context.StackFrame, VisualInfoFactory, Options, context.CodeGenerator, context.GetSymbolCache(), EvaluateExpressionReason.CurrentStatementEnter).ConfigureAwait(false);
				if (ShouldShowLocal(localInfo))
				{
					if (result == null)
						result = new DebuggerContextProcessingResult();
					if (!localInfo.IsVisible)
						localInfo.CreateVisualInfo(VisualInfoFactory);
					ElementVisualInfo visual = localInfo.VisualInfo;
					if (visual != null)
						result.Add(visual);
				}
			}

			return result;
		}

		bool ShouldShowLocal(Local local)
		{
			if (local.IsForeachIterator || local.IsQueryIdentifier)
				return true;
			return false;
		}

		/// <summary>
		/// Returns null when the previous context has no active locals or none qualifies for an
		/// update.
		/// </summary>
		async Task<DebuggerContextProcessingResult> UpdatePreviousLocalsAsync(IDebuggerContext previousContext, IDebuggerContext context)
		{
			DebuggerContextProcessingResult result = null;
			IEnumerable<Local> localsInfo = await previousContext.GetActiveLocalsInfoAsync().ConfigureAwait(false);
			if (localsInfo != null)
			{
				foreach (Local localInfo in localsInfo)
				{
					if (ShouldUpdateHistoricalLocalValue(context, localInfo))
					{
						if (result == null)
							result = new DebuggerContextProcessingResult();
						// Evaluated against the new frame with the CurrentStatementLeave reason,
						// giving the value after the previous statement ran.
						await localInfo.EvaluateAsync(context.StackFrame, VisualInfoFactory, Options, context.CodeGenerator, context.GetSymbolCache(), EvaluateExpressionReason.CurrentStatementLeave).ConfigureAwait(false);
						if (!localInfo.IsVisible)
							localInfo.CreateVisualInfo(VisualInfoFactory);
						ElementVisualInfo visualInfo = localInfo.VisualInfo;
						if (visualInfo != null)
							result.Add(visualInfo);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Skips null locals and query identifiers that come from a query clause identifier. It
		/// also skips locals whose name span lies inside the current statement span.
		/// </summary>
		bool ShouldUpdateHistoricalLocalValue(IDebuggerContext context, Local local)
		{
			if (local == null)
				return false;

			if (local.IsQueryIdentifier && local.IsFromQueryClauseIdentifier)
				return false;

			if (!context.CanProcessPreviousFrame)
				return false;

			return (!context.CurrentStatementSpan.Contains(local.NameSpan));
		}

		/// <summary>
		/// Calls UpdateVisualInfo instead of evaluating. The result is created as soon as any local
		/// exists, so it can be empty but non-null when every visual is null.
		/// </summary>
		async Task<DebuggerContextProcessingResult> InvalidateAllLocals(IDebuggerContext context)
		{
			DebuggerContextProcessingResult result = null;
			IEnumerable<Local> localsInfo = await context.GetActiveLocalsInfoAsync().ConfigureAwait(false);
			if (localsInfo != null)
			{
				foreach (Local localInfo in localsInfo)
				{
					if (result == null)
						result = new DebuggerContextProcessingResult();
					localInfo.UpdateVisualInfo(VisualInfoFactory, Options);
					ElementVisualInfo visual = localInfo.VisualInfo;
					if (visual != null)
						result.Add(visual);
				}
			}
			return result;
		}
	}
}
