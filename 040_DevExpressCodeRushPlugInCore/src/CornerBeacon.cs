/*
 * Animates a corner beacon around the rectangle from an upper-left to a lower-right source point,
 * with a pixel distance that defaults to 26. Start stores the lower-right point and the distance,
 * then the base Start takes the upper-left point as the start line and column.
 * CreateAnimatedAdornment reads all of these values.
 */
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore.Adornments;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.PlugInCore {
	public class CornerBeacon : AnimationFrame {
		int _EndLine = -1;
		int _EndColumn = -1;
		double _Distance = 26;
		public CornerBeacon(IContainer container) : base(container) { }
		public CornerBeacon() : base() { }
		protected override ITextViewDocumentAdornment CreateAnimatedAdornment() {
			return new CornerBeaconDocAdornment(StartDocPoint, EndDocPoint, _Distance, Color);
		}
		public void Start(TextView textView, SourcePoint upperLeft, SourcePoint lowerRight, int distance) {
			_EndColumn = lowerRight.Offset;
			_EndLine = lowerRight.Line;
			_Distance = distance;
			base.Start(textView, upperLeft.Line, upperLeft.Offset);
		}
		protected override void ResetCoordinates() {
			base.ResetCoordinates();
			_EndLine = -1;
			_EndColumn = -1;
			// Stop calls this, so the next start defaults to a distance of 26 unless Start passes
			// another.
			_Distance = 26;
		}
		DocPoint StartDocPoint => new DocPoint(Line, 0.7f, Column, 0f);
		DocPoint EndDocPoint => new DocPoint(_EndLine, 0.7f, _EndColumn, 0f);
	}
}
