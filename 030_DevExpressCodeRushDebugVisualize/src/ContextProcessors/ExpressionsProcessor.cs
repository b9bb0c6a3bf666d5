/*
 * Exported debugger context processor, ordered after Locals and Arguments, that keeps the
 * expression trees for the current and previous statements up to date. On each step,
 * ProcessContextAsync first walks the previous context's visible trees. For each one it may
 * remove, collapse or re-evaluate the tree, or fold an assignment's right side into its target,
 * and it reports emptied or re-evaluated visuals. It then evaluates and shows the current
 * context's active trees and runs a second pass over nodes whose evaluation was deferred.
 * ReprocessContextAsync does no first-phase evaluation: it runs only that second pass and then
 * invalidates every active tree's visuals.
 */
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
using DevExpress.CodeRush.Platform.Composition;
using DevExpress.CodeRush.Platform.Debugger;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Platform.Diagnostics;

namespace DevExpress.CodeRush.DebugVisualizer.ContextProcessors
{
	[Export(typeof(IDebuggerContextProcessor))]
	[Order(After = @"Locals")]
	[Order(After = @"Arguments")]
	[Platform.Composition.Name(@"Expressions")]
	class ExpressionsProcessor : ContextProcessor
	{
		#region Name
		public override string Name
		{
			get { return "Expressions"; }
		}
		#endregion

		#region Process Context (override)
		/// <summary>
		/// Returns null when there is no stack frame. Otherwise the result holds visuals from both
		/// the historical pass and the current pass.
		/// </summary>
		public override async Task<DebuggerContextProcessingResult> ProcessContextAsync(IDebuggerContext previousContext, IDebuggerContext context, DebugScopeChange scopeChange, DebugScopeChange nestedScopeChange)
		{
			if (context.StackFrame == null)
				return null;

			DebuggerContextProcessingResult result = new DebuggerContextProcessingResult();
			if (previousContext != null)
			{
				List<ExpressionTree> previousActiveExpressionTrees = (await previousContext.GetActiveExpressionTreesAsync(false).ConfigureAwait(false))?.ToList();
				if (previousActiveExpressionTrees != null)
				{
					foreach (ExpressionTree tree in previousActiveExpressionTrees)
					{
						// Hidden trees are skipped entirely, so none of the remove, collapse or
						// update rules below apply to them.
						if (!tree.TopNode.IsVisible)
							continue;
						// Empty visuals are always reported so the display can clear them.
						// Non-empty evaluated visuals are reported only when this tree was
						// re-evaluated in this step.
						bool includeVisibleNodes = false;
						// The remove and collapse checks are independent: a tree outside the
						// current statement can be both removed and collapsed.
						if (ShouldRemoveHistoricalTree(context, tree, scopeChange, nestedScopeChange))
							RemoveExpressionTree(tree);
						if (ShouldCollapseHistoricalExpressionTree(context, tree))
							CollapseHistoricalExpressionTree(tree);
						if (ShouldUpdateHistoricalExpressionValue(context, tree, scopeChange, nestedScopeChange))
						{
							// Re-evaluated against the new stack frame with the
							// CurrentStatementLeave reason, so the shown value is the one after
							// the statement ran.
							await tree.EvaluateAsync(VisualInfoFactory, Options, context.StackFrame, context.CodeGenerator, context.GetSymbolCache(), EvaluateExpressionReason.CurrentStatementLeave, Output).ConfigureAwait(false);
							includeVisibleNodes = true;
						}
						// This runs after the re-evaluation above, so the value compared with the
						// assignment target is the updated one.
						if (ShouldRemoveRightSideOfAssignment(context, tree, scopeChange, nestedScopeChange))
							await RemoveRightSideOfAssignment(context, tree, previousActiveExpressionTrees).ConfigureAwait(false);
						foreach (ElementVisualInfo visual in tree.ExpressionVisuals)
						{
							if (visual.IsEmpty)
								result.Add(visual);
							else if (includeVisibleNodes)
							{
								if (visual.ValueAdornment.IsEvaluated)
									result.Add(visual);
							}
						}
					}
				}
			}

			List<ExpressionTree> activeExpressionTrees;
			// When both contexts share a scope name, the previous context's trees are handed to
			// the lookup. On a scope change, or with no previous context, only the flag is passed.
			if (previousContext?.Scope?.Name == context.Scope.Name)
				activeExpressionTrees = (await context.GetActiveExpressionTreesAsync(true, await previousContext.GetExpressionTreesAsync().ConfigureAwait(false)).ConfigureAwait(false)).ToList();
			else
				activeExpressionTrees = (await context.GetActiveExpressionTreesAsync(true).ConfigureAwait(false)).ToList();
			foreach (ExpressionTree tree in activeExpressionTrees)
			{
				// Drops adornments merged in by earlier assignment folding before the fresh
				// evaluation replaces them.
				tree.TopNode.VisualInfo?.ClearMergedExpressionValueAdornments();
				await tree.EvaluateAsync(VisualInfoFactory, Options, context.StackFrame, context.CodeGenerator, context.GetSymbolCache(), EvaluateExpressionReason.CurrentStatementEnter, Output).ConfigureAwait(false);
				// Literal trees that are hidden stay hidden.
				if (!tree.IsVisible && !tree.IsLiteral)
					tree.Show(VisualInfoFactory, Options);
				foreach (ElementVisualInfo visual in tree.ExpressionVisuals)
					result.Add(visual);
				result.Add(tree);
			}
			// Runs only after every tree's first evaluation, so nodes that depend on a parent find
			// the parent already evaluated.
			CalculateSecondPassOfNestedExpressions(context, activeExpressionTrees);
			return result;
		}
		#endregion

