/*
 * Supplies the per-scope rules for InlineDetailsDeclarationNormalizationRule, one each for for,
 * using, fixed and foreach statements, all sharing the given normalizer. If two rules reported the
 * same scope type, the later one here would replace the earlier when registered.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization;

namespace DevExpress.ZenmeRix.Decompiler {
    public static class InternalRules {
        public static List<InlineDetailsDeclarationNormalizationRule.IInternalProcessingRule> GetRules(SourceTreeNormalizer normalizer) {
            return new List<InlineDetailsDeclarationNormalizationRule.IInternalProcessingRule>() {
                new ForProcessingRule(normalizer),
                new UsingProcessingRule(normalizer),
                new FixedProcessingRule(normalizer),
                new ForEachProcessingRule(normalizer),
            };
        }
    }
}
