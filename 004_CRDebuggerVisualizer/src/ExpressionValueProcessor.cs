/*
 * Tracks the expression trees shown for the current statement and moves them into history when the
 * debugger steps on. At the StatementChanged stage it takes the trees of the statement being left,
 * saves their expansion state, collapses or re-evaluates them, and drops values that only repeat
 * an assignment target. At the CurrentStatement stage it evaluates the new statement's trees,
 * restores their expansion state, and records them together with the scope and statement range.
 * The StatementChanged pass reads the scope and range saved by the preceding CurrentStatement
 * pass, and the ValueChanged handlers added to top nodes are removed on leave or in CleanUp.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;

namespace CR_DebuggerVisualizer
{
    internal class ExpressionValueProcessor : DebuggerContextProcessorBase
    {
        /// <summary>
        /// Trees shown for the statement the debugger is on; set at the end of each
        /// CurrentStatement pass.
        /// </summary>
        private IEnumerable<ExpressionTree> _CurrentActiveExpressionTrees;

        /// <summary>
        /// Trees of the statement just left, kept so later refreshes can invalidate them and
        /// CleanUp can unsubscribe from them.
        /// </summary>
        private IEnumerable<ExpressionTree> _PreviousActiveExpressionTrees;

        /// <summary>
        /// Every expression tree of the context at the last CurrentStatement pass, reused to pick
        /// the active trees when the scope changed but kept the same name.
        /// </summary>
        private IEnumerable<ExpressionTree> _CurrentExpressionTrees;

        /// <summary>
        /// Scope and statement range of the last CurrentStatement pass; the StatementChanged pass
        /// saves expansion state against this file and range.
        /// </summary>
        private IDebugScope _PreviousScope;
        private SourceRange _PreviousStatementRange;

        public override string Name
        {
            get
            {
                return "Expression";
            }
        }

        public override DebugContextProcessorResult ProcessContext(ProcessingStage stage, IDebuggerContext context, bool contextChanged, bool scopeChanged)
        {
            // Without a stack frame nothing can be evaluated, so no stage produces a result.
            if (context.StackFrame == null)
                return null;

            DebugContextProcessorResult result = new DebugContextProcessorResult();

            // A repeated CurrentStatement pass with no context or scope change only refreshes.
            // Both previous and current trees are invalidated and their visuals re-sent, and
            // pending second-phase nodes of the current trees are evaluated first so the refreshed
            // visuals include them.
            if ((stage == ProcessingStage.CurrentStatement) && (!contextChanged && !scopeChanged))
            {
                if (_PreviousActiveExpressionTrees != null)
                    this.InvalidateExpressionTrees(result, _PreviousActiveExpressionTrees);

                if (_CurrentActiveExpressionTrees != null)
                {
                    CalculateSecondPassOfNestedExpressions(context, _CurrentActiveExpressionTrees);
                    this.InvalidateExpressionTrees(result, _CurrentActiveExpressionTrees);
                }

                return result;
            }

            if (stage == ProcessingStage.StatementChanged)
            {
                // _CurrentActiveExpressionTrees is not changed until the next CurrentStatement
                // pass, so during this stage both fields hold the trees being left;
                // RemoveRightSideOfAssignment relies on this when it searches for an assignment
                // target.
                _PreviousActiveExpressionTrees = _CurrentActiveExpressionTrees;

                if (_PreviousActiveExpressionTrees != null)
                {
                    foreach (ExpressionTree tree in _PreviousActiveExpressionTrees)
                    {
                        tree.TopNode.ValueChanged -= ExpressionValueChanged;

                        if (tree.TopNode.IsVisible)
                        {
                            bool evaluationUpdated = false;

                            context.SaveExpansionState(tree, CodeRush.Documents.GetTextDocument(_PreviousScope.FileName), _PreviousStatementRange);

                            // A tree whose top node never evaluated and which has no nested top
                            // nodes has nothing to keep in history, so its visuals are removed.
                            if (tree.TopNode.IsEvaluated || tree.HasNestedTopNodes)
                            {
                                if (this.ShouldCollapseHistoricalExpressionTree(context, tree))
                                    this.CollapseHistoricalExpressionTree(tree);

                                if (this.ShouldUpdateHistoricalExpressionValue(context, tree, scopeChanged))
                                {
                                    // Re-evaluated with the leave reason so the historical value
                                    // reflects the state after the statement ran.
                                    tree.Evaluate(context.StackFrame, context.VSDebugger, context.GetDeclarationCache(), EvaluateExpressionReason.CurrentStatementLeave);
                                    evaluationUpdated = true;
                                }
                            }
                            else
                                RemoveExpressionTree(tree);

                            RemoveRightSideOfAssignment(context, tree);

                            // Nodes that are still visible and evaluated are re-sent only when
                            // their value was just refreshed; every other node gets an empty
                            // visual info at its location.
                            foreach (ExpressionTreeNode node in tree.Nodes)
                            {
                                if (node.IsVisible && node.IsEvaluated)
                                {
                                    if (evaluationUpdated)
                                        result.AddElementVisualInfo(node.VisualInfo);
                                }
                                else
                                    result.AddElementVisualInfo(new ElementVisualInfo(node.Location));
                            }

                        }
                    }
                }
            }

            if (stage == ProcessingStage.CurrentStatement)
            {
                List<ExpressionTree> currentTrees;

                // When the scope changed but keeps the previous name, the active trees are chosen
                // from the trees cached at the last pass so their state carries over; otherwise
                // the context builds them fresh.
                if (scopeChanged && (_PreviousScope != null) && (_PreviousScope.Name == context.Scope.Name))
                    currentTrees = context.GetActiveExpressionTrees(_CurrentExpressionTrees).ToList();
                else
                    currentTrees = context.GetActiveExpressionTrees().ToList();

                foreach (ExpressionTree tree in currentTrees)
                {
                    tree.Evaluate(context.StackFrame, context.VSDebugger, context.GetDeclarationCache(), EvaluateExpressionReason.CurrentStatementEnter);

                    // An unevaluated top node may receive its value later, and the handler then
                    // asks for a refresh.
                    if (!tree.TopNode.IsEvaluated)
                        tree.TopNode.ValueChanged += ExpressionValueChanged;

                    // For a tree whose top node is not yet shown, visual info is created only for
                    // the top node and the nested top nodes, and nested top nodes move to level 1.
                    if (!tree.TopNode.IsVisible)
                    {
                        foreach (ExpressionTreeNode node in tree.Nodes)
                        {
                            if (node.IsNestedTopNode)
                                node.Level = 1;

                            if (node == tree.TopNode || node.IsNestedTopNode)
                                node.CreateVisualInfo();
                        }
                    }

                    context.RestoreExpansionState(tree, CodeRush.Documents.GetTextDocument(context.Scope.FileName));

                    foreach (ElementVisualInfo info in tree.ExpressionVisuals)
                        result.AddElementVisualInfo(info);

                    result.AddExpressionTree(tree);
                }

                // Runs after every tree has been evaluated, so a node that depends on its parent
                // finds that parent evaluated.
                CalculateSecondPassOfNestedExpressions(context, currentTrees);

                _CurrentActiveExpressionTrees = currentTrees;
                _CurrentExpressionTrees = context.GetExpressionTrees().ToList();
                _PreviousScope = context.Scope;
                _PreviousStatementRange = context.StatementRange;
            }

            return result;
        }

        private void InvalidateExpressionTrees(DebugContextProcessorResult result, IEnumerable<ExpressionTree> trees)
        {
            foreach (ExpressionTree tree in trees)
            {
                tree.Invalidate(true);

                foreach (ElementVisualInfo info in tree.ExpressionVisuals)
                    result.AddElementVisualInfo(info);

                result.AddExpressionTree(tree);
            }
        }

        /// <summary>
        /// Re-evaluates nodes that completed a first phase and wait for a second one, but only
        /// those that do not depend on their parent or whose parent is already evaluated; a null
        /// sequence does nothing.
        /// </summary>
        private static void CalculateSecondPassOfNestedExpressions(IDebuggerContext context, IEnumerable<ExpressionTree> sortedActiveExpressionTrees)
        {
            if (sortedActiveExpressionTrees == null)
                return;

            foreach (var tree in sortedActiveExpressionTrees)
                foreach (var node in tree.Nodes)
                    if (node.IsEvaluated && node.EvaluationWaitingForSecondPhase)
                        if (!node.EvaluationDependsOnParent || (node.Parent != null && node.Parent.IsEvaluated))
                            node.Evaluate(context.StackFrame, context.VSDebugger, context.GetDeclarationCache(), EvaluateExpressionReason.CurrentStatementEnter);
        }

        /// <summary>
        /// A historical tree is collapsed unless its range lies inside the new statement's range; a
        /// null tree is never collapsed.
        /// </summary>
        private bool ShouldCollapseHistoricalExpressionTree(IDebuggerContext context, ExpressionTree tree)
        {
            if (tree == null)
                return false;

            if (context.StatementRange.Contains(tree.Range))
                return false;

            return true;
        }

        /// <summary>
        /// True only when the scope is unchanged, the tree lies outside the new statement, and some
        /// top-level or nested top node is evaluated and can change value.
        /// </summary>
        private bool ShouldUpdateHistoricalExpressionValue(IDebuggerContext context, ExpressionTree tree, bool scopeChanged)
        {
            if (scopeChanged) return false;

            if (tree == null)
                return false;

            if (context.StatementRange.Contains(tree.Range))
                return false;

            foreach (ExpressionTreeNode UpdatingNode in tree.Nodes)
            {
                if (UpdatingNode == null) continue;
                if (UpdatingNode.Parent != null && !UpdatingNode.IsNestedTopNode) continue;
                if (UpdatingNode.IsEvaluated && UpdatingNode.CanChangeValue)
                    return true;
            }

            return false;
        }

        private void CollapseHistoricalExpressionTree(ExpressionTree tree)
        {
            tree.Collapse();
        }

        /// <summary>
        /// Compares the tree's value with the target it was assigned to. A local whose range
        /// contains the target is checked first: on equal values the adornments merge into the
        /// local's visual and the tree is removed, and no tree search follows even when the values
        /// differ. Without such a local, an active tree whose range equals the target is checked
        /// the same way.
        /// </summary>
        private void RemoveRightSideOfAssignment(IDebuggerContext context, ExpressionTree tree)
        {
            if (!tree.AssignedToRange.IsEmpty)
            {
                DebugLocalInfo localInfo = context.GetLocalsInfo().FirstOrDefault(i => i.Range.Contains(tree.AssignedToRange));

                if (localInfo != null)
                {
                    if (localInfo.Value.IsEvaluated && localInfo.Value.Value == tree.TopNode.EvaluatedValue)
                    {
                        if (localInfo.IsVisible)
                            localInfo.VisualInfo.MergeExpressionValueAdornments(tree.TopNode.VisualInfo);

                        this.RemoveExpressionTree(tree);
                    }

                    return;
                }

                ExpressionTree assigmenTree = _CurrentActiveExpressionTrees.FirstOrDefault(t => t.Range == tree.AssignedToRange);

                if ((assigmenTree != null) && 
                    (assigmenTree.TopNode.IsEvaluated && assigmenTree.TopNode.EvaluatedValue == tree.TopNode.EvaluatedValue))
                {
                    if (assigmenTree.IsVisible)
                        assigmenTree.TopNode.VisualInfo.MergeExpressionValueAdornments(tree.TopNode.VisualInfo);

                    this.RemoveExpressionTree(tree);
                }
            }
        }

        /// <summary>
        /// Evaluated nested top nodes stay shown on their own at level 1; every other node loses
        /// its visual info.
        /// </summary>
        private void RemoveExpressionTree(ExpressionTree tree)
        {
            foreach (ExpressionTreeNode node in tree.Nodes)
            {
                if (node.IsNestedTopNode && node.IsEvaluated)
                    node.Level = 1;
                else
                    node.RemoveVisualInfo();
            }
        }

        private void ExpressionValueChanged(object sender, EventArgs e)
        {
            this.OnNeedRefresh(e);
        }

        /// <summary>
        /// Unsubscribes from the top nodes of both the current and previous trees before clearing
        /// both fields.
        /// </summary>
        public override void CleanUp()
        {
            if (_PreviousActiveExpressionTrees != null)
                foreach (ExpressionTree tree in _PreviousActiveExpressionTrees)
                    tree.TopNode.ValueChanged -= ExpressionValueChanged;

            if (_CurrentActiveExpressionTrees != null)
                foreach (ExpressionTree tree in _CurrentActiveExpressionTrees)
                    tree.TopNode.ValueChanged -= ExpressionValueChanged;

            _PreviousActiveExpressionTrees = null;
            _CurrentActiveExpressionTrees = null;

            base.CleanUp();
        }
    }
}
