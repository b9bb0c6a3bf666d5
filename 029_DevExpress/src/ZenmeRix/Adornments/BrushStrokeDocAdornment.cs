/*
 * Document adornment over a source range that, for each feature and binding asked for, produces a
 * BrushStrokeViewAdornment.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.Adornments
{
    public class BrushStrokeDocAdornment : CodeDocumentAdornment
    {
        public BrushStrokeDocAdornment(SourceRange range)
            : base(range)
        {
        }
        protected override TextViewAdornment NewAdornment(string feature, IElementFrame binding)
        {
            return new BrushStrokeViewAdornment(feature, binding);
        }
    }
}
