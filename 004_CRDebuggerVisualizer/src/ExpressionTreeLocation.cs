/*
 * Locates a whole expression tree in source, together with the range of its parent statement and
 * the range of its assignment target. Binding attaches the extra ranges to the editor alongside
 * the base range, and the getters return copies.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace CR_DebuggerVisualizer
{
    internal class ExpressionTreeLocation : ElementLocation
    {
        private SourceRange _ParentStatementRange;
        private SourceRange _AssignedToRange;

        public ExpressionTreeLocation(SourceRange range, SourceRange parentStatementRange, SourceRange assignedToRange)
            : base(range)
        {
            _ParentStatementRange = parentStatementRange;
            _AssignedToRange = assignedToRange;
        }

        public SourceRange ParentStatementRange
        {
            get { return new SourceRange(_ParentStatementRange); }
        }

        public SourceRange AssignedToRange
        {
            get { return new SourceRange(_AssignedToRange); }
        }

        public override void BindToCode(IDisposableEditPointFactory editPointFactory)
        {
            base.BindToCode(editPointFactory);

            _ParentStatementRange.BindToCode(editPointFactory);

            // The assignment range is bound only when it is non-empty, but UnbindFromCode removes
            // its bindings in either case.
            if (!_AssignedToRange.IsEmpty)
            {
                _AssignedToRange.BindToCode(editPointFactory);
            }
        }

        public override void UnbindFromCode()
        {
            _ParentStatementRange.RemoveAllBindings();
            _AssignedToRange.RemoveAllBindings();

            base.UnbindFromCode();
        }
    }
}
