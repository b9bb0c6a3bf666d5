/*
 * Contract for optimizer rules: each one gets the block list along with the whole rule set.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.Decompiler.Optimize.Rules {
    internal interface IOptimizeRule {
        bool Apply(BlockList blocks, IEnumerable<IOptimizeRule> rules);
    }
}
