/*
 * Turns a conditional branch that jumps back to an earlier block into a DoWhileLoopBlock, using
 * the branch as the loop condition and the blocks from its target up to it as the body.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Decompiler.Optimize.Instructions;

namespace DevExpress.CodeRush.Decompiler.Optimize.Rules { 
    class DoWhileLoopOptimizeRule: OptimizeRule {
        public override bool Apply(BlockList blocks, IEnumerable<IOptimizeRule> rules)  {
            for (int i = 0; i < blocks.Count; i++) {
                var branch = blocks[i] as IBranch;
                if (branch != null && branch.IsConditional) {
                    int targetIndex = blocks.FindTargetIndex(branch.Target);
                    // Only backward jumps qualify; for example a branch at 9 aiming at block 4
                    // gives body 4..8 and replaces blocks 4..9.
                    if (targetIndex >= 0 && targetIndex < i) {
                        var targetBlock = blocks[targetIndex];
                        int end = branch.End;
                        var bodyBlocks = blocks.GetSubList(targetIndex, i - 1);
                        bodyBlocks.ProcessContinuesAndExits(branch.Target, end, ExitKind.Do);
                        // A body that still jumps outside its range is left alone, and scanning
                        // continues.
                        if (!bodyBlocks.HasTargetsOutBounds()) {
                            bodyBlocks.ApplyRules(rules);
                            var doWhileBlock = new DoWhileLoopBlock(targetBlock.Start, end, branch, bodyBlocks);
                            blocks.Replace(targetIndex, i, doWhileBlock);
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
