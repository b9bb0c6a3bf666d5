using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using DevExpress.CodeRush.Decompiler.Optimize.Instructions;
using DevExpress.CodeRush.Decompiler.Optimize.Rules;
using DevExpress.CodeRush.Metadata.MethodBody;

namespace DevExpress.CodeRush.Decompiler.Optimize {
	/// <summary>
	/// The blocks of a method body (or of a part of it) in IL order, as the optimize rules
	/// rewrite them: index ranges are inclusive, and a branch finds its target by the start
	/// offset of a block.
	/// </summary>
	class BlockList : List<IBlock> {
		public BlockList() {
		}
		public BlockList(IEnumerable<IBlock> blocks) : base(blocks) {
		}
		/// <summary>The index of the first block that starts at target; -1 when none does.</summary>
		public int FindTargetIndex(int target) {
			return FindIndex(block => block.Start == target);
		}
		/// <summary>The blocks from start to end (both included); empty when end is before start.</summary>
		public BlockList GetSubList(int start, int end) {
			if (end < start)
				return new BlockList();
			return new BlockList(GetRange(start, end - start + 1));
		}
		public void Remove(int index) {
			RemoveAt(index);
		}
		public void Remove(int start, int end) {
			RemoveRange(start, end - start + 1);
		}
		public void Replace(int index, IBlock block) {
			this[index] = block;
		}
		/// <summary>The blocks from start to end (both included) give way to block.</summary>
		public void Replace(int start, int end, IBlock block) {
			Remove(start, end);
			Insert(start, block);
		}
		/// <summary>
		/// Runs the rules until none changes the list: a rule that changed it starts the round
		/// again from the first rule, so the rules keep their order of precedence.
		/// </summary>
		public void ApplyRules(IEnumerable<IOptimizeRule> rules) {
			bool changed = true;
			while (changed) {
				changed = false;
				foreach (IOptimizeRule rule in rules) {
					if (rule.Apply(this, rules)) {
						changed = true;
						break;
					}
				}
			}
		}
		public List<SyntaxNode> BuildSyntaxNodes(OptimizeContext context) {
			var result = new List<SyntaxNode>();
			foreach (IBlock block in this) {
				IEnumerable<SyntaxNode> nodes = block.BuildSyntaxNodes(context);
				if (nodes != null)
					result.AddRange(nodes.Where(node => node != null));
			}
			return result;
		}
		/// <summary>
		/// A block that only returns: a lone ret, reached by a jump, is the method's exit.
		/// </summary>
		static bool IsReturnBlock(IBlock block) {
			var linear = block as ILinearBlock;
			return linear != null && linear.Instructions.Count == 1 && linear.Instructions[0].TypeCode == InstructionTypeCode.Ret;
		}
		/// <summary>
		/// The branches of this list that jump to exitTarget (an IL offset; -1 for none) leave the
		/// construct of the kind given (break); those that jump to a block of parentBlocks that only
		/// returns become returns.
		/// </summary>
		public void ReplaceBranchesOnExitsAndReturns(BlockList parentBlocks, int exitTarget, ExitKind kind) {
			for (int i = 0; i < Count; i++) {
				var branch = this[i] as IBranch;
				if (branch == null || branch.IsEmpty)
					continue;
				if (exitTarget >= 0 && branch.Target == exitTarget) {
					this[i] = new ExitBlock(branch, kind);
					continue;
				}
				int targetIndex = parentBlocks.FindTargetIndex(branch.Target);
				if (targetIndex >= 0 && IsReturnBlock(parentBlocks[targetIndex]))
					this[i] = new ExitBlock(branch, ExitKind.Method);
			}
		}
		/// <summary>
		/// A leave whose target only returns (a linear block ending in ret) carries that block: it
		/// builds the return in place of the jump.
		/// </summary>
		public void InlineLeaveBlocks() {
			foreach (ILeaveBlock leave in this.OfType<ILeaveBlock>()) {
				int targetIndex = FindTargetIndex(leave.Target);
				if (targetIndex < 0)
					continue;
				var linear = this[targetIndex] as ILinearBlock;
				if (linear != null && linear.Instructions.Count > 0 && linear.Instructions.Last().TypeCode == InstructionTypeCode.Ret)
					leave.SetInlinedBlock(linear);
			}
		}
		/// <summary>
		/// In a loop's body, a branch to continueTarget (where the loop's condition is evaluated)
		/// continues the loop and a branch to exitTarget (just past the loop) leaves it.
		/// </summary>
		public void ProcessContinuesAndExits(int continueTarget, int exitTarget, ExitKind kind) {
			for (int i = 0; i < Count; i++) {
				var branch = this[i] as IBranch;
				if (branch == null || branch.IsEmpty && !branch.IsConditional)
					continue;
				if (branch.Target == continueTarget)
					this[i] = new ContinueBlock(branch, kind);
				else if (branch.Target == exitTarget)
					this[i] = new ExitBlock(branch, kind);
			}
		}
		/// <summary>True when a branch of the list jumps to no block of the list.</summary>
		public bool HasTargetsOutBounds() {
			return this.OfType<IBranch>().Any(branch => FindTargetIndex(branch.Target) < 0);
		}
	}
}
