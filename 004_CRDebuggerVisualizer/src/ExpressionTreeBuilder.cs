/*
 * Builds an ExpressionTree for a parsed expression, after first obtaining a tree for the enclosing
 * expression so the new tree can be linked to it as parent. CreateNodes walks the expression and
 * its sub-nodes recursively. An expression that can be visualized becomes its own node and
 * registers its result on its parent's ExpressionInfo. Any other expression is folded into the
 * nearest visualized ancestor as decoration plus a result. One analyzedExpressions dictionary is
 * passed through every CreateNodes call of a tree. With TreeBuilderOptions.TopNodeOnly, each
 * expression counts as visualizable and none is expanded.
 */
namespace CR_DebuggerVisualizer
{
    #region Using Directives

    using DevExpress.CodeRush.StructuralParser;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    #endregion Using Directives

    internal static class ExpressionTreeBuilder
    {
        public static ExpressionTree BuildExpressionTree<TExpression>(IDebuggerContext context, TExpression expression, SourceRange statementRange, SourceRange assignedToRange, IDeclarationCache declarationCache, IExpressionResultFactory resultFactory, TreeBuilderOptions options)
          where TExpression : class
        {
            return BuildExpressionTree<TExpression>(context, expression, statementRange, assignedToRange, declarationCache, resultFactory, options, new Dictionary<IExpression, ExpressionPurity>());
        }

        public static ExpressionTree BuildExpressionTree<TExpression>(IDebuggerContext context, TExpression expression, SourceRange statementRange, SourceRange assignedToRange, IDeclarationCache declarationCache, IExpressionResultFactory resultFactory, TreeBuilderOptions options, Dictionary<IExpression, ExpressionPurity> analyzedExpressions)
          where TExpression : class
        {
            // No tree is built without an expression or a result factory.
            if (expression == null || resultFactory == null) return null;

            ExpressionTree parentTree = null;
            DevExpress.CodeRush.Core.TextDocument document = null;
            // Without a context the tree gets the default engine, no document and no parent tree.
            IVSDebuggerEngine vsDebugger = KnownVSDebuggerEngines.Default;
            if (context != null)
            {
                document = context.TextDocument;
                vsDebugger = context.VSDebugger;

                TExpression expressionParentWithExpression = ExpressionUtils.GetParentWithExpression(expression);
                if (expressionParentWithExpression != null)
                {
                    SourceRange parentRange = ExpressionUtils.GetRange(expressionParentWithExpression);
                    // A tree the context already knows for the enclosing range is reused.
                    // Otherwise one is built recursively, which in turn looks for its own
                    // enclosing expression, so the whole enclosing chain gets trees. That build
                    // uses the parent's range as statement range, an empty assigned-to range and a
                    // fresh analyzedExpressions dictionary.
                    parentTree = context.GetKnownTopExpressionTree(parentRange, resultFactory);
                    if (parentTree == null)
                        parentTree = BuildExpressionTree(context, expressionParentWithExpression, parentRange, SourceRange.Empty, declarationCache, resultFactory, options);
                }
            }

            return BuildExpressionTreeCore(document, parentTree, expression, statementRange, assignedToRange, declarationCache, vsDebugger, resultFactory, options, analyzedExpressions);
        }

        private static ExpressionTree BuildExpressionTreeCore<TExpression>(DevExpress.CodeRush.Core.TextDocument document, ExpressionTree parentTree, TExpression expression, SourceRange statementRange, SourceRange assignedToRange, IDeclarationCache cache, IVSDebuggerEngine vsDebugger, IExpressionResultFactory resultFactory, TreeBuilderOptions options, Dictionary<IExpression, ExpressionPurity> analyzedExpressions)
        {
            List<ExpressionTreeNode> nodes = new List<ExpressionTreeNode>();
            // Starts with no parent node; nodes are appended parent before children, and the
            // ExpressionTree constructor re-sorts them.
            CreateNodes(expression, cache, vsDebugger, resultFactory, null, null, null, false, analyzedExpressions, options, nodes);
            return new ExpressionTree(nodes, statementRange, assignedToRange, document, parentTree);
        }

