/*
 * Editor adornment that puts a duplicate-code progress indicator into text views. It keeps the
 * hint container, animation mode and found-state flag from construction. For each view it passes
 * them, with its Feature name, to a new DuplicateCodeProgressViewAdornment.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using PointF = DevExpress.ZenmeRix.Platform.Drawing.Point;
using SizeF = DevExpress.ZenmeRix.Platform.Drawing.Size;

namespace CR_DuplicateCodeUI
{
    public class DuplicateCodeProgressAdornment : EditorAdornment
    {
        private ITextViewHintContainer _Container;
        AnimationMode _AnimationMode;
        private bool _PlayAnimationForFoundState;
        public DuplicateCodeProgressAdornment(ITextViewHintContainer container, AnimationMode animationMode, bool playAnimationForFoundState)
        {
            _Container = container;
            _AnimationMode = animationMode;
            _PlayAnimationForFoundState = playAnimationForFoundState;
            // Each view adornment built in GetTextViewAdornment receives this Feature name.
            Feature = "CR_DuplicateCodeProgress";
        }
        protected override bool ShouldUpdateAdornmentForView(TextView textView, TextViewAdornment viewAdornment)
        {
            // Always false, so this class never asks for an existing view adornment to be updated.
            return false;
        }
        protected override TextViewAdornment GetTextViewAdornment(TextView textView)
        {
            // A fixed frame from (0,0) to (17,17), so every view gets the same location whatever
            // the text view.
            IElementFrame location = new RectBinding(new PointF(0, 0), new PointF(17, 17));
            return new DuplicateCodeProgressViewAdornment(_Container, Feature, textView, location, _AnimationMode, _PlayAnimationForFoundState);
        }
    }
}
