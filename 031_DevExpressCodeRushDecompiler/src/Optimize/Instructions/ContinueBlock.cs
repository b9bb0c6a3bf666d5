/*
 * Emits a loop continue statement for a branch and wraps it in an if when the branch is
 * conditional. Start and End come from the wrapped branch, so the block covers exactly the
 * branch's instruction range.
 */
using Microsoft.CodeAnalysis;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Decompiler.Optimize.Instructions {
    struct ContinueBlock : IContinueBlock {
        private IBranch branch;

        public ContinueBlock(IBranch branch, ExitKind kind) {
            this.branch = branch;
            this.Kind = kind;
        }

        /// <summary>
        /// The kind picks which continue form the code generator produces for While, Do or For
        /// loops.
        /// </summary>
        public IEnumerable<SyntaxNode> BuildSyntaxNodes(OptimizeContext context) {
            SyntaxNode continueNode = null;
            switch (Kind) {
                case ExitKind.While:
                    continueNode = context.CodeGenerator.ContinueWhileStatement();
                    break;
                case ExitKind.Do:
                    continueNode = context.CodeGenerator.ContinueDoStatement();
                    break;
                case ExitKind.For:
                    continueNode = context.CodeGenerator.ContinueForStatement();
                    break;
            }
            List<SyntaxNode> nodes = new List<SyntaxNode> { continueNode };
            // For a conditional branch, the branch instruction supplies the condition and the
            // result is an if statement around the continue. If no expression comes back, the bare
            // continue is returned.
            if (branch.IsConditional) {
                var condition = context.ProcessInstruction(branch.Instruction);
                if (condition != null)
                    return new List<SyntaxNode> { context.CodeGenerator.IfStatement(condition, nodes) };
            }
            return nodes;
        }

        public int Start {
            get {
                return branch.Start;
            }
        }

        public int End {
            get {
                return branch.End;
            }
        }
        public ExitKind Kind { get; private set; }

    }
}
