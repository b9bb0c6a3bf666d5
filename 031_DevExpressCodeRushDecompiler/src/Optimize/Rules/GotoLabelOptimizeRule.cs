/*
 * Makes the first branch whose target is in the list into a goto, replacing the target with a
 * label block that wraps it, and points later branches to the same target at that label. It
 * converts at most one target per call and returns false when no branch qualifies.
 */
using System;
using System.Collections.Generic;

using DevExpress.CodeRush.Decompiler.Optimize.Instructions;

namespace DevExpress.CodeRush.Decompiler.Optimize.Rules {
	class GotoLabelOptimizeRule : OptimizeRule {
		public override bool Apply(BlockList blocks, IEnumerable<IOptimizeRule> rules) {
			for(int index = 0 ; index < blocks.Count ; index++) {
				IBranch branchBlock = blocks[index] as IBranch;
				if(branchBlock == null)
					continue;
				int targetIndex = blocks.FindTargetIndex(branchBlock.Target);
				if(targetIndex < 0)
					continue;
				LabelBlock label = new LabelBlock(blocks[targetIndex]);
				blocks.Replace(targetIndex, label);
				blocks.Replace(index, new GotoBlock(branchBlock, label));

				// Only later entries are scanned, because an earlier branch to this target would
				// have been picked first.
				for(int i = index + 1 ; i < blocks.Count ; i++) {
					IBranch item = blocks[i] as IBranch;
					if(item != null && item.Target == branchBlock.Target) {
						blocks.Replace(i, new GotoBlock(item, label));
					}
				}
				return true;
			}
			return false;
		}
	}
}
