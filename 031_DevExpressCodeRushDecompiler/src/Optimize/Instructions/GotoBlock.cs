/*
 * Emits a goto to the label of a target block, wrapped in an if when the branch is conditional.
 * Its range is the range of the branch.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using DevExpress.CodeRush.Metadata.MethodBody;

namespace DevExpress.CodeRush.Decompiler.Optimize.Instructions {
    struct GotoBlock : IGotoBlock {
        private IBranch branch;
        private ILabelBlock label;

        public GotoBlock(IBranch branch, ILabelBlock label) {
            this.branch = branch;
            this.label = label;
        }

        public IEnumerable<SyntaxNode> BuildSyntaxNodes(OptimizeContext context) {
            // The context supplies the label name for the target label block, which is the same
            // lookup LabelBlock uses, so the goto and its label statement share one name.
            SyntaxNode gotoNode = context.CodeGenerator.GotoStatement(context.GetLabel(label));
            List<SyntaxNode> nodes = new List<SyntaxNode> { gotoNode };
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
    }
}