        private static void CreateNodes<TExpression>(TExpression expression, IDeclarationCache declarationCache, IVSDebuggerEngine vsDebugger, IExpressionResultFactory resultFactory, ExpressionTreeNode parentNode, ExpressionInfo parentNodeInfo, string parentCodeTemplate, bool isQualifier, Dictionary<IExpression, ExpressionPurity> analyzedExpressions, TreeBuilderOptions options, List<ExpressionTreeNode> nodes)
        {
            bool canBeVisualized = (options == TreeBuilderOptions.TopNodeOnly || ExpressionUtils.CanBeVisualized(expression, declarationCache));
            ExpressionTreeNode node = null;
            ExpressionInfo nodeInfo = null;

            ExpressionInfo expressionInfo = ExpressionUtils.GetExpressionInfo(expression, declarationCache, vsDebugger);

            if (canBeVisualized)
            {
                // Under TopNodeOnly the expression is not expanded.
                if (options != TreeBuilderOptions.TopNodeOnly)
                    ExpressionUtils.Expand(expression, expressionInfo, declarationCache, vsDebugger);

                List<ExpressionDecor> epseCalls = new List<ExpressionDecor>();
                IEnumerable<ExpressionPurity> epses = ExpressionUtils.GetEpseCalls(expression, analyzedExpressions, declarationCache, vsDebugger);
                foreach (ExpressionPurity epse in epses)
                {
                    epseCalls.Add(new ExpressionDecor(epse.EpseCallRange, epse.CanBeCleared));
                }
                // Debugger evaluation is refused when any epse call carries the
                // CannotEvaluateWithDebugger flag.
                bool canEvaluateWithDebugger = !epses.Any(c => c.IsPure.HasFlag(Purity.CannotEvaluateWithDebugger));
                IExpressionResult expressionResult = resultFactory.CreateResult(expressionInfo, canEvaluateWithDebugger);
                node = new ExpressionTreeNode(parentNode, expressionInfo, expressionResult, epseCalls);
                nodeInfo = expressionInfo;
                // The child's result is registered on the parent's info with the child's code
                // template and qualifier flag.
                if (parentNodeInfo != null)
                    parentNodeInfo.Add(parentCodeTemplate, expressionResult, isQualifier);
                nodes.Add(node);
            }
            else
            {
                // A non-visualizable expression adds no node; its children attach to the parent
                // node and parent info instead.
                node = parentNode;
                nodeInfo = parentNodeInfo;
                if (parentNodeInfo != null)
                {
                    // Its source text is shown as decoration on the parent, and its result is
                    // still registered there. When there is no parent, nothing is recorded, and
                    // its children get a null parent node.
                    parentNodeInfo.Add(new ExpressionDecor(expressionInfo.Range, expressionInfo.SourceCode));
                    bool canEvaluateWithDebugger = !ExpressionUtils.GetEpseCalls(expression, analyzedExpressions, declarationCache, vsDebugger).Any(c => c.IsPure.HasFlag(Purity.CannotEvaluateWithDebugger));
                    IExpressionResult expressionResult = resultFactory.CreateResult(expressionInfo, canEvaluateWithDebugger);
                    parentNodeInfo.Add(parentCodeTemplate, expressionResult, isQualifier);
                }
            }

            foreach (ExpressionTreeNodeData childExpressionData in expressionInfo.SubNodes)
            {
                // Each sub-expression recurses with the node and info chosen above as its parent.
                CreateNodes(childExpressionData.Expression, declarationCache, vsDebugger, resultFactory, node, nodeInfo, childExpressionData.ParentCodeTemplate, childExpressionData.IsQualifier, analyzedExpressions, options, nodes);
            }
        }
    }
}
