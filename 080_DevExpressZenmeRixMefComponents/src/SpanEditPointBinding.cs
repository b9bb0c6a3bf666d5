/*
 * A span binding whose range follows two edit points and whose frame geometry comes from the
 * character rectangles at the range's start and end in the current snapshot. Range is rebuilt from
 * the points on every read. After CleanUp clears them, Range is Empty and the geometry is Zero.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Wpf;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.MefComponents {
	public class SpanEditPointBinding : SpanCodeBinding {
		EditPoint _Start;
		EditPoint _End;

		public SpanEditPointBinding(TextView view, EditPoint start, EditPoint end)
			: base(view, new SourceRange(start.ToSourcePoint(), end.ToSourcePoint())) {
			_Start = start;
			_End = end;
		}

		protected override ElementFrameGeometry CalculateGeometry(Point startFraction, Point endFraction) {
			ElementFrameGeometry result = ElementFrameGeometry.Zero;
			if (_Start == null || _End == null) return result;

			if (Range.LogicalRange.IsEmpty) return result;

			try {
				// Conversion or character lookup can fail on a stale range; the catch turns any
				// such failure into Zero geometry instead of an exception.
				var span = SourceRangeConverter.GetVirtualSnapshotSpan(GetCurrentSnapshot(), this.Range.LogicalRange);
				if (!span.HasValue) return result;
				Rect startCharRect = GetCharRect(span.Value.Start);
				Rect endCharRect = GetCharRect(span.Value.End);
				// Each corner's location is the top-left of its character rectangle.
				return new ElementFrameGeometry(startCharRect.Location, startCharRect, endCharRect.Location, endCharRect);
			} catch {
				return result;
			}
		}

		public override void CleanUp() {
			base.CleanUp();
			_Start = null;
			_End = null;
		}
		public override SourceRange Range {
			get {
				// After CleanUp both points are null, so this returns Empty rather than
				// dereferencing them.
				if (_Start == null || _End == null) return SourceRange.Empty;
				return new SourceRange(_Start.ToSourcePoint(), _End.ToSourcePoint());
			}
		}
	}
}