		#region Reprocess Context (override)
		/// <summary>
		/// Returns null when there is no stack frame or no active trees.
		/// </summary>
		public override async Task<DebuggerContextProcessingResult> ReprocessContextAsync(IDebuggerContext context)
		{
			if (context.StackFrame == null)
				return null;

			IEnumerable<ExpressionTree> expressionTrees = await context.GetActiveExpressionTreesAsync(false).ConfigureAwait(false);
			if (expressionTrees == null)
				return null;
			CalculateSecondPassOfNestedExpressions(context, expressionTrees);
			DebuggerContextProcessingResult result = new DebuggerContextProcessingResult();
			InvalidateExpressionTrees(result, expressionTrees);
			return result;
		}

		void InvalidateExpressionTrees(DebuggerContextProcessingResult result, IEnumerable<ExpressionTree> trees)
		{
			foreach (ExpressionTree tree in trees)
			{
				tree.Invalidate(VisualInfoFactory, Options);
				foreach (ElementVisualInfo visual in tree.ExpressionVisuals)
					result.Add(visual);
				result.Add(tree);
			}
		}

		/// <summary>
		/// For each node, re-evaluation happens only if the node is already evaluated and is
		/// flagged as waiting for the second phase. If it depends on its parent, that parent must
		/// also exist and be evaluated; otherwise the node is left as is.
		/// </summary>
		void CalculateSecondPassOfNestedExpressions(IDebuggerContext context, IEnumerable<ExpressionTree> sortedActiveExpressionTrees)
		{
			if (sortedActiveExpressionTrees == null)
				return;

			foreach (ExpressionTree tree in sortedActiveExpressionTrees)
			{
				tree.TopNode.Accept(
					async node =>
					{
						if (!node.IsEvaluated)
							return;
						if (!node.EvaluationWaitingForSecondPhase)
							return;
						if (node.EvaluationDependsOnParent)
						{
							if (node.Parent == null)
								return;
							if (!node.Parent.IsEvaluated)
								return;
						}
						await node.EvaluateAsync(VisualInfoFactory, Options, context.StackFrame, context.CodeGenerator, context.GetSymbolCache(), EvaluateExpressionReason.CurrentStatementEnter, Output).ConfigureAwait(false);
					}
				);
			}
		}
		#endregion


