/*
 * Lets the inline-declaration normalization treat using statements as scopes: it registers under
 * the UsingStatement type and counts an element as an initializer when it is among the statement's
 * detail nodes.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization;

namespace DevExpress.ZenmeRix.Decompiler {
    public class UsingProcessingRule : InitalizerProcessingRule {
        public UsingProcessingRule(SourceTreeNormalizer normalizer) : base(normalizer) { }
        public override Type GetScopeType() {
            return typeof(UsingStatement);
        }
        public override bool IsValidScope(IElement scope) {
            return scope is UsingStatement;
        }
        protected override bool IsInitalizer(IElement scope, IElement principal) {
            return ((UsingStatement)scope).DetailNodes.Contains(principal);
        }
    }
}
