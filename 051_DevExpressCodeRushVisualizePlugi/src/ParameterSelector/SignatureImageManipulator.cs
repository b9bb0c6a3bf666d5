/*
 * Tracks which part of a SignatureImageMarking has focus and swaps parameters left or right,
 * optionally through a PartAnimation. Only one animation runs at a time: focus changes are ignored
 * while it runs, but a move completes it first and then proceeds. Moves always act on the focused
 * part, and Reorder passes the pair to PartAnimation in left-to-right order.
 */
using DevExpress.CodeRush.VisualizePlugins.ParameterSelector.UI;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector {
    public class SignatureImageManipulator {
        private SignatureImageMarking marking;
        private SignatureImagePart focused;
        
        /// <summary>
        /// Non-null only while an animated swap runs; cleared by the completion callback given to
        /// PartAnimation.Start or by StopActiveAnimation.
        /// </summary>
        private PartAnimation activeAnimation;

        public SignatureImageManipulator(SignatureImageMarking marking) {
            this.marking = marking;
        }
        private bool HasActiveAnimation() {
            return activeAnimation != null;
        }
        /// <summary>
        /// Forces the running animation to finish before the next action, then drops the reference.
        /// </summary>
        private void StopActiveAnimation() {
            if (!HasActiveAnimation())
                return;
            activeAnimation.Complete();
            activeAnimation = null;
        }
        private void Reorder(SignatureImagePart first, SignatureImagePart second, bool useAnimation) {
            StopActiveAnimation();
            if (first == null || second == null)
                return;
            if (useAnimation)
                activeAnimation = PartAnimation.Start(marking, this, first, second, () => activeAnimation = null);
            else
                PartAnimation.ApplyWithoutAnimation(marking, this, first, second);
        }

        /// <summary>
        /// Selects exactly the given part and deselects all others; passing null clears every
        /// selection and leaves nothing focused.
        /// </summary>
        public void Focus(SignatureImagePart part) {
            if (HasActiveAnimation())
                return;
            foreach (var p in marking.Parts)
                if (p != part)
                    p.Selected = false;
            if(part != null)
                part.Selected = true;
            focused = part;
        }
        public void FocusFirst() {
            if (HasActiveAnimation())
                return;
            var part = marking.GetFirstMovableParameter();
            Focus(part);
        }

        public void FocusLast() {
            if (HasActiveAnimation())
                return;
            var part = marking.GetLastMovableParameter();
            Focus(part);
        }

        /// <summary>
        /// Cycling is on, so moving past the last movable parameter wraps to the first, and with
        /// nothing focused focus starts at the first.
        /// </summary>
        public void FocusNext() {
            if (HasActiveAnimation())
                return;
            var part = marking.GetNextMovableParameter(focused, true);
            Focus(part);
        }

        public void FocusPrevious() {
            if (HasActiveAnimation())
                return;
            var part = marking.GetPreviousMovableParameter(focused, true);
            Focus(part);
        }

        /// <summary>
        /// Returns false without reordering when the focused part cannot swap with its left
        /// neighbour, including when nothing is focused.
        /// </summary>
        public bool MoveLeft(bool useAnimation = true) {
            if (HasActiveAnimation())
                StopActiveAnimation();
            if (!marking.CanMoveParameterLeft(focused))
                return false;
            var previous = marking.GetPreviousParameter(focused);
            // The pair is passed left-then-right, so the focused part is second here and first in
            // MoveRight.
            Reorder(previous, focused, useAnimation);
            return true;
        }

        public bool MoveRight(bool useAnimation = true) {
            if (HasActiveAnimation())
                StopActiveAnimation();
            if (!marking.CanMoveParameterRight(focused))
                return false;
            var next = marking.GetNextParameter(focused);
            Reorder(focused, next, useAnimation);
            return true;
        }

        public SignatureImagePart Focused {
            get { return focused; }
        }
    }
}