		#region ShouldRemoveHistoricalTree()
		/// <summary>
		/// Any scope change removes every tree. A tree inside the current statement is kept.
		/// Otherwise it is kept only if its top node was evaluated, threw, or the tree has nested
		/// top nodes.
		/// </summary>
		bool ShouldRemoveHistoricalTree(IDebuggerContext context, ExpressionTree tree, DebugScopeChange scopeChange, DebugScopeChange nestedScopeChange)
		{
			if (tree == null)
				return false;
			if (scopeChange.IsChanged())
				return true;
			if (context.CurrentStatementSpan.Contains(tree.Span))
				return false;
			if (tree.TopNode.IsEvaluated || tree.TopNode.EvaluationThrewException || tree.HasNestedTopNodes)
				return false;
			return true;
		}
		#endregion
		#region ShouldCollapseHistoricalExpressionTree()
		/// <summary>
		/// Every tree whose span lies outside the current statement span is collapsed.
		/// </summary>
		bool ShouldCollapseHistoricalExpressionTree(IDebuggerContext context, ExpressionTree tree)
		{
			if (tree == null)
				return false;
			if (context.CurrentStatementSpan.Contains(tree.Span))
				return false;
			return true;
		}
		#endregion
		#region ShouldRemoveRightSideOfAssignment()
		/// <summary>
		/// Returns false on a scope change, for a tree inside the current statement, or when the
		/// tree has no assignment target span.
		/// </summary>
		bool ShouldRemoveRightSideOfAssignment(IDebuggerContext context, ExpressionTree tree, DebugScopeChange scopeChange, DebugScopeChange nestedScopeChange)
		{
			if (scopeChange.IsChanged())
				return false;
			if (tree == null)
				return false;
			if (context.CurrentStatementSpan.Contains(tree.Span))
				return false;
			if (tree.AssignedToSpan.IsEmpty)
				return false;
			return true;
		}
		#endregion
		#region ShouldUpdateHistoricalExpressionValue()
		/// <summary>
		/// A change in either scope blocks the update, as does a context that cannot process the
		/// previous frame. Otherwise the update needs an evaluated, thrown, or nested-top-node tree
		/// with at least one visible node that can change value.
		/// </summary>
		bool ShouldUpdateHistoricalExpressionValue(IDebuggerContext context, ExpressionTree tree, DebugScopeChange scopeChange, DebugScopeChange nestedScopeChange)
		{
			if (scopeChange.IsChanged() || nestedScopeChange.IsChanged())
				return false;
			if (tree == null)
				return false;
			if (context.CurrentStatementSpan.Contains(tree.Span))
				return false;
			if (!context.CanProcessPreviousFrame)
				return false;

			if (tree.TopNode.IsEvaluated || tree.TopNode.EvaluationThrewException || tree.HasNestedTopNodes)
				return (tree.TopNode.FindNode(n => n.IsVisible && n.CanChangeValue) != null);
			return false;
		}
		#endregion
		#region CollapseHistoricalExpressionTree()
		void CollapseHistoricalExpressionTree(ExpressionTree tree)
		{
			tree.Collapse();
		}
		#endregion

		/// <summary>
		/// First looks for a local whose span contains the assignment target. If such a local is
		/// found, the method returns after handling it, whether or not its value matches. Only when
		/// no local matches does it look for an active tree whose span equals the target exactly.
		/// On a value match, the right side's adornments are merged into the target's visual and
		/// the right-side tree is removed.
		/// </summary>
		async Task RemoveRightSideOfAssignment(IDebuggerContext context, ExpressionTree tree, IEnumerable<ExpressionTree> activeExpressionTrees)
		{
			if (tree.AssignedToSpan.IsEmpty)
				return;

			DevExpress.CodeRush.DebugVisualizer.Variables.Local leftSideLocalInfo = (await context.GetLocalsInfoAsync().ConfigureAwait(false))?.FirstOrDefault((i) => i.Span.Contains(tree.AssignedToSpan));
			if (leftSideLocalInfo != null)
			{
				if (leftSideLocalInfo.Info.Evaluation.HasValue && (leftSideLocalInfo.Info.Evaluation.Value == tree.TopNode.EvaluatedValue))
				{
					if (leftSideLocalInfo.IsVisible)
						leftSideLocalInfo.VisualInfo.MergeExpressionValueAdornments(tree.TopNode.VisualInfo);
					RemoveExpressionTree(tree);
				}
				return;
			}

			ExpressionTree leftSideTree = activeExpressionTrees.FirstOrDefault((t) => t.Span == tree.AssignedToSpan);
			if (leftSideTree != null)
			{
				if ((leftSideTree.TopNode.IsEvaluated) && (leftSideTree.TopNode.EvaluatedValue == tree.TopNode.EvaluatedValue))
				{
					if (leftSideTree.IsVisible)
						leftSideTree.TopNode.VisualInfo.MergeExpressionValueAdornments(tree.TopNode.VisualInfo);
					RemoveExpressionTree(tree);
				}
			}
		}

		#region RemoveExpressionTree()
		/// <summary>
		/// Evaluated nested top nodes keep their visuals and are moved to level 1. Every other node
		/// in the tree loses its visual info.
		/// </summary>
		void RemoveExpressionTree(ExpressionTree tree)
		{
			tree.TopNode.Accept(
				toRemove =>
				{
					if (toRemove.IsNestedTopNode && toRemove.IsEvaluated)
					{
						toRemove.Level = 1;
					}
					else
						toRemove.RemoveVisualInfo();
				}
			);
		}
		#endregion
		#region ExpressionValueChanged()
		/// <summary>
		/// Exceptions raised by the refresh are logged and not rethrown.
		/// </summary>
		void ExpressionValueChanged(object sender, EventArgs e)
		{
			try
			{
				OnNeedRefresh(e);
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
			}
		}
		#endregion
		#region CleanUp()
		public override void CleanUp()
		{
			base.CleanUp();
		}
		#endregion
	}
}
