/*
 * Wraps another element frame and places a tile rectangle inside its bounds, so an item can be
 * drawn at a chosen spot relative to a bound range. The tile is centered vertically in the base
 * frame, shifted by XOffset and YOffset, and then moved by the base frame's location.
 * ShiftToTheRight increases XOffset until the view reports no overlap. Range and NeedChecksInView
 * forward to the base frame when it carries a range.
 */
using System;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;
using Image = DevExpress.ZenmeRix.Platform.Drawing.Image;

namespace DevExpress.ZenmeRix.Adornments {
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;
    public class TileElementFrame : IElementFrame, IElementFrameWithRange {
        IElementFrame _BaseBinding;
        double _XOffset, _YOffset;
        double _TileWidth, _TileHeight;
        IElementFrameWithRange _BindingWithRange;
        public TileElementFrame(IElementFrame baseBinding) {
            _BaseBinding = baseBinding;
            _BindingWithRange = baseBinding as IElementFrameWithRange;
        }
        /// <summary>
        /// The binding comes from the CodeRush binding manager and is null when the adornments
        /// service or the manager is absent; CalculateGeometry then returns Zero.
        /// </summary>
        public TileElementFrame(TextView view, SourceRange range) {
            _BaseBinding = CreateRangeBinding(view, range);
            _BindingWithRange = _BaseBinding as IElementFrameWithRange;
        }
        IElementFrame CreateRangeBinding(TextView view, SourceRange range) {
            if (CodeRush.Adornments == null) return null;
            BindingManager manager = CodeRush.Adornments.BindingManager;
            if (manager == null) return null;
            return manager.CreateRangeBinding(view, range);
        }
        #region IElementFrame
        public virtual void CleanUp() {
            if (_BaseBinding != null)
                _BaseBinding.CleanUp();
            _BaseBinding = null;
            _BindingWithRange = null;
        }
        #endregion
        /// <summary>
        /// Calls the base frame directly, so it needs a base binding; after CleanUp, only
        /// CalculateGeometry guards against null.
        /// </summary>
        public virtual ElementFrameGeometry CalculateTileGeometry() {
            ElementFrameGeometry bindingGeometry = _BaseBinding.CalculateGeometry();
            return CalculateTileGeometry(bindingGeometry);
        }
        /// <summary>
        /// The geometry is relative to the base frame. A zero width or height takes the base size,
        /// and y is centered, e.g. base height 20, tile height 12 and YOffset 1 give y = (20 - 12)
        /// / 2 + 1 = 5.
        /// </summary>
        public virtual ElementFrameGeometry CalculateTileGeometry(ElementFrameGeometry bindingGeometry) {
            Rect bindingRect = bindingGeometry.Bounds;
            double tileHeight = TileHeight;
            double tileWidth = TileWidth;

            if (tileHeight == 0)
                tileHeight = bindingRect.Height;
            if (tileWidth == 0)
                tileWidth = bindingRect.Width;
            double imageY = (bindingRect.Height - tileHeight) / 2;
            Point tileLocation = new Point(XOffset, imageY + YOffset);
            Rect tileRect = new Rect(tileLocation, new Size(tileWidth, tileHeight));
            return new ElementFrameGeometry(tileLocation, tileRect, tileRect.BottomRight, tileRect);
        }
        public IElementFrame GetBaseFrame() {
            return _BaseBinding;
        }
        public virtual ElementFrameGeometry CalculateGeometry() {
            if (_BaseBinding == null)
                return ElementFrameGeometry.Zero;
            ElementFrameGeometry bindingGeometry = _BaseBinding.CalculateGeometry();
            ElementFrameGeometry tileGeometry = CalculateTileGeometry(bindingGeometry);
            // The tile is moved by the base location to turn its relative position into frame
            // space; if the tile geometry equals Zero, the base geometry is returned unchanged.
            if (tileGeometry != ElementFrameGeometry.Zero)
                return tileGeometry.Offest(bindingGeometry.Location);
            return bindingGeometry;
        }
        public DevExpress.ZenmeRix.Platform.Drawing.Rect ShiftToTheRight(TextView view) {
            if (view == null)
                return DevExpress.ZenmeRix.Platform.Drawing.Rect.Empty;
            DevExpress.ZenmeRix.Platform.Drawing.Rect elementBounds = CalculateGeometry().Bounds;
            DevExpress.ZenmeRix.Platform.Drawing.Rect intersectedBounds = view.GetIntersectedBounds(elementBounds);
            // Each pass moves right by the overlap width rounded up plus one, then recomputes. For
            // example, left 100 and overlap right 110.4 add 12. XOffset keeps the accumulated
            // shift.
            while (!intersectedBounds.IsEmpty){
                XOffset += Math.Ceiling(intersectedBounds.Right - elementBounds.Left) + 1;
                elementBounds = CalculateGeometry().Bounds;
                intersectedBounds = view.GetIntersectedBounds(elementBounds);
            }
            return elementBounds;
        }
        #region Properties
        public double XOffset {
            get { return _XOffset; }
            set { _XOffset = value; }
        }
        public double YOffset {
            get { return _YOffset; }
            set { _YOffset = value; }
        }
        public double TileWidth {
            get { return _TileWidth; }
            set { _TileWidth = value; }
        }
        public double TileHeight {
            get { return _TileHeight; }
            set { _TileHeight = value; }
        }
        #endregion
        #region IElementFrameWithRange implementation
        public SourceRange Range {
            get {
                if (_BindingWithRange == null)
                    return SourceRange.Empty;
                return _BindingWithRange.Range;
            }
        }
        /// <summary>
        /// Without a range-carrying base frame, the getter reports false and the setter does
        /// nothing.
        /// </summary>
        public bool NeedChecksInView {
            get {
                if (_BindingWithRange == null)
                    return false;
                return _BindingWithRange.NeedChecksInView;
            }
            set {
                if (_BindingWithRange == null)
                    return;
                _BindingWithRange.NeedChecksInView = value;
            }
        }
        #endregion
    }
}
