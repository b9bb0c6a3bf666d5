/*
 * A block for one branch or leave instruction. It stores the instruction's span, its absolute
 * target and whether the branch is conditional.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Metadata.MethodBody;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Decompiler.Optimize.Instructions {
    struct Branch : IBranch {
        public Branch(int start, Instruction instruction) {
            this.Start = start;
            this.End = start + instruction.Size;
            this.Instruction = instruction;
            // IL branch operands count from the end of the instruction. Example: br.s at 10 with
            // size 2 and operand -6 gives End 12 and Target 6. Convert.ToInt32 accepts whichever
            // integer type the operand is boxed as.
            this.Target = this.End + Convert.ToInt32(instruction.Argument);
            // Leave, br and br.s are treated as unconditional; every other branch instruction
            // counts as conditional.
            this.IsConditional = !instruction.IsLeave
                && instruction.TypeCode != InstructionTypeCode.Br
                && instruction.TypeCode != InstructionTypeCode.Br_S;             
        }

        public int End { get; private set; }
        public Instruction Instruction { get; private set; }
        public int Start { get; private set; }
        public int Target { get; private set; }
        public bool IsConditional { get; private set; }
        /// <summary>
        /// Empty means an operand of zero, which jumps to the next instruction.
        /// </summary>
        public bool IsEmpty { get { return Target == this.End; } }

        public IEnumerable<SyntaxNode> BuildSyntaxNodes(OptimizeContext context) {
            throw new NotSupportedException();
        }
    }
}
