/*
 * Recognizes a while loop laid out as an unconditional jump forward to a condition that branches
 * back to the block after the jump. Everything from the jump through that conditional branch is
 * replaced by a WhileLoopBlock holding the condition blocks and the body, and a LinearBlock made
 * from the jump target is inserted before it.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Decompiler.Optimize.Instructions;

namespace DevExpress.CodeRush.Decompiler.Optimize.Rules { 
    class WhileOptimizeRule: OptimizeRule {
        /// <summary>
        /// Returns the first conditional branch at or after index whose target resolves to block
        /// target, or -1.
        /// </summary>
        public int FindConditionBranchIndexByTarget(BlockList blocks, int index, int target) { 
            for(int i = index; i < blocks.Count; i++) {
                var branch = blocks[i] as IBranch;
                if (branch != null && branch.IsConditional && blocks.FindTargetIndex(branch.Target) == target)
                    return i;
            }
            return -1;
        }
        public override bool Apply(BlockList blocks, IEnumerable<IOptimizeRule> rules) {
            for (int i = 0; i < blocks.Count; i++) {
                var branch = blocks[i] as IBranch;
                if (branch != null && !branch.IsConditional && !branch.IsEmpty) {
                    int targetIndex = blocks.FindTargetIndex(branch.Target);
                    if(targetIndex >= 0 && targetIndex > i) {
                        // For example, a jump at 3 to block 7 and a conditional branch at 8 back
                        // to block 4 give body 4..6 and condition 7..8, and blocks 3..8 are
                        // replaced.
                        int conditionIndex = FindConditionBranchIndexByTarget(blocks, targetIndex, i + 1);
                        if (conditionIndex >= 0) {
                            int end = blocks[conditionIndex].End;
                            var bodyBlocks = blocks.GetSubList(i + 1, targetIndex - 1);
                            bodyBlocks.ProcessContinuesAndExits(branch.Target, end, ExitKind.While);
                            if (!bodyBlocks.HasTargetsOutBounds()) {
                                bodyBlocks.ApplyRules(rules);
                                var conditionBlocks = blocks.GetSubList(targetIndex, conditionIndex);
                                var whileBlock = new WhileLoopBlock(branch.Start, end, conditionBlocks, bodyBlocks);
                                blocks.Replace(i, conditionIndex, whileBlock);
                                blocks.Insert(i, new LinearBlock(branch.Target));
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
    }
}
