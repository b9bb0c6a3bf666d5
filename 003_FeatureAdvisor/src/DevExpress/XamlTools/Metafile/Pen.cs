/*
 * Models a GDI pen decoded from EMR_CREATEPEN or EMR_EXTCREATEPEN records and translates its style
 * bits into WPF dash, cap and join values. The parameterless constructor yields a null pen, and
 * setting the color, style or width clears that state. Clone returns a memberwise copy that shares
 * the stored record object.
 */
using System;
using System.Windows.Media;
using DevExpress.XamlTools.Common.GdiWrapper;

namespace DevExpress.XamlTools.Metafile {

    /// <summary>
    /// A representation of a Win32 pen.
    /// </summary>
    internal class Pen : ICloneable {
        readonly object _emrRecord;

        /// <summary>
        /// This is true only for a pen from the parameterless constructor until one of the setters
        /// runs; ToString prints &lt;null&gt; for such a pen.
        /// </summary>
        bool _isNull;
        uint _style;
        double _width;
        Color _penColor;
        
        public Pen() {
            _isNull = true;
            IsDeviceWidth = false;
        }

        public Pen(EMRCREATEPEN record) {
            _emrRecord = record;
            _penColor = WpfShapesConverter.FromWin32Color(record.lopn.lopnColor);
            _style = Convert.ToUInt32(record.lopn.lopnStyle);
            // Only the x component of the width point is used.
            _width = record.lopn.lopnWidth.x;
            IsDeviceWidth = false;
            _isNull = false;
        }

        public Pen(EMREXTCREATEPEN record) {
            _emrRecord = record;
            _penColor = WpfShapesConverter.FromWin32Color(record.elp.elpColor);
            _width = Convert.ToDouble(record.elp.elpWidth);
            _style = record.elp.elpPenStyle;
            IsDeviceWidth = false;
            _isNull = false;
        }

        #region properties

        public DashStyle Dash {
            get {
                // Only the pen style bits (PS_STYLE_MASK) are compared; end-cap, join and type
                // flags mixed into the style are ignored here.
                switch (_style & 0x0000000Fu) {
                    case GdiWrapper.PS_DASH: return DashStyles.Dash;
                    case GdiWrapper.PS_DASHDOT: return DashStyles.DashDot;
                    case GdiWrapper.PS_DASHDOTDOT: return DashStyles.DashDotDot;
                    case GdiWrapper.PS_DOT: return DashStyles.Dot;
                    // Solid covers PS_SOLID and every other value of the style bits not listed
                    // above.
                    default: return DashStyles.Solid;
                }
            }
        }

        public PenLineCap EndCap {
            get {
                // Flat is checked before Square, so Flat wins if both bits are set. With neither
                // bit set the cap is Round, which matches GDI's zero-valued round end cap.
                if ((_style & GdiWrapper.PS_ENDCAP_FLAT) != 0)
                    return PenLineCap.Flat;
                if ((_style & GdiWrapper.PS_ENDCAP_SQUARE) != 0)
                    return PenLineCap.Square;
                return PenLineCap.Round;
            }
        }

        public bool IsDeviceWidth { get; set; }
        public bool IsNull {
            get { return _isNull; }
        }

        public PenLineJoin LineJoin {
            get {
                // Uses the same precedence as EndCap: Bevel before Miter, and Round otherwise.
                if ((_style & GdiWrapper.PS_JOIN_BEVEL) != 0)
                    return PenLineJoin.Bevel;
                if ((_style & GdiWrapper.PS_JOIN_MITER) != 0)
                    return PenLineJoin.Miter;
                return PenLineJoin.Round;
            }
        }

        public Color PenColor {
            get { return _penColor; }
            // Any setter marks the pen as non-null, even when it assigns the value the pen already
            // had.
            set {
                _penColor = value;
                _isNull = false;
            }
        }

        public uint Style {
            get { return _style; }
            set {
                _style = value;
                _isNull = false;
            }
        }

        public double Width {

            get { return _width; }
            set {
                _width = value;
                _isNull = false;
            }
        } 
        #endregion

        public override string ToString() {
            if (_isNull)
                return "<null>";
            return string.Format("Color:{0}, Width:{1}, Style:{2}",
                _penColor.ToString(), _width, _style);
        }

        #region ICloneable Members

        public object Clone() {
            return this.MemberwiseClone();
        }

        #endregion
    }
}
