/*
 * Source-range document adornment whose per-view form is an Arrow135ViewAdornment built from the
 * given feature and binding.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.Adornments
{
    public class Arrow135DocAdornment : CodeDocumentAdornment
    {
        public Arrow135DocAdornment(SourceRange range)
            : base(range)
        {
        }
        protected override TextViewAdornment NewAdornment(string feature, IElementFrame binding)
        {
            return new Arrow135ViewAdornment(feature, binding);
        }
    }
}
