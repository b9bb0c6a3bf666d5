/*
 * Carries the data for one selector move. The direction and the original range are fixed when the
 * object is built. NewRange starts equal to OldRange, and PositionsCount starts at 1. A receiver
 * can replace NewRange, SelectorPosition and PositionsCount, so the values read afterwards may
 * differ from the ones passed to the constructor.
 */
using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.PlugInCore {
    public class SelectorMovedEventArgs : EventArgs {
        MoveDirection _Direction;
        SourceRange _OldRange;
        SourceRange _NewRange;
        SelectorPosition _SelectorPosition;
        int _PositionsCount;

        public SelectorMovedEventArgs(MoveDirection direction, SourceRange oldRange, SelectorPosition selectorPosition) {
            _Direction = direction;
            _OldRange = oldRange;
            // NewRange starts as the old range, so reading it without a change reports no move.
            _NewRange = oldRange;
            _SelectorPosition = selectorPosition;
            _PositionsCount = 1;
        }

        public MoveDirection Direction { get { return _Direction; } }
        public SourceRange OldRange { get { return _OldRange; } }
        public SourceRange NewRange {
            get { return _NewRange; }
            set {
                // The assignment is skipped when the new value equals the current one under the
                // SourceRange == operator.
                if (_NewRange == value)
                    return;
                _NewRange = value;
            }
        }
        public SelectorPosition SelectorPosition {
            get { return _SelectorPosition; }
            set {
                if (_SelectorPosition == value)
                    return;
                _SelectorPosition = value;
            }
        }
        public int PositionsCount {
            get { return _PositionsCount; }
            // There is no range check here, so zero or negative counts are accepted.
            set { _PositionsCount = value; }
        }
    }
}
