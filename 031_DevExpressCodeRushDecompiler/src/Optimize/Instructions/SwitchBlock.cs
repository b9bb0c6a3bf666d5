/*
 * Builds a switch statement from the value popped off the context's evaluation stack. It produces
 * one section per group of case values and an optional default section. Each nested SwitchSection
 * holds several case values that share one block list. Each value is emitted as an integer literal
 * converted to the stack type of the switched expression.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using DevExpress.CodeRush.Metadata.MethodBody;

namespace DevExpress.CodeRush.Decompiler.Optimize.Instructions {
    struct SwitchBlock : IBlock {
        public class SwitchSection {
            private List<int> values;

            public SwitchSection(int value, BlockList block) {
                this.values = new List<int>() { value };
                this.Block = block;
            }

            public void AddValue(int value) {
                this.values.Add(value);
            }

            /// <summary>
            /// Values are yielded lazily, so the literal conversion runs only when the code
            /// generator enumerates the case expressions.
            /// </summary>
            public IEnumerable<SyntaxNode> GetCaseExpressions(OptimizeContext context, StackItemType type) {
                foreach (var value in this.values) {
                    var expression = context.CodeGenerator.LiteralExpression(value);
                    yield return context.ConvertLiteralExpression(expression, null, type);
                }
            }
            public BlockList Block { get; set; }
        }

        public SwitchBlock(int start, int end, IEnumerable<SwitchSection> switchSections, BlockList defaultBlocks) {
            this.Start = start;
            this.End = end;
            this.SwitchSections = switchSections;
            this.DefaultBlocks = defaultBlocks;
        }



        /// <summary>
        /// No default section is emitted when the default list is null or empty, or when its first
        /// block is an exit block.
        /// </summary>
        private SyntaxNode GetDefaultSection(OptimizeContext context) {
            if (this.DefaultBlocks == null || this.DefaultBlocks.Count == 0)
                return null;

            if (this.DefaultBlocks[0] is IExitBlock)
                return null;
            List<SyntaxNode> list = this.DefaultBlocks.BuildSyntaxNodes(context);
            return context.CodeGenerator.DefaultSwitchSection(list);

        }
        public IEnumerable<SyntaxNode> BuildSyntaxNodes(OptimizeContext context) {
            StackItemType expressionType;
            // The switched expression must already be on the stack when this runs. Popping it here
            // also fixes the type that every case literal is converted to.
            var expression = context.Pop(out expressionType);
            List<SyntaxNode> nodes = new List<SyntaxNode>();
            foreach (var switchSection in this.SwitchSections) {
                var caseExpressions = switchSection.GetCaseExpressions(context, expressionType);
                // Section bodies are built one after another against the same context, after the
                // switch expression has been popped.
                List<SyntaxNode> sections = switchSection.Block.BuildSyntaxNodes(context);
                var node = context.CodeGenerator.SwitchSection(caseExpressions, sections);
                nodes.Add(node);
            }
            var defaultSection = GetDefaultSection(context);
            if (defaultSection != null)
                nodes.Add(defaultSection);
            return new List<SyntaxNode> { context.CodeGenerator.SwitchStatement(expression, nodes) };
        }

        public int End { get; }

        public int Start { get; }
        public IEnumerable<SwitchSection> SwitchSections { get; }
        public BlockList DefaultBlocks { get; }
    }
}
