/*
 * Base for arrow shapes whose subclasses build point arrays starting from GetStartPoint. That
 * helper steps startPt through NewPoint(0, 107) by reference and then adds the offsets unscaled,
 * so the caller's startPt and the returned point agree. After the base class computes scales,
 * Inverted negates the vertical scale and Mirror negates both horizontal scales. Each property
 * setter calls InvalidateCoordinates only when its value actually changes.
 */
namespace DevExpress.CodeRush.Core
{
	// GdiBaseArrow.cs
	using System.Drawing;

	public abstract class GdiBaseArrow : GdiPointHighlighter
	{
		bool _Inverted = false;
		bool _Mirror = false;

		int _HorizontalOffset = 0;
		int _VerticalOffset = 0;

		public GdiBaseArrow()
		{
			SetScalingDenominators(88.4f, 170f);
		}

		protected PointF GetStartPoint(ref PointF startPt)
		{
			NewPoint(ref startPt, 0, 107);

			startPt.X += this._HorizontalOffset;
			startPt.Y += this._VerticalOffset;

			return startPt;
		}

		protected override void CalculateScale(TextView textView)
		{
			base.CalculateScale(textView);

			if (_Inverted)
				_VerticalScale = -_VerticalScale;

			if (_Mirror)
			{
				_HorizontalScale = -_HorizontalScale;
				_HorizontalCharScale = -_HorizontalCharScale;
			}
		}

		public bool Inverted
		{
			get { return _Inverted; }
			set
			{
				if (_Inverted == value) return;
				_Inverted = value;
				InvalidateCoordinates();
			}
		}

		public bool Mirror
		{
			get { return _Mirror; }
			set
			{
				if (_Mirror == value) return;
				_Mirror = value;
				InvalidateCoordinates();
			}
		}

		public int HorizontalOffset
		{
			get { return this._HorizontalOffset; }
			set
			{
				if (this._HorizontalOffset == value) return;
				this._HorizontalOffset = value;
				InvalidateCoordinates();
			}
		}

		public int VerticalOffset
		{
			get { return this._VerticalOffset; }
			set
			{
				if (this._VerticalOffset == value) return;
				this._VerticalOffset = value;
				InvalidateCoordinates();
			}
		}
	}

	//
}
