/*
 * A structured if/else. It produces either an if statement or, when both branches leave different
 * values on the evaluation stack, a conditional expression pushed back onto the stack. Both
 * branches start from one saved stack snapshot: the false branch is built first, the snapshot is
 * restored, and then the true branch is built. A statement that cannot be expressed inline is
 * handed to the enclosing block through AdditionalNode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Decompiler.Optimize.Instructions {
    struct IfElseBlock : IIfElseBlock {
        public IfElseBlock(int start, int end, Condition condition, BlockList trueBlocks, BlockList falseBlocks = null) {
            this.Start = start;
            this.End = end;
            this.condition = condition;
            this.trueBlocks = trueBlocks;
            this.falseBlocks = falseBlocks;
        }

        /// <summary>
        /// Each literal is converted toward the other side's stack type, and each side's temporary
        /// statements are inlined into its value. If either side ends up null, the whole attempt
        /// returns null and the caller falls back to an if statement. The result takes the true
        /// side's type, or the false side's when that is null.
        /// </summary>
        private IStackItem TryBuildConditionalExpression(IStackItem trueStackItem, IStackItem falseStackItem, IEnumerable<SyntaxNode> trueNodes, IEnumerable<SyntaxNode> falseNodes, SyntaxNode condition, OptimizeContext context) {
            SyntaxNode left = context.ConvertLiteralExpression(trueStackItem.Node, trueStackItem.Type, falseStackItem.Type);
            SyntaxNode right = context.ConvertLiteralExpression(falseStackItem.Node, falseStackItem.Type, trueStackItem.Type);
            if(trueNodes != null && trueNodes.Count() > 0) {
                left = context.InlineTempVariables(left, trueNodes);
            }
            if(falseNodes != null && falseNodes.Count() > 0) {
                right = context.InlineTempVariables(right, falseNodes);
            }
            if(left == null || right == null) {
                return null;
            }
            return new StackItem(context.CodeGenerator.ConditionalExpression(condition, left, right), trueStackItem.Type ?? falseStackItem.Type);
        }

        public IEnumerable<SyntaxNode> BuildSyntaxNodes(OptimizeContext context) {
            var result = new List<SyntaxNode>();
            SyntaxNode conditionExpression = condition.BuildSyntaxNode(context);
            // The snapshot lets each branch start from the same stack contents.
            Stack<IStackItem> stackState = context.SaveStackState();
            // falseNodes is null when there are no else blocks, and the if statement then has no
            // else part.
            List<SyntaxNode> falseNodes = (falseBlocks == null || falseBlocks.Count == 0) ? null : falseBlocks.BuildSyntaxNodes(context);
            // A node left over by a nested block is appended to this branch's statements and then
            // cleared, so it is emitted only once.
            if(context.AdditionalNode != null) {
                falseNodes.Add(context.AdditionalNode);
                context.AdditionalNode = null;
            }
            Stack<IStackItem> falseStackState = context.SaveStackState();
            context.RestoreStackState(stackState);
            List<SyntaxNode> trueNodes = trueBlocks.BuildSyntaxNodes(context);
            if(context.AdditionalNode != null) {
                trueNodes.Add(context.AdditionalNode);
                context.AdditionalNode = null;
            }
            Stack<IStackItem> trueStackState = context.SaveStackState();
            // Only the top item of each branch's resulting stack is compared, and the comparison
            // is by reference.
            IStackItem trueStackItem = trueStackState.Count == 0 ? null : trueStackState.Pop();
            IStackItem falseStackItem = falseStackState.Count == 0 ? null : falseStackState.Pop();
            if(trueStackItem != null && falseStackItem != null && trueStackItem != falseStackItem) {
                IStackItem conditionalStackItem = TryBuildConditionalExpression(trueStackItem, falseStackItem, trueNodes, falseNodes, conditionExpression, context);
                if(conditionalStackItem == null) {
                    // If no conditional expression can be built, the if statement is deferred to
                    // the enclosing block through AdditionalNode. A ConditionStackItem holding
                    // both values then stands for the result.
                    context.AdditionalNode = context.CodeGenerator.IfStatement(conditionExpression, trueNodes, falseNodes);
                    conditionalStackItem = new ConditionStackItem(trueStackItem, falseStackItem);                                        
                }
                trueStackState.Push(conditionalStackItem);
                context.RestoreStackState(trueStackState);
                // The result is empty here, because the value now lives on the stack and any
                // statement is deferred.
                return result;
            } else {
                result.Add(context.CodeGenerator.IfStatement(conditionExpression, trueNodes, falseNodes));
            }
            return result;
        }

        public int Start { get; private set; }
        public int End { get; private set; }

        private Condition condition;
        private BlockList trueBlocks;
        private BlockList falseBlocks;
    }
}
