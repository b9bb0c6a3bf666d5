/*
 * Runs a moving animation that cleans up after itself. Before each cell is drawn, the area drawn
 * in the previous frame is erased. While a frame is prepared, the affected area becomes the union
 * of the last erased area and the last drawing area, and the erased area is then cleared so it is
 * counted only once. The affected area is used as the source rectangle and, offset by the target
 * frame position, as the destination rectangle. Start clears the last drawing area, so nothing
 * from an earlier run is erased.
 */
using System.ComponentModel;
using System.Drawing;
using DevExpress.CodeRush.Win32;


#region shimmer stuff ...
namespace DevExpress.CodeRush.PlugInCore {
	public class GdiMovingAnimation:GdiAnimationFrame {
		private bool _StopAnimationOnOutOfBounds;
		protected Rectangle _LastDrawingArea = Rectangle.Empty;
		protected Rectangle _AffectedArea = Rectangle.Empty;
		public GdiMovingAnimation(IContainer container)
			: base(container) {
		}
		public GdiMovingAnimation() {
		}
		protected override bool OnDrawCell(Graphics aGraphics) {
			EraseLastFrame();
			return base.OnDrawCell(aGraphics);
		}

		[Description("If true, animation will end when drawing happens completely out of bounds. If you set this property to true, make sure your animation doesn't start out of bounds (e.g., offscreen), or it will never be seen. You can also handle the DrawOutOfBounds event if you want to have greater control over when animation stops.")]
		public bool StopAnimationOnOutOfBounds {
			get {
				return _StopAnimationOnOutOfBounds;
			}
			set {
				_StopAnimationOnOutOfBounds = value;
			}
		}
		protected override Rectangle GetDestinationRectangle() {
			return GetAffectedRectangle();
		}
		protected override Rectangle GetSourceRectangle() {
			return _AffectedArea;
		}
		protected override void OnDrawOutOfBounds() {
			base.OnDrawOutOfBounds();
			if(_StopAnimationOnOutOfBounds) { 
				Stop();
			}
		}
		protected Rectangle GetAffectedRectangle() {
			Rectangle result = _AffectedArea;
			// Offset changes only the local copy, because Rectangle is a struct, so _AffectedArea
			// stays in source coordinates.
			result.Offset(TargetFrameX, TargetFrameY);
			return result;
		}
		protected virtual void CalculateAffectedArea() {
			if(_LastErasedArea != Rectangle.Empty) {
				_AffectedArea = Rectangle.Union(_LastErasedArea, _LastDrawingArea);
			}
			else {
				_AffectedArea = _LastDrawingArea;
			}
			_LastErasedArea = Rectangle.Empty;
		}
		protected override void PrepareToDrawSingleFrame() {
			base.PrepareToDrawSingleFrame();
			CalculateAffectedArea();
		}
		protected virtual void EraseLastFrame() {
			if(_LastDrawingArea != Rectangle.Empty) {
				EraseArea(_LastDrawingArea);
			}
		}
		public override void Start(HWND handle, Rectangle rectangle) {
			_LastDrawingArea = Rectangle.Empty;
			base.Start(handle, rectangle);
		}
	}
}
#endregion
