/*
 * Emits the statement that leaves a loop, switch or method in place of a branch. It still exposes
 * the wrapped branch's range, target, condition flag and instruction, so other code can go on
 * treating it as a block with a target. For conditional branches the exit is wrapped in an if
 * built from the branch instruction.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using DevExpress.CodeRush.Metadata.MethodBody;

namespace DevExpress.CodeRush.Decompiler.Optimize.Instructions {
    struct ExitBlock : IExitBlock {

        private IBlockWithTarget branch;

        public ExitBlock(IBlockWithTarget branch, ExitKind kind) {
            this.branch = branch;
            this.Kind = kind;
        }

        public IEnumerable<SyntaxNode> BuildSyntaxNodes(OptimizeContext context) {
            SyntaxNode exitNode = null;
            switch (Kind) {
                case ExitKind.While:
                    exitNode = context.CodeGenerator.ExitWhileStatement();
                    break;
                case ExitKind.Do:
                    exitNode = context.CodeGenerator.ExitDoStatement();
                    break;
                case ExitKind.For:
                    exitNode = context.CodeGenerator.ExitForStatement();
                    break;
                case ExitKind.Switch:
                    exitNode = context.CodeGenerator.ExitSwitchStatement();
                    break;
                case ExitKind.Method:
                    // Method exits take their return statement from the context, not from the code
                    // generator.
                    exitNode = context.GenerateReturn();
                    break;
            }
            // A kind outside the five handled cases yields no exit node, so the list stays empty.
            List<SyntaxNode> nodes = new List<SyntaxNode>();
            if (exitNode != null)
                nodes.Add(exitNode);
            // With a null branch the exit is unconditional. Otherwise a conditional branch turns
            // the exit into an if whose condition is the branch instruction; if no condition is
            // produced, the plain exit list is returned.
            if (branch != null && branch.IsConditional) {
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
        public int Target => branch.Target;

        public bool IsConditional => branch.IsConditional;

        public bool IsEmpty => branch.IsEmpty;

        public Instruction Instruction => branch.Instruction;
    }
}
