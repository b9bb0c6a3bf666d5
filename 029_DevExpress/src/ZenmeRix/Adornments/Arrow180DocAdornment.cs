/*
 * Source-range document adornment whose per-view form is an Arrow180ViewAdornment built from the
 * given feature and binding.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.Adornments
{
    public class Arrow180DocAdornment : CodeDocumentAdornment
    {
        public Arrow180DocAdornment(SourceRange range)
            : base(range)
        {
        }
        protected override TextViewAdornment NewAdornment(string feature, IElementFrame binding)
        {
            return new Arrow180ViewAdornment(feature, binding);
        }
    }
}
