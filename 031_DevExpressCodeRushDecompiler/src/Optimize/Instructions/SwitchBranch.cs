/*
 * Holds a switch instruction's jump table as absolute targets: each relative offset in the
 * argument is added to the offset just past the instruction. BuildSyntaxNodes throws, so this
 * block must be replaced by another block before any statements are built.
 */
using Microsoft.CodeAnalysis;
using DevExpress.CodeRush.Metadata.MethodBody;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Decompiler.Optimize.Instructions {
    struct SwitchBranch : ISwitchBranch {

        private static int[] GetTargets(int end, int[] argument) {
            int[] result = new int[argument.Length];
            for (int i = 0; i < argument.Length; i++)
                result[i] = end + argument[i];
            return result;
        }

        public SwitchBranch(int start, Instruction instruction) {
            this.Start = start;
            this.End = start + instruction.Size;
            this.Instruction = instruction;
            this.Targets = GetTargets(End, (int[])instruction.Argument);
        }

        public int End { get; private set; }

        public Instruction Instruction { get; private set; }

        public int Start { get; private set; }

        public int[] Targets { get; private set; }

        public IEnumerable<SyntaxNode> BuildSyntaxNodes(OptimizeContext context) {
            throw new System.NotSupportedException();
        }
    }
}
