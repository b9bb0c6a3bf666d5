/*
 * Wraps a metafile brush description and turns it into a WPF brush on demand. Its state comes from
 * one of several constructors (a GDI LOGBRUSH32 record, a pattern bitmap, a bitmap with density
 * and color, or a ready WPF brush) or from property setters. GetWpfBrush reads that state in a
 * fixed order of precedence. Every setter clears the not-set flag, so a default-constructed brush
 * renders white only until some property is assigned.
 */
using DevExpress.XamlTools.Common;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DevExpress.XamlTools.Metafile {
    internal class Brush {
        readonly GdiWrapper.LOGBRUSH32 _emrRecord;

        /// <summary>
        /// True only after the parameterless constructor and until a setter runs; the WPF-brush
        /// constructor leaves it at the bool default of false.
        /// </summary>
        bool _isNotSet;
        int _style;
        int _hatchStyle;
        Color _brushColor;
        readonly BitmapSource _bitmapSource;

        public Color BrushColor {
            get { return _brushColor; }
            set {
                _brushColor = value;
                _isNotSet = false;
            }
        }
        public bool HasBitmapSource {
            get { return _bitmapSource != null; }
        }
        public int HatchStyle {
            get { return _hatchStyle; }
            set {
                _hatchStyle = value;
                _isNotSet = false;
            }
        }
        bool _isNull;
        public bool IsNull {
            get { return _isNull; }
            set {
                _isNull = value;
                _isNotSet = false;
            }
        }


        public double PatternDensity { get; private set; }

        
        public int Style {
            get { return _style; }
            set {
                _style = value;
                _isNotSet = false;
            }
        }
        public Brush() {
            _isNotSet = true;
            _isNull = false;
        }
        public Brush(GdiWrapper.LOGBRUSH32 gdiBrush) {
            _emrRecord = gdiBrush;
            _style = gdiBrush.lbStyle;
            _hatchStyle = gdiBrush.lbHatch;
            _brushColor = WpfShapesConverter.FromWin32Color(gdiBrush.lbColor);
            _bitmapSource = null;
            _isNotSet = false;
        }
        public Brush(BitmapSource bitmapSource) {
            _bitmapSource = bitmapSource;
            _isNotSet = false;
        }
        public Brush(BitmapSource bitmapSource, double patternDensity, Color brushColor) {
            _bitmapSource = bitmapSource;
            PatternDensity = patternDensity;
            _brushColor = brushColor;
            _isNotSet = false;
        }
        readonly System.Windows.Media.Brush _wpfBrush;
        public Brush(System.Windows.Media.Brush wpfBrush) {
            _wpfBrush = wpfBrush;
        }


        /// <summary>
        /// Checks in order: an unset brush gives white, a wrapped WPF brush is returned as is, a
        /// null flag or BS_NULL style gives null, a bitmap gives a tiled ImageBrush, and anything
        /// else gives a solid brush of BrushColor. Because null is tested before the bitmap, a
        /// bitmap brush marked null still yields null.
        /// </summary>
        public System.Windows.Media.Brush GetWpfBrush() {
            if (_isNotSet)
                return Brushes.White;

            if (_wpfBrush != null)
                return _wpfBrush;

            if (_isNull || _style == WpfShapesConverter.BS_NULL)
                return null;

            if (_bitmapSource != null) {
                // The viewport is the bitmap's own size in absolute units with no stretch, so the
                // pattern repeats at its native size; for example, an 8×8 bitmap tiles every 8
                // units.
                Rect r = new Rect(0, 0, _bitmapSource.Width, _bitmapSource.Height);
                return new ImageBrush(_bitmapSource) { Stretch = Stretch.None, ViewportUnits = BrushMappingMode.Absolute, Viewport = r, TileMode = TileMode.Tile };
            }

            return new SolidColorBrush(_brushColor);
        }
    }
}
