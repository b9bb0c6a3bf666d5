/*
 * Animates an arrow adornment in a text view from a start source position to an end one. Start
 * stores the end point, colors and opacities, then sets the inherited start point. It derives
 * Duration from the on-screen distance and the angle from the two pixel positions, and calls the
 * base StartCore. StartCore builds the adornment through CreateAnimatedAdornment and starts the
 * timer. If the resulting adornment is an ArrowAdornment, it is then given the view.
 * ResetCoordinates, called by the base Stop, clears the end point along with the start point.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore.Adornments;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using EnvDTE;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;
using Colors = DevExpress.ZenmeRix.Platform.Drawing.Colors;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace DevExpress.CodeRush.PlugInCore {
	public class AnimatedArrow : AnimationFrame {
		double _Angle;
		Color _BorderColor = Colors.Black;
		double _FillColorOpacity = 0.50;
		double _BorderColorOpacity = 0.50;
		/// <summary>
		/// -1 marks an unset end point, restored by ResetCoordinates after Stop.
		/// </summary>
		int _EndLine = -1;
		int _EndColumn = -1;
		/// <summary>
		/// Drawing speed used by SetDuration; only read when Start runs.
		/// </summary>
		double _PixelsPerSecond = 200;
		public AnimatedArrow(IContainer container) : base(container) { }
		public AnimatedArrow() : base() { }
		protected override ITextViewDocumentAdornment CreateAnimatedAdornment() {
			// Called from the base InitializeAdornment inside StartCore, so Start must assign
			// colors, opacities and _Angle before calling StartCore.
			return new ArrowDocAdornment(StartDocPoint, EndDocPoint, Color, BorderColor, _FillColorOpacity, _BorderColorOpacity, _Angle);
		}
		public void Start(TextView textView, SourcePoint startPoint, SourcePoint endPoint, Color fillColor, Color borderColor, double fillColorOpacity, double borderColorOpacity) {
			_EndColumn = endPoint.Offset;
			_EndLine = endPoint.Line;
			Color = fillColor;
			_BorderColor = borderColor;
			_FillColorOpacity = fillColorOpacity;
			_BorderColorOpacity = borderColorOpacity;
			// GetAngle reads _Line/_Column and _EndLine/_EndColumn, so the start and end fields
			// must be set before it runs.
			SetStartPoint(startPoint.Line, startPoint.Offset);
			SetDuration(textView, startPoint, endPoint);
			_Angle = GetAngle(textView);
			// StartCore returns without creating an adornment if one is already active or the view
			// is null.
			StartCore(textView);
			// _Adornment is still null if StartCore returned early, so the method stops here.
			var arrowAdornment = _Adornment as ArrowAdornment;
			if (arrowAdornment == null) return;
			arrowAdornment.View = textView;
		}
		public double GetAngle(TextView view) {
			Point startPoint = view.GetPointFromLineAndColumn(_Line, _Column);
			Point endPoint = view.GetPointFromLineAndColumn(_EndLine, _EndColumn);
			return GetAngleFromPoints(startPoint, endPoint);
		}
		public double GetAngleFromPoints(Point source, Point target) {
			double deltaX = target.X - source.X;
			double deltaY = target.Y - source.Y;
			// Atan2 yields -180..180 degrees, and adding 180 moves this to 0..360. For example, a
			// target 100 px to the right (dx 100, dy 0) gives 0 + 180 = 180, and a target directly
			// below (dy 100) gives 90 + 180 = 270.
			return Math.Atan2(deltaY, deltaX) * (180 / Math.PI) + 180;
		}
		private void SetDuration(TextView textView, SourcePoint startPoint, SourcePoint endPoint) {
			Point start = textView.GetPointFromLineAndColumn(startPoint.Line, startPoint.Offset);
			Point end = textView.GetPointFromLineAndColumn(endPoint.Line, endPoint.Offset);
			double deltaX = end.X - start.X;
			double deltaY = end.Y - start.Y;
			double distance = Math.Sqrt((deltaX * deltaX) + (deltaY * deltaY));
			// Example: points 300 px apart at 200 px/s give 1500 ms, so 1500 / 20 = 75 frames.
			// Identical points give 0, which the Duration setter raises to 1.
			Duration = (int)((distance) * 1000 / _PixelsPerSecond);
		}
		protected override void ResetCoordinates() {
			base.ResetCoordinates();
			_EndLine = -1;
			_EndColumn = -1;
		}
		DocPoint StartDocPoint => new DocPoint(Line, 0.7f, Column, 0f);
		DocPoint EndDocPoint => new DocPoint(_EndLine, 0.7f, _EndColumn, 0f);
		/// <summary>
		/// 20 ms ticks, so FramesCount is Duration / 20.
		/// </summary>
		protected internal override int Interval => 20;
		public double PixelsPerSecond {
			// Write-only; a new value affects only the next Start.
			set { _PixelsPerSecond = value; }
		}
		public Color BorderColor {
			get { return _BorderColor; }
			set { _BorderColor = value; }
		}
		public double ColorOpacity {
			get { return _FillColorOpacity; }
			set { _FillColorOpacity = value; }
		}
		public double BorderColorOpacity {
			get { return _BorderColorOpacity; }
			set { _BorderColorOpacity = value; }
		}
	}
}
