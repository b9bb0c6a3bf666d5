/*
 * Base class for normalization rules, giving defaults that subclasses override: Execute returns
 * null, Supports accepts every element, and enumeration runs in a single pass.
 */
using DevExpress.CodeRush.StructuralParser;
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization
{
    public abstract class NormalizationRule : INormalizationRule
    {
        public virtual IElement Execute(IElement element)
        {
            return null;
        }

        public virtual bool Supports(IElement element)
        {
            return true;
        }

        public virtual SourceTreeEnumerationMode EnumerationMode
        {
            get
            {
                return SourceTreeEnumerationMode.SinglePass;
            }
        }

        public SourceTreeNormalizer Normalizer
        {
            get
            {
                return _Normalizer;
            }
            set
            {
                _Normalizer = value;
            }
        }
        private SourceTreeNormalizer _Normalizer;

        public override string ToString()
        {
            // For a subclass named MyRule that keeps the default mode, this gives "Type: MyRule
            // Mode:SinglePass".
            return string.Format("Type: {0} Mode:{1}", GetType().Name, EnumerationMode);
        }
    }
}
