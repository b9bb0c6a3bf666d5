/*
 * Collects runs of consecutive stroke-less, filled shapes (four-point polygons or rectangles
 * without rounded corners) whose fill colors differ only slightly, and passes each run of three or
 * more to SimplifyPolygonsInternal. Shapes are fed one at a time to CheckIfGradientShape, and the
 * run is held in fields between calls. A shape that does not qualify, or whose color breaks the
 * run, triggers ResetLastPolygon. A run still pending is only simplified when ResetLastPolygon is
 * called.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using DevExpress.XamlTools.Utilities;
using DevExpress.XamlTools.Simplify;

namespace DevExpress.XamlTools.Metafile {
	class SimplifyGradientPolygonHelper {

		List<Shape> _shapesToSimplify;
		Color _lastColor;
		Shape _lastShape;

		public void CheckIfGradientShape(Shape newShape) {
			Polygon poly = newShape as Polygon;
			if(poly != null && poly.Points.Count == 4 && poly.Stroke == null && poly.Fill != null) {
				//do nothing
			} else {
				Rectangle rect = newShape as Rectangle;
				if(rect != null && rect.Stroke == null && rect.Fill != null && !HasNonZeroValue(rect.RadiusX) && !HasNonZeroValue(rect.RadiusY)) {
					//do nothing
				} else {
					ResetLastPolygon();
					return;
				}
			}
			Color c;
			if(!GetBrushColor(newShape.Fill, out c)) {
				ResetLastPolygon();
				return;
			}
			if(_lastShape == null) {
				_lastShape = newShape;
				_lastColor = c;
				return;
			}
			if(AreColorsSimilar(_lastColor, c)) {
				if(_shapesToSimplify == null) {
					_shapesToSimplify = new List<Shape>();
					_shapesToSimplify.Add(_lastShape);
				}
				_shapesToSimplify.Add(newShape);
				_lastShape = newShape;
				_lastColor = c;
			} else {
				// The breaking shape is dropped rather than kept as the start of a new run,
				// because the reset clears _lastShape.
				ResetLastPolygon();
			}
		}

		public void ResetLastPolygon() {
			// A run of two shapes is discarded without simplification.
			if(_shapesToSimplify != null && _shapesToSimplify.Count > 2) {
				SimplifyPolygonsInternal simplifyPolygonsInternal = new SimplifyPolygonsInternal();
				simplifyPolygonsInternal.Simplify(_shapesToSimplify);
			}
			_shapesToSimplify = null;
			_lastShape = null;
		}

		static bool AreColorsSimilar(Color c1, Color c2) {
			// Sums the per-channel differences, so A/R/G/B differences of 10, 10, 5 and 0 give 25,
			// which counts as similar.
			return Math.Abs(c1.A - c2.A) + Math.Abs(c1.R - c2.R) + Math.Abs(c1.G - c2.G) + Math.Abs(c1.B - c2.B) < 30;
		}
		static bool GetBrushColor(System.Windows.Media.Brush brush, out Color outColor) {
			return ColorUtils.GetBrushColor(brush, out outColor);
		}
		static bool HasNonZeroValue(double value) {
			// NaN is treated the same as zero.
			return !double.IsNaN(value) && value != 0;
		}
	}

}
