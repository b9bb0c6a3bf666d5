/*
 * Collects a straight run of instructions that starts at a given offset and turns them into
 * statements. Once the block is marked as inlined it emits nothing, because the block it was
 * inlined into emits its instructions instead.
 */
using System;
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using DevExpress.CodeRush.Metadata.MethodBody;

namespace DevExpress.CodeRush.Decompiler.Optimize.Instructions {
    struct LinearBlock : ILinearBlock {
        public LinearBlock(int start) {
            this.Start = start;
            this.IsInlined = false;
            this.Instructions = new List<Instruction>();
        }

        public IEnumerable<SyntaxNode> BuildSyntaxNodes(OptimizeContext context) {
            if (this.IsInlined)
                return Array.Empty<SyntaxNode>();
            return this.Instructions.BuildSyntaxNodes(context);
        }

        public void AddInstruction(Instruction instruction) {
            this.Instructions.Add(instruction);
        }

        public void MarkAsInlined() {
            this.IsInlined = true;
        }

        public int Start { get; private set; }

        /// <summary>
        /// The length is recomputed from the instruction sizes on every read, so End tracks
        /// instructions added later. For example, start 4 with instruction sizes 1 and 5 gives End
        /// 10.
        /// </summary>
        public int Length {
            get {
                int result = 0;
                foreach (var instruction in this.Instructions)
                    result += instruction.Size;
                return result;
            }
        }

        public int End {
            get {
                return this.Start + this.Length;
            }
        }

        public IList<Instruction> Instructions { get; }

        public bool IsInlined { get; private set; }
    }
}
