/*
 * A structured do-while loop. The body blocks become the loop statements, and the branch
 * instruction at the bottom is processed into the loop condition.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Decompiler.Optimize.Instructions {
    struct DoWhileLoopBlock : IDoWhileLoopBlock {
        public DoWhileLoopBlock(int start, int end, IBranch branch, BlockList bodyBlocks) {
            this.Start = start;
            this.End = end;
            this.branch = branch;
            this.bodyBlocks = bodyBlocks;
        }

        public IEnumerable<SyntaxNode> BuildSyntaxNodes(OptimizeContext context) {
            List<SyntaxNode> statements = bodyBlocks.BuildSyntaxNodes(context);
            // The condition is processed after the body, matching IL order, where the test branch
            // follows the body.
            SyntaxNode expression = context.ProcessInstruction(branch.Instruction);
            return new List<SyntaxNode>() { context.CodeGenerator.DoStatement(statements, expression) };
        }

        public int Start { get; private set; }
        public int End { get; private set; }
        
        private IBranch branch;
        private BlockList bodyBlocks;
    }
}
