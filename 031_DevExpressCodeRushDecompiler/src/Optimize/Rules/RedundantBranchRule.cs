/*
 * Deletes the first unconditional branch that is empty or targets the very next block, such as a
 * branch at 4 aiming at block 5, and returns true after one removal.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Decompiler.Optimize.Instructions;

namespace DevExpress.CodeRush.Decompiler.Optimize.Rules { 
    class RedundantBranchRule: IOptimizeRule {
        public bool Apply(BlockList blocks, IEnumerable<IOptimizeRule> rules) {
            for (int i = 0; i < blocks.Count; i++) {
                var branch = blocks[i] as IBranch;
                if (branch != null && !branch.IsConditional) {
                    if (branch.IsEmpty || (blocks.FindTargetIndex(branch.Target) == i + 1)) {
                        blocks.Remove(i);
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
