using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization;

namespace DevExpress.ZenmeRix.Decompiler {
    /// <summary>
    /// The normalizer of decompiled code: an element it copies keeps what the decompiler's
    /// declaration cache knew about the original (InstructionProcessor.CacheSync).
    /// </summary>
    public class DecompilerSourceTreeNormalizer : SourceTreeNormalizer {
        readonly InstructionProcessor _Processor;

        public DecompilerSourceTreeNormalizer(InstructionProcessor processor) {
            _Processor = processor;
        }
        public override IElement CloneElement(IElement element) {
            IElement clone = base.CloneElement(element);
            if(_Processor != null)
                _Processor.CacheSync(element, clone);
            return clone;
        }
    }
}
