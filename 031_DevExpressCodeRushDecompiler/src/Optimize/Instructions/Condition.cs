/*
 * Represents a boolean condition as a tree: a leaf pairs the blocks that run before a conditional
 * branch with that branch, and an inner node joins two sub-conditions with And or Or.
 * BuildSyntaxNode walks the tree recursively, turning each leaf's branch instruction into an
 * expression and combining child expressions with logical operators.
 */
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Decompiler.Optimize.Instructions {
    class Condition {

        public Condition(Condition left, Condition right, ConditionType type) {
            this.Left = left;
            this.Right = right;
            this.Type = type;
        }

        /// <summary>
        /// A leaf leaves Left and Right null, and BuildSyntaxNode reads PreConditionBlock and
        /// Branch only for Simple and Not.
        /// </summary>
        public Condition(BlockList preConditionBlock, IBranch branch, ConditionType type = ConditionType.Simple){
            this.PreConditionBlock = preConditionBlock;
            this.Branch = branch;
            this.Type = type;
        }

        private BlockList PreConditionBlock { get; }
        private IBranch Branch { get; }
        public Condition Left { get; }
        public Condition Right { get; }

        public ConditionType Type { get; }

        public SyntaxNode BuildSyntaxNode(OptimizeContext context) {

            if (this.Type == ConditionType.Simple || this.Type == ConditionType.Not) {
                var statements = this.PreConditionBlock.BuildSyntaxNodes(context);
                var node = context.ProcessInstruction(this.Branch.Instruction);
                // The pre-condition statements are built first so that temporaries they assign can
                // be folded into the branch expression; when nothing is inlined, the original
                // expression is kept.
                node = context.InlineTempVariables(node, statements) ?? node;
                if (this.Type == ConditionType.Not)
                    return context.CodeGenerator.LogicalNotExpression(node);
                return node;
            }
            var leftNode = this.Left.BuildSyntaxNode(context);
            var rightNode = this.Right.BuildSyntaxNode(context);
            if (this.Type == ConditionType.And)
                return context.CodeGenerator.LogicalAndExpression(leftNode, rightNode);
            // Any type that is not Simple, Not or And ends up here as Or.
            return context.CodeGenerator.LogicalOrExpression(leftNode, rightNode);
        }

    }
}
