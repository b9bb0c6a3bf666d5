/*
 * Swaps two signature image parts inside a marking, either by moving them along curved paths or at
 * once. The constructor records both parts' list indices, coordinates and lines before anything
 * moves, then starts the animation right away. Complete swaps the two entries in marking.Parts,
 * gives each part the other's recorded coordinates and line, refreshes directions and locations,
 * and runs the optional callback. Start returns the running animation; ApplyWithoutAnimation
 * builds one with no callback and calls Complete at once, which removes the animation the
 * constructor had just started.
 */
using System;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector {
    class PartAnimation {
        SignatureImageMarking marking;
        SignatureImageManipulator manipulator;
        SignatureImagePart first;
        SignatureImagePart second;
        Action complete;
        /// <summary>
        /// Captured before animating, because the frame callback overwrites X and Y; Complete uses
        /// these recorded values, not the mid-flight ones.
        /// </summary>
        int firstIdx;
        int secondIdx;
        double firstX, firstY;
        double secondX, secondY;
        int firstLine;
        int secondLine;
        private PartAnimation(SignatureImageMarking marking, SignatureImageManipulator manipulator, SignatureImagePart first, SignatureImagePart second, Action complete) {
            this.marking = marking;
            this.manipulator = manipulator;
            this.first = first;
            this.second = second;
            this.complete = complete;
            firstIdx = marking.Parts.IndexOf(first);
            secondIdx = marking.Parts.IndexOf(second);
            firstX = first.X;
            firstY = first.Y;
            secondX = second.X;
            secondY = second.Y;
            firstLine = first.Line;
            secondLine = second.Line;
            this.StartAnimation();
        }
        /// <summary>
        /// Adds the widths of the parts after index until the next parameter or argument part. For
        /// parts [param, comma(4), space(6), param] and index 0 the result is 10.
        /// </summary>
        private double GetSpacesWidthAfter(int index) {
            double res = 0;
            for (int i = index + 1; i < marking.Parts.Count; i++) {
                var item = marking.Parts[i];
                if (item is ParameterImagePart || item is ArgumentImagePart) break;
                res += item.Width;
            }
            return res;
        }
        private void StartAnimation() {
            first.MoveDirection = MoveDirection.None;
            second.MoveDirection = MoveDirection.None;
            int xOffset = 10;
            int yOffset = 15;
            // Parts on different lines get no vertical arc, and second keeps its own X as first's
            // target.
            if (first.Y != second.Y) yOffset = 0;
            // On one line, first ends where it will sit once second takes its slot: first.X 0,
            // second.Width 30 and 10 of separators after first give 40.
            double secondNewX = yOffset == 0 ? second.X : first.X + second.Width + GetSpacesWidthAfter(firstIdx);
            // Four-point paths: first rises by yOffset and second drops by it, so the two parts
            // pass each other without overlapping.
            string animXY = string.Format("M{0},{1} {2},{3} {4},{5} {6},{7}", (int)first.X, (int)first.Y, (int)first.X + xOffset, (int)first.Y - yOffset, (int)secondNewX - xOffset, (int)second.Y - yOffset, (int)secondNewX, (int)(second.Y));
            var pathFirst = System.Windows.Media.Geometry.Parse(animXY).GetFlattenedPathGeometry();
            string seAnimXY = string.Format("M{0},{1} {2},{3} {4},{5} {6},{7}", (int)second.X, (int)second.Y, (int)second.X + xOffset, (int)second.Y + yOffset, (int)first.X - xOffset, (int)first.Y + yOffset, (int)first.X, (int)(first.Y));
            var pathSecond = System.Windows.Media.Geometry.Parse(seAnimXY).GetFlattenedPathGeometry();
            // Each frame reads the point at the given fraction of each flattened path's length, so
            // both parts move in step.
            first.Animate((progress) => {
                System.Windows.Point pointFirst;
                System.Windows.Point tgFirst;
                pathFirst.GetPointAtFractionLength(progress, out pointFirst, out tgFirst);
                first.X = pointFirst.X;
                first.Y = pointFirst.Y;
                System.Windows.Point pointSecond;
                System.Windows.Point tgSecond;
                pathSecond.GetPointAtFractionLength(progress, out pointSecond, out tgSecond);
                second.X = pointSecond.X;
                second.Y = pointSecond.Y;
            }
            , () => this.Complete());
        }
        public static PartAnimation Start(SignatureImageMarking marking, SignatureImageManipulator manipulator, SignatureImagePart first, SignatureImagePart second, Action complete) {
            return new PartAnimation(marking, manipulator, first, second, complete);
        }
        public static void ApplyWithoutAnimation(SignatureImageMarking marking, SignatureImageManipulator manipulator, SignatureImagePart first, SignatureImagePart second) {
            var animation = new PartAnimation(marking, manipulator, first, second, null);
            animation.Complete();
        }
        /// <summary>
        /// Stops the animation first so no later frame moves the parts after the swap; it is also
        /// called from the animation's end callback.
        /// </summary>
        public void Complete() {
            first.RemoveAnimate();
            marking.Parts[firstIdx] = second;
            marking.Parts[secondIdx] = first;
            // The recorded positions are exchanged as they were; RefreshLocations then recomputes
            // the final layout.
            first.X = secondX;
            first.Y = secondY;
            second.X = firstX;
            second.Y = firstY;
            first.Line = secondLine;
            second.Line = firstLine;
            marking.RefreshDirections();
            marking.RefreshLocations();
            complete?.Invoke();
        }
        /// <summary>
        /// Reflects only first's animation, which drives both parts.
        /// </summary>
        public bool IsActive { get { return first.AnimationIsActive(); } }
    }
}
