/*
 * A structured while loop. The condition blocks produce the loop condition: the last block's
 * branch instruction becomes the test, and statements from the earlier blocks are inlined into it.
 * The body blocks become the loop statements. The loop is registered with the context as the
 * enclosing block while it is built, and is removed in finally even if building throws.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Metadata.MethodBody;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Decompiler.Optimize.Instructions {
    struct WhileLoopBlock : IWhileLoopBlock {
        public WhileLoopBlock(int start, int end, BlockList conditionBlocks, BlockList bodyBlocks) {
            Start = start;
            End = end;
            this.conditionBlocks = conditionBlocks;
            this.bodyBlocks = bodyBlocks;
        }
        public IEnumerable<SyntaxNode> BuildSyntaxNodes(OptimizeContext context) {
            try {
                context.StartEnclosingBlock(this);
                SyntaxNode conditionExpression = null;
                List<SyntaxNode> conditionStatements = new List<SyntaxNode>();
                for(int i = 0; i < conditionBlocks.Count; i++) {
                    if(i == conditionBlocks.Count - 1) {
                        // The last condition block is cast to IBranch, so it must be one; its
                        // instruction is processed into the test instead of being built as
                        // statements.
                        conditionExpression = context.ProcessInstruction(((IBranch)conditionBlocks[i]).Instruction);
                    } else {
                        IEnumerable<SyntaxNode> statements = conditionBlocks[i].BuildSyntaxNodes(context);
                        conditionStatements.AddRange(statements);
                    }
                }

                if(conditionStatements.Count > 0) {
                    // Statements computed before the test, such as a temporary assigned and then
                    // compared, are folded into the condition expression.
                    conditionExpression = context.InlineTempVariables(conditionExpression, conditionStatements);
                }

                // A null condition, from having no condition blocks or from failed inlining,
                // throws.
                if(conditionExpression == null) {
                    throw new Exception();
                }

                var result = new List<SyntaxNode>();
                // The body is built after the condition, while the loop is still registered as the
                // enclosing block.
                List<SyntaxNode> statements2 = bodyBlocks.BuildSyntaxNodes(context);
                result.Add(context.CodeGenerator.WhileStatement(conditionExpression, statements2));
                return result;
            } finally {
                context.EndEnclosingBlock(this);
            }
        }

        public int Start { get; private set; }
        public int End { get; private set; }
        public BlockList ConditionBlocks { get { return conditionBlocks; } }
        public BlockList BodyBlocks { get { return bodyBlocks; } }

        private BlockList conditionBlocks;
        private BlockList bodyBlocks;
    }
}
