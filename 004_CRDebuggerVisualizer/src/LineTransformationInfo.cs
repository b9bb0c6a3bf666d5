/*
 * Immutable pair of the line transformation a line needs and the one it actually gets, used to
 * detect when the bottom space it gets falls short.
 */
namespace CR_DebuggerVisualizer {
    using DevExpress.CodeRush.Core;
    
    struct LineTransformationInfo {
        /// <summary>
        /// Both halves are the same value, so HidesCodeBelow is false for Empty.
        /// </summary>
        public static readonly LineTransformationInfo Empty = new LineTransformationInfo(LineTransformation.Empty, LineTransformation.Empty);
        readonly LineTransformation _RequiredTransformation;
        readonly LineTransformation _EffectiveTransformation;
        public LineTransformationInfo(LineTransformation requiredTransformation, LineTransformation effectiveTransformation) {
            _EffectiveTransformation = effectiveTransformation;
            _RequiredTransformation = requiredTransformation;
        }
        public LineTransformation RequiredTransformation { get { return _RequiredTransformation; } }
        public LineTransformation EffectiveTransformation { get { return _EffectiveTransformation; } }
        public bool HidesCodeBelow {
            // True only when more bottom space is required than is in effect: required 20 and
            // effective 12 gives true, while equal values give false.
            get { return _RequiredTransformation.BottomSpace > _EffectiveTransformation.BottomSpace; }
        }          
    }
}
