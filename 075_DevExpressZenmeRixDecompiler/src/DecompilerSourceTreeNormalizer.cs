using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization;

namespace DevExpress.ZenmeRix.Decompiler {
    /// <summary>
    /// The normalizer of decompiled code: an element it copies keeps, for each of its parts, what
    /// the decompiler's declaration cache knew about the original part.
    /// </summary>
    public class DecompilerSourceTreeNormalizer : SourceTreeNormalizer {
        readonly InstructionProcessor _Processor;

        public DecompilerSourceTreeNormalizer(InstructionProcessor processor) {
            _Processor = processor;
        }
        public override IElement CloneElement(IElement element) {
            IElement clone = base.CloneElement(element);
            CopyDeclarations(element as LanguageElement, clone as LanguageElement);
            return clone;
        }
        void CopyDeclarations(LanguageElement original, LanguageElement clone) {
            if(original == null || clone == null || _Processor == null)
                return;
            DeclarationCache cache = _Processor.Cache;
            if(cache.ContainsKey(original))
                cache.Add(clone, cache.GetDeclaration(original));
            CopyDeclarations(original.Nodes, clone.Nodes);
            CopyDeclarations(original.DetailNodes, clone.DetailNodes);
        }
        void CopyDeclarations(NodeList original, NodeList clone) {
            if(original == null || clone == null)
                return;
            for(int i = 0; i < original.Count && i < clone.Count; i++)
                CopyDeclarations(original[i] as LanguageElement, clone[i] as LanguageElement);
        }
    }
}
