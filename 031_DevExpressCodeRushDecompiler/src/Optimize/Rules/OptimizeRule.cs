/*
 * Base for rules that rewrite a block list; Apply gets the whole rule set for nested sublists and
 * returns whether it changed the list.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Decompiler.Optimize.Instructions;
using DevExpress.CodeRush.Metadata.MethodBody;

namespace DevExpress.CodeRush.Decompiler.Optimize.Rules {
    abstract class OptimizeRule: IOptimizeRule {
        public abstract bool Apply(BlockList blocks, IEnumerable<IOptimizeRule> rules);
        /// <summary>
        /// Null, no instructions, or any last instruction other than Leave yields false.
        /// </summary>
        protected bool IsLinearBlockWithReturn(ILinearBlock linearBlock) {
            if (linearBlock == null)
                return false;
            var instructions = linearBlock.Instructions;
            if (instructions.Count() == 0)
                return false;
            return instructions.Last().TypeCode == InstructionTypeCode.Leave;
        }
    }
}
