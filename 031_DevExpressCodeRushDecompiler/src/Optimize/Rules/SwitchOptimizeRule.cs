/*
 * Rebuilds a switch branch and the blocks it reaches into a SwitchBlock. Apply collects the block
 * index of each switch target and treats the blocks between the switch and its lowest target as
 * default code. GetSwitchSections then cuts one section per distinct target, bounding each with
 * FindNextTarget, finds the switch exit through FindSwitchEndIndex, and turns branches to it into
 * switch exits. Nested rules run on each section and on the default before the switch range is
 * replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Decompiler.Optimize.Instructions;
using DevExpress.CodeRush.Metadata.MethodBody;

namespace DevExpress.CodeRush.Decompiler.Optimize.Rules { 
    class SwitchOptimizeRule: OptimizeRule {
        /// <summary>
        /// Index of the first unconditional branch in [startIndex, endIndex) that jumps to block
        /// endIndex, or -1.
        /// </summary>
        int FindElseBranchIndex(BlockList blocks, int startIndex, int endIndex) {
            for (int i = startIndex; i < endIndex; i++) {
                var branch = blocks[i] as IBranch;
                if (branch != null && !branch.IsConditional && blocks.FindTargetIndex(branch.Target) == endIndex)
                    return i;
            }
            return -1;
        }
        /// <summary>
        /// Smallest entry strictly greater than target, or -1; for targets [3, 7, 5] and target 3
        /// it returns 5.
        /// </summary>
        int FindNextTarget(List<int> targets, int target) {
            int result = -1;
            foreach (var t in targets) {
                if (t <= target)
                    continue;
                if (result < 0 || t - target < result - target)
                    result = t;
            }
            return result;
        }
        /// <summary>
        /// Scans [defaultStart, defaultEnd) for unconditional blocks jumping past defaultEnd; the
        /// last such jump wins, giving its target and that target's block index, and both stay -1
        /// when there is none.
        /// </summary>
        void FindSwitchEndIndex(BlockList blocks, int defaultStart, int defaultEnd, out int endTarget, out int endTargetIndex) {
            endTarget = endTargetIndex = -1;
            for (int i = defaultStart; i < defaultEnd; i++) {
                var block = blocks[i] as IBlockWithTarget;
                if (block != null && !block.IsConditional) {
                    int targetIndex = blocks.FindTargetIndex(block.Target);
                    if (targetIndex > defaultEnd) {
                        endTarget = block.Target;
                        endTargetIndex = targetIndex;
                    }
                }
            }
        }
        IEnumerable<SwitchBlock.SwitchSection> GetSwitchSections(List<int> targetIndexes, BlockList blocks, BlockList defaultBlocks, out int endIndex) {
            int defaultIndex = -1;
            // The default entry is the target of the first non-empty block with a target among the
            // fall-through blocks; if there is none, an exception is thrown.
            foreach (var block in defaultBlocks) {
                var selectableBlock = block as IBlockWithTarget;
                if (selectableBlock != null && !selectableBlock.IsEmpty) {
                    defaultIndex = blocks.FindTargetIndex(selectableBlock.Target);
                    break;
                }
            }
            if (defaultIndex < 0)
                throw new Exception();
            targetIndexes.Add(defaultIndex);
            var result = new Dictionary<int, SwitchBlock.SwitchSection>();
            int switchEndIndex2Test = -1;
            int defaultEnd = blocks.Count;
            for (int i = 0; i < targetIndexes.Count; i++) {
                int targetIndex = targetIndexes[i];
                // A target already seen only gains another value; because the default index is
                // appended last, a case sharing the default's block just gets the default position
                // as an extra value.
                if (result.ContainsKey(targetIndex))
                    result[targetIndex].AddValue(i);
                else {
                    int nextTarget = FindNextTarget(targetIndexes, targetIndex);
                    // With no later target, the section runs forward to the first block that ends
                    // in Leave or is an unconditional jump, and includes it; for example, from
                    // block 5 with block 6 an unconditional branch, the section is 5..6.
                    if (nextTarget < 0) {
                        nextTarget = targetIndex + 1;
                        while (nextTarget <= blocks.Count) {
                            var lastInstrBlock = blocks[nextTarget - 1];
                            if (IsLinearBlockWithReturn(lastInstrBlock as ILinearBlock) || (lastInstrBlock is IBlockWithTarget && !((IBlockWithTarget) lastInstrBlock).IsConditional))
                                break;
                            nextTarget++;
                        }
                    }
                    int testTarget;
                    int branchTargetIndex;
                    FindSwitchEndIndex(blocks, targetIndex, nextTarget, out testTarget, out branchTargetIndex);
                    // The first section with an outward unconditional jump to a positive target
                    // fixes the switch exit target and sets defaultEnd to that target's block
                    // index.
                    if (testTarget > 0 && switchEndIndex2Test < 0) {
                        switchEndIndex2Test = testTarget;
                        defaultEnd = branchTargetIndex;
                    }
                    BlockList subList = blocks.GetSubList(targetIndex, nextTarget - 1);
                    // The default's own blocks are appended to the fall-through default list
                    // instead of becoming a section.
                    if (targetIndex == defaultIndex) {
                        foreach (var block in subList)
                            defaultBlocks.Add(block);
                        continue;
                    }
                    var section = new SwitchBlock.SwitchSection(i, subList);
                    result.Add(targetIndex, section);
                }
            }
            if (switchEndIndex2Test > 0)
                foreach (SwitchBlock.SwitchSection section in result.Values)
                    section.Block.ReplaceBranchesOnExitsAndReturns(blocks, switchEndIndex2Test, ExitKind.Switch);
            defaultBlocks.ReplaceBranchesOnExitsAndReturns(blocks, switchEndIndex2Test, ExitKind.Switch);
            // The switch covers everything before the exit target's block, or runs to the end of
            // the list when no exit was found.
            endIndex = defaultEnd - 1;
            return result.Values;
        }
        public override bool Apply(BlockList blocks, IEnumerable<IOptimizeRule> rules) {
            for (int i = 0; i < blocks.Count; i++) {
                var switchBranch = blocks[i] as ISwitchBranch;
                if (switchBranch != null) {
                    var targets = switchBranch.Targets;
                    var targetIndexes = new List<int>();
                    int defaultIndex = blocks.Count;
                    foreach (int target in targets) {
                        int targetIndex = blocks.FindTargetIndex(target);
                        defaultIndex = Math.Min(defaultIndex, targetIndex);
                        targetIndexes.Add(targetIndex);
                    }
                    var defaultBlocks= blocks.GetSubList(i + 1, defaultIndex - 1);
                    int endIndex;
                    var sections = GetSwitchSections(targetIndexes, blocks, defaultBlocks, out endIndex);
                    // Sublists are taken and optimized before Replace runs, and the rule returns
                    // after one rewrite because later indexes shift.
                    foreach (var section in sections)
                        section.Block.ApplyRules(rules);
                    defaultBlocks.ApplyRules(rules);
                    var switchBlock = new SwitchBlock(switchBranch.Start, blocks[endIndex].End, sections, defaultBlocks);
                    blocks.Replace(i, endIndex, switchBlock);
                    return true;
                }
            }
            return false;
        }
    }
}
