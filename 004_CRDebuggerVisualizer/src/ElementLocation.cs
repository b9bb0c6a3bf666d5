using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
    /// <summary>
    /// A range in the code that a value or decoration is shown for. Once bound to the code, the
    /// range follows the edits of the document; Range hands out copies, so callers cannot move it.
    /// </summary>
    internal class ElementLocation : IElementLocation
    {
        private SourceRange _Range;

        public ElementLocation(SourceRange range)
        {
            _Range = range;
        }

        public virtual SourceRange Range
        {
            get { return new SourceRange(_Range); }
        }

        public virtual void BindToCode(IDisposableEditPointFactory editPointFactory)
        {
            _Range.BindToCode(editPointFactory);
        }

        public virtual void UnbindFromCode()
        {
            _Range.RemoveAllBindings();
        }
    }
}
