/*
 * Lets the inline-declaration normalization treat fixed statements as scopes: it registers under
 * the Fixed node type and counts an element as an initializer when it is among the statement's
 * detail nodes.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization;

namespace DevExpress.ZenmeRix.Decompiler {
    public class FixedProcessingRule : InitalizerProcessingRule {
        public FixedProcessingRule(SourceTreeNormalizer normalizer) : base(normalizer) { }
        public override Type GetScopeType() {
            return typeof(Fixed);
        }
        public override bool IsValidScope(IElement scope) {
            return scope is Fixed;
        }
        protected override bool IsInitalizer(IElement scope, IElement principal) {
            return ((Fixed)scope).DetailNodes.Contains(principal);
        }
    }
}
