/*
 * Pairs a text view with an element frame so painters can reach both. Geometry comes from the
 * frame, and the range is read from it only when it implements IElementFrameWithRange; otherwise
 * the range is Empty.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Adornments {
    public class ViewElementFrame : IViewElementFrame {
        TextView _TextView;
        IElementFrame _Frame;
        public ViewElementFrame(TextView textView, IElementFrame frame) {
            _TextView = textView;
            _Frame = frame;
        }
        private SourceRange GetRange() {
            IElementFrameWithRange frame = _Frame as IElementFrameWithRange;
            if (frame == null)
                return SourceRange.Empty;
            return frame.Range;
        }
        public virtual void CleanUp() {
            _TextView = null;
            _Frame = null;
        }
        #region IViewElementFrame
        public ElementFrameGeometry CalculateGeometry() {
            // Returns null, not Zero, once CleanUp has cleared the frame or when no frame was
            // given.
            if (_Frame == null) return null;
            return _Frame.CalculateGeometry();
        }
        public IElementFrame GetBaseFrame() {
            return _Frame;
        }
        public DevExpress.CodeRush.Core.TextView TextView {
            get { return _TextView; }
        }
        public SourceRange Range {
            get { return GetRange(); }
        }
        /// <summary>
        /// Always true; assignments are ignored.
        /// </summary>
        public bool NeedChecksInView {
            get { return true; }
            set { }
        }
        #endregion
    }
}
