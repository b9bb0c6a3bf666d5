/*
 * Models a leave instruction. Its range comes from the start offset and the instruction size, and
 * its target is the offset just past the instruction plus the relative argument. A block inlined
 * into it supplies the statements it emits; when no block is inlined, or the block is neither
 * linear nor a branch, it emits nothing.
 */
using System;
using Microsoft.CodeAnalysis;
using DevExpress.CodeRush.Metadata.MethodBody;
using System.Collections.Generic;
using DevExpress.CodeRush.Platform.Extensions;

namespace DevExpress.CodeRush.Decompiler.Optimize.Instructions {
    struct LeaveBlock : ILeaveBlock {
        public LeaveBlock(int start, Instruction instruction) {
            this.Start = start;
            this.Instruction = instruction;
            this.End = start + instruction.Size;
            // Example: start 10, size 5 and argument 7 give End 15 and Target 22.
            this.Target = this.End + Convert.ToInt32(instruction.Argument);
            this.InlinedBlock = null;
        }

        public void SetInlinedBlock(IBlock block) {
            this.InlinedBlock = block;
        }

        /// <summary>
        /// Only a linear block can be marked. Its own output is then suppressed, so its
        /// instructions appear once, through this leave block.
        /// </summary>
        public void MarkAsInlined() {
            if (this.InlinedBlock is ILinearBlock)
                ((ILinearBlock)this.InlinedBlock).MarkAsInlined();
        }

        public int End { get; private set; }

        public IBlock InlinedBlock { get; private set; }

        public int Start { get; private set; }

        public int Target { get; private set; }


        public bool IsConditional => false;

        /// <summary>
        /// A relative offset of zero lands on the next instruction, so the leave jumps nowhere.
        /// </summary>
        public bool IsEmpty => this.Target == this.End;

        public Instruction Instruction { get; }

        public IEnumerable<SyntaxNode> BuildSyntaxNodes(OptimizeContext context) {
            if (this.InlinedBlock == null)
                return Array.Empty<SyntaxNode>();
            if (this.InlinedBlock is ILinearBlock)
                return ((ILinearBlock)this.InlinedBlock).Instructions.BuildSyntaxNodes(context);
            if (this.InlinedBlock is IBranch)
                return ((IBranch)this.InlinedBlock).Instruction.Enumerate().BuildSyntaxNodes(context);
            return Array.Empty<SyntaxNode>();
        }
    }
}
