/*
 * Source-range document adornment whose per-view form is an Arrow90ViewAdornment built from the
 * given feature and binding.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.Adornments
{
    public class Arrow90DocAdornment : CodeDocumentAdornment
    {
        public Arrow90DocAdornment(SourceRange range)
            : base(range)
        {
        }
        protected override TextViewAdornment NewAdornment(string feature, IElementFrame binding)
        {
            return new Arrow90ViewAdornment(feature, binding);
        }
    }
}
