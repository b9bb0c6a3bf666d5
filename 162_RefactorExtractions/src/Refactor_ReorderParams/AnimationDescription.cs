/*
 * Holds a source range, a text string and a target source point, all set once by the constructor
 * and kept as public, writable fields.
 */
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_ReorderParams
{
    public class AnimationDescription
    {
        public SourceRange Range;
        public SourcePoint Target;
        public string Text;

        public AnimationDescription(SourceRange range, string text, SourcePoint target)
        {
            Range = range;
            Target = target;
            Text = text;
        }
    }
}
