/*
 * Holds the transform currently applied to a line and the one to apply next. IsEmpty is true when
 * both are equal, which the animation reads as nothing left to draw.
 */
using Microsoft.VisualStudio.Text.Formatting;

namespace DevExpress.CodeRush.VisualStudio.LineTransformations {
    internal class LineTransformationAnimationStep {
        public LineTransform NextTransformation { get; private set; }
        public LineTransform CurrentTransformation { get; private set; }

        public bool IsEmpty {
            get { return CurrentTransformation.Equals(NextTransformation); }
        }

        public void SetValues(LineTransform currentTransformation, LineTransform nextTransformation) {
            CurrentTransformation = currentTransformation;
            NextTransformation = nextTransformation;

        }
    }
}
