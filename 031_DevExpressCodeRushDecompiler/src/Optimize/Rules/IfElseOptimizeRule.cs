/*
 * Finds a forward conditional branch in a block list and replaces the blocks it governs with an
 * IfElseBlock. It returns true after a single rewrite, and false when no branch fits. A branch
 * whose target starts a terminal run becomes an if containing only that run. Otherwise the rule
 * finds where both arms end and builds a Condition tree from the chain of conditional branches. It
 * then splits the region into true and false lists and applies the rules to each list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Decompiler.Optimize.Instructions;
using DevExpress.CodeRush.Metadata.MethodBody;

namespace DevExpress.CodeRush.Decompiler.Optimize.Rules {
    class IfElseOptimizeRule : OptimizeRule {
        /// <summary>
        /// Stores, dup and pop return false and every other opcode returns true. A block containing
        /// any of the false opcodes therefore stays as statements and is never folded in ahead of a
        /// branch.
        /// </summary>
        private bool InstructionIsCorrectForCondition(InstructionTypeCode typeCode) {
            switch (typeCode) {
                case InstructionTypeCode.Stloc_0:
                case InstructionTypeCode.Stloc_1:
                case InstructionTypeCode.Stloc_2:
                case InstructionTypeCode.Stloc_3:
                case InstructionTypeCode.Starg_S:
                case InstructionTypeCode.Stloc_S:
                case InstructionTypeCode.Dup:
                case InstructionTypeCode.Pop:
                case InstructionTypeCode.Stind_Ref:
                case InstructionTypeCode.Stind_I1:
                case InstructionTypeCode.Stind_I2:
                case InstructionTypeCode.Stind_I4:
                case InstructionTypeCode.Stind_I8:
                case InstructionTypeCode.Stind_R4:
                case InstructionTypeCode.Stind_R8:
                case InstructionTypeCode.Stfld:
                case InstructionTypeCode.Stsfld:
                case InstructionTypeCode.Stobj:
                case InstructionTypeCode.Stelem_I:
                case InstructionTypeCode.Stelem_I1:
                case InstructionTypeCode.Stelem_I2:
                case InstructionTypeCode.Stelem_I4:
                case InstructionTypeCode.Stelem_I8:
                case InstructionTypeCode.Stelem_R4:
                case InstructionTypeCode.Stelem_R8:
                case InstructionTypeCode.Stelem_Ref:
                case InstructionTypeCode.Stelem:
                case InstructionTypeCode.Stind_I:
                case InstructionTypeCode.Starg:
                case InstructionTypeCode.Stloc:
                    return false;
            }
            return true;

        }

        /// <summary>
        /// Only a linear block in which every instruction passes that check can precede a branch
        /// inside a condition. A null value, which means the block is not linear, fails.
        /// </summary>
        private bool CanBePreConditionBlock(ILinearBlock block) {
            if (block == null)
                return false;
            return block.Instructions.All(i => this.InstructionIsCorrectForCondition(i.TypeCode));
        }

        /// <summary>
        /// Scans blocks from startIndex up to endIndex and folds conditional branches into one
        /// Condition. A branch to targetIndex is joined with Or, and its pre-condition is the
        /// blocks seen since the previous term. Once stop is set, each remaining block goes to the
        /// false list.
        /// </summary>
        private Condition BuildCondition(BlockList blocks, int startIndex, int endIndex, int targetIndex, ref BlockList trueBlocks, out BlockList falseBlocks) {
            Condition result = null;
            bool stop = false;
            BlockList currentBlocks = new BlockList();
            for (int i = startIndex; i < endIndex; i++) {
                IBlock block = blocks[i];
                if (stop) {
                    currentBlocks.Add(block);
                    continue;
                }
                IBranch branch = block as IBranch;
                if (branch != null) {
                    if (!branch.IsConditional) {
                        currentBlocks.Add(branch);
                        continue;
                    }
                    int subTargetIndex = blocks.FindTargetIndex(branch.Target);
                    if (subTargetIndex == targetIndex) {
                        var subCondition = new Condition(currentBlocks, branch);
                        result = result == null ?
                            subCondition : new Condition(result, subCondition, ConditionType.Or);
                        currentBlocks = new BlockList();
                        continue;
                    }
                    if (result != null) {
                        currentBlocks.Add(branch);
                        stop = true;
                        continue;
                    }
                    // A branch to another target, met before any term, recurses on the rest of the
                    // blocks. If the nested false list starts at this branch's target, the result
                    // is Not(this branch) And the nested condition.
                    Condition subCondition2 = this.BuildCondition(blocks, i + 1, endIndex, targetIndex, ref trueBlocks, out falseBlocks);

                    if (subCondition2 != null) {
                        // An empty false list gives null, which never equals the target, so the
                        // And form is skipped.
                        int? blockTarget = falseBlocks.FirstOrDefault()?.Start;
                        if (blockTarget == branch.Target) {
                            return new Condition(new Condition(currentBlocks, branch, ConditionType.Not), subCondition2, ConditionType.And);
                        }
                    }

                    // Otherwise this branch alone is the condition. Its target starts the true
                    // list, which overwrites the list passed in by ref, and endIndex shrinks so
                    // that those blocks stay out of the false list.
                    trueBlocks = blocks.GetSubList(subTargetIndex, endIndex - 1);
                    result = new Condition(currentBlocks, branch);
                    endIndex = subTargetIndex;
                    stop = true;
                    continue;
                }
                currentBlocks.Add(block);
                // A block that cannot be a pre-condition ends the fold.
                stop = stop || !CanBePreConditionBlock(block as ILinearBlock);
            }
            falseBlocks = currentBlocks;
            return result;
        }

        /// <summary>
        /// Returns the first unconditional branch in [startIndex, endIndex) that jumps exactly to
        /// endIndex, or -1 if there is none. Apply takes the blocks after it as the true list.
        /// </summary>
        private int FindUnconditionBranchIndex(BlockList blocks, int startIndex, int endIndex) {
            for (int i = startIndex; i < endIndex; i++) {
                IBranch branch = blocks[i] as IBranch;
                if (branch != null && !branch.IsConditional && blocks.FindTargetIndex(branch.Target) == endIndex)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// If a branch in the range jumps past endIndex, the search restarts after that branch with
        /// the farther target as the new end. Example: range 2..6 with a branch at 4 to index 9
        /// continues over 5..9.
        /// </summary>
        private int FindEndTarget(BlockList blocks, int startIndex, int endIndex) {
            for (int i = startIndex; i <= endIndex; i++) {
                IBranch branch = blocks[i] as IBranch;
                if (branch != null) {
                    int targetIndex = blocks.FindTargetIndex(branch.Target);
                    if (targetIndex > endIndex)
                        return FindEndTarget(blocks, i + 1, targetIndex);
                }
            }
            return endIndex;
        }

        /// <summary>
        /// Decides whether the block at index ends control flow and sets endIndex to the last block
        /// of that terminal run.
        /// </summary>
        private bool IsTerminalBlock(BlockList blocks, int index, out int endIndex) {
            endIndex = index;
            IBlock block = blocks[endIndex];
            if (block is ILeaveBlock)
                return true;

            IExitBlock exit = block as IExitBlock;
            if (exit != null && exit.Kind == ExitKind.Method) {
                return true;
            }

            ILinearBlock linearBlock = block as ILinearBlock;
            if (linearBlock == null)
                return false;
            if (IsLinearBlockWithReturn(linearBlock)) {
                // A returning linear block is terminal on its own when it is the first block, or
                // when it follows an unconditional branch or another returning linear block.
                if (endIndex < 1)
                    return true;
                IBlock prevBlock = blocks[endIndex - 1];
                if (prevBlock is IBranch branch && !branch.IsConditional) {
                    return true;
                }
                return this.IsLinearBlockWithReturn(prevBlock as ILinearBlock);
            }
            // A non-returning linear block counts only when a leave block follows it directly; the
            // pair then forms the terminal body.
            if (index < blocks.Count - 1) {
                endIndex = index + 1;
                return blocks[endIndex] is ILeaveBlock;
            }
            return false;
        }

        /// <summary>
        /// Counts, for each block's start offset, the branches that target it plus the non-branch
        /// blocks ending there. More than one means the block has several entries.
        /// </summary>
        private bool ThereAreBranchesWithSameTarget(BlockList blocks, int start, int end) {
            for (int index = start; index <= end; index++) {
                int target = blocks[index].Start;
                if (blocks.Count(b => {
                    IBranch branch = b as IBranch;
                    if (branch != null)
                        return branch.Target == target;
                    return b.End == target;
                }) > 1)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Looks for a block, from endIndex to the end of the list, whose target falls inside the
        /// offsets from start to the end of blocks[endIndex]. Apply skips the branch when such a
        /// jump exists.
        /// </summary>
        private bool HasBranchesAfter(BlockList blocks, int start, int endIndex) {
            int end = blocks[endIndex].End;
            for (int i = endIndex; i < blocks.Count; i++) {
                IBlockWithTarget targetBlock = blocks[i] as IBlockWithTarget;
                if (targetBlock != null) {
                    int target = targetBlock.Target;
                    if (target >= start && target <= end)
                        return true;
                }
            }
            return false;
        }

        public override bool Apply(BlockList blocks, IEnumerable<IOptimizeRule> rules) {
            for (int index = 0; index < blocks.Count; index++) {
                var branch = blocks[index] as IBranch;
                if (branch != null && branch.IsConditional) {
                    int targetIndex = blocks.FindTargetIndex(branch.Target);
                    if (targetIndex < 0 || targetIndex <= index)
                        continue;

                    int terminalTargetIndex;
                    if (this.IsTerminalBlock(blocks, targetIndex, out terminalTargetIndex) &&
                        !ThereAreBranchesWithSameTarget(blocks, targetIndex, terminalTargetIndex)) {

                        // The terminal run is removed first; because index lies before it, index
                        // is still valid for Replace.
                        Condition terminalCondition = new Condition(new BlockList(), branch);
                        IfElseBlock terminalIfElse = new IfElseBlock(branch.Start, branch.End, terminalCondition, blocks.GetSubList(targetIndex, terminalTargetIndex));
                        blocks.Remove(targetIndex, terminalTargetIndex);
                        blocks.Replace(index, terminalIfElse);
                        return true;
                    }

                    int endTargetIndex = this.FindEndTarget(blocks, index, targetIndex);
                    if (HasBranchesAfter(blocks, branch.Start, endTargetIndex))
                        continue;

                    // With an unconditional jump to the end, the condition and false list come
                    // from the blocks before the jump. Without one, the true list starts empty.
                    int unconditionBranchIndex = this.FindUnconditionBranchIndex(blocks, index, endTargetIndex);
                    int subEndIndex = unconditionBranchIndex < 0 ? endTargetIndex : unconditionBranchIndex;
                    int subTargetIndex = unconditionBranchIndex < 0 ? endTargetIndex : unconditionBranchIndex + 1;

                    BlockList trueBlocks = unconditionBranchIndex < 0 ? new BlockList() : blocks.GetSubList(unconditionBranchIndex + 1, endTargetIndex - 1);
                    BlockList falseBlocks;
                    Condition condition = this.BuildCondition(blocks, index, subEndIndex, subTargetIndex, ref trueBlocks, out falseBlocks);
                    if (condition == null)
                        continue;
                    // Both arms get the same empty LinearBlock starting where the region ends, and
                    // then the rules run on each arm separately.
                    int falseEnd = blocks[endTargetIndex - 1].End;
                    LinearBlock endBlock = new LinearBlock(falseEnd);
                    falseBlocks.Add(endBlock);
                    falseBlocks.ApplyRules(rules);
                    trueBlocks.Add(endBlock);
                    trueBlocks.ApplyRules(rules);
                    IfElseBlock ifElse = new IfElseBlock(branch.Start, falseEnd, condition, trueBlocks, falseBlocks);
                    // The region from the branch up to the block before endTargetIndex collapses
                    // into one IfElseBlock. True is returned at once because the indexes have
                    // shifted.
                    blocks.Replace(index, endTargetIndex - 1, ifElse);
                    return true;
                }
            }
            return false;
        }
    }
}
