/*
 * Holds a GDI pen built from an EMF pen record, or a null pen, and exposes its style word as WPF
 * dash, end-cap and line-join values. The style bits are decoded on every property read. Any
 * setter marks the pen as no longer null. Clone gives a shallow copy.
 */
#region Using Directives
using System;
using System.Windows.Media;
using DevExpress.XamlTools.Common.ReaderWmf;
using static DevExpress.XamlTools.Common.GdiWrapper;
#endregion // Using Directives

namespace DevExpress.XamlTools.Metafile
{
	internal class Pen : ICloneable
	{
		private readonly object _emrRecord;
		/// <summary>
		/// The parameterless form is the null pen: default color, width 0 and style 0 until a
		/// setter is called.
		/// </summary>
		public Pen()
		{
			_isNull = true;
			IsDeviceWidth = false;
		}

		public Pen(EMRCREATEPEN record)
		{
			this._emrRecord = record;
			this._penColor = WpfShapesConverter.FromWin32Color(record.lopn.lopnColor);
			this._style = Convert.ToUInt32(record.lopn.lopnStyle);
			// Only the x component of lopnWidth is used as the width.
			this._width = record.lopn.lopnWidth.x;
			IsDeviceWidth = false;
			_isNull = false;
		}

		public Pen(EMREXTCREATEPEN record)
		{
			this._emrRecord = record;
			this._penColor = WpfShapesConverter.FromWin32Color(record.elp.elpColor);
			this._width = Convert.ToDouble(record.elp.elpWidth);
			this._style = record.elp.elpPenStyle;
			IsDeviceWidth = false;
			_isNull = false;
		}

		#region Properties
		public DashStyle Dash
		{
			get
			{
				// Only the pen style bits (PS_STYLE_MASK) are compared; end-cap, join and type
				// flags are ignored here.
				switch (_style & 0x0000000Fu)
				{
					case (Int32)METAPEN_STYLE.PS_SOLID:
						return DashStyles.Solid;
					case (Int32)METAPEN_STYLE.PS_DASH:
						return DashStyles.Dash;
					case (Int32)METAPEN_STYLE.PS_DOT:
						return DashStyles.Dot;
					case (Int32)METAPEN_STYLE.PS_DASHDOT:
						return DashStyles.DashDot;
					case (Int32)METAPEN_STYLE.PS_DASHDOTDOT:
						return DashStyles.DashDotDot;
				}
				// Style values other than the five listed, such as PS_NULL, fall back to a solid
				// dash.
				return DashStyles.Solid;
			}
		}

		public PenLineCap EndCap
		{
			get
			{
				// Flat is tested before square, so a style with both bits set yields Flat. The
				// round cap is the zero value in GDI, which makes it the fallback.
				if ((this._style & (uint)METAPEN_STYLE.PS_ENDCAP_FLAT) != 0)
				{
					return System.Windows.Media.PenLineCap.Flat;
				}
				if ((this._style & (uint)METAPEN_STYLE.PS_ENDCAP_SQUARE) != 0)
				{
					return System.Windows.Media.PenLineCap.Square;
				}
				return System.Windows.Media.PenLineCap.Round;
			}
		}

		/// <summary>
		/// This is false after every constructor and changes only when a caller sets it.
		/// </summary>
		public Boolean IsDeviceWidth { get; set; }

		public Boolean IsNull
		{
			get { return _isNull; }
		}

		public PenLineJoin LineJoin
		{
			get
			{
				// Bevel wins over miter when both bits are set. Round is the zero-valued default.
				if ((_style & (uint)METAPEN_STYLE.PS_JOIN_BEVEL) != 0)
				{
					return PenLineJoin.Bevel;
				}
				if ((_style & (UInt32)METAPEN_STYLE.PS_JOIN_MITER) != 0)
				{
					return PenLineJoin.Miter;
				}
				return PenLineJoin.Round;
			}
		}

		public Color PenColor
		{
			get { return _penColor; }
			set
			{
				_penColor = value;
				_isNull = false;
			}
		}

		public UInt32 Style
		{
			get { return _style; }
			set
			{
				_style = value;
				_isNull = false;
			}
		}

		public Double Width
		{
			get { return _width; }
			set
			{
				_width = value;
				_isNull = false;
			}
		}

		bool _isNull;
		UInt32 _style;
		double _width;
		Color _penColor;
		#endregion

		public override string ToString()
		{
			if (_isNull)
				return "<null>";
			else
			{
				return String.Format("Color:{0}, Width:{1}, Style:{2}", this._penColor.ToString(), this._width, this._style);
			}
		}

		#region ICloneable Members
		public Object Clone()
		{
			// Both copies reference the same stored pen record, while color, width, style and the
			// null flag are copied.
			return this.MemberwiseClone();
		}
		#endregion

	}
}
