/*
 * Wraps a block that is the target of a goto so that its first emitted statement carries a label.
 * The context assigns the label name for this label block.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Decompiler.Optimize.Instructions {
    struct LabelBlock : ILabelBlock {
        private IBlock block;

        public LabelBlock(IBlock block) {
            this.block = block;
        }

        public IEnumerable<SyntaxNode> BuildSyntaxNodes(OptimizeContext context) {
            return this.BuildSyntaxNodes(this.block, context);
        }

        /// <summary>
        /// Null or empty output is returned unchanged, because there is no statement to attach the
        /// label to. Otherwise the first node becomes the labelled statement and the remaining
        /// nodes follow in order.
        /// </summary>
        public IEnumerable<SyntaxNode> BuildSyntaxNodes(IBlock block, OptimizeContext context) {
            IEnumerable<SyntaxNode> nodes = block.BuildSyntaxNodes(context);
            if (nodes == null)
                return nodes;
            SyntaxNode firstNode = nodes.FirstOrDefault();
            if (firstNode == null)
                return nodes;
            string label = context.GetLabel(this);
            List<SyntaxNode> result = new List<SyntaxNode>();
            result.AddRange(context.CodeGenerator.LabelStatement(label, firstNode));
            result.AddRange(nodes.Skip(1));
            return result;
        }
        /// <summary>
        /// Replaces the wrapped block after construction; Start and End always follow whichever
        /// block is currently set.
        /// </summary>
        public void SetBlock(IBlock block) {
            this.block = block;
        }

        public int Start {
            get {
                return this.block.Start;
            }
        }

        public int End {
            get {
                return this.block.End;
            }
        }
    }
}
