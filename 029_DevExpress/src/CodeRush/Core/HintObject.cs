/*
 * Describes a small retained drawing model for hint content. HintObject holds a named bounding
 * rectangle with no-op Layout, Render and Dispose. HintSurface is a container that lays out its
 * children, grows to cover them, and draws them in coordinates relative to its own location.
 * HintText draws a string with a font and brush it owns, both created from a HintTextAppearance.
 * Layout should run before Render so that surfaces have their final bounds.
 */
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.CodeRush.Core {
    public class HintObject {
        string _Name;
        Rectangle _Bounds;
        
        /// <summary>
        /// The base element draws nothing and holds no resources; subclasses override what they
        /// need.
        /// </summary>
        public virtual void Render(Graphics g) { }
        public virtual void Layout(Graphics g) { }
        public virtual void Dispose() { }

        #region Properties
        public string Name {
            get { return _Name; }
            set { _Name = value; }
        }
        public int Left { get { return _Bounds.Left; } }
        public int Top { get { return _Bounds.Top; } }
        public int Right { get { return _Bounds.Right; } }
        public int Bottom { get { return _Bounds.Bottom; } }
        /// <summary>
        /// These setters modify the Rectangle field in place; because Rectangle is a struct, this
        /// works only because _Bounds is a field and not a property.
        /// </summary>
        public int X {
            get { return _Bounds.X; }
            set { _Bounds.X = value; }
        }
        public int Y {
            get { return _Bounds.Y; }
            set { _Bounds.Y = value; }
        }
        public Point Location {
            get { return _Bounds.Location; }
            set { _Bounds.Location = value; }
        }
        public int Width {
            get { return _Bounds.Width; }
            set { _Bounds.Width = value; }
        }
        public int Height {
            get { return _Bounds.Height; }
            set { _Bounds.Height = value; }
        }
        public Rectangle Bounds {
            get { return _Bounds; }
            set { _Bounds = value; }
        }
        #endregion
    }
    public class HintSurface : HintObject {
        HintObjectCollection _Objects;
        System.Drawing.Drawing2D.SmoothingMode _SmoothingMode;

        public HintSurface() : base() {
            _SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
        }
        protected virtual void RenderBackground(Graphics g) { }
        protected virtual void RenderForeground(Graphics g) { }
        /// <summary>
        /// BeginContainer maps a source rectangle starting at 0,0 onto the surface's on-screen
        /// rectangle, so children use surface-relative coordinates. The finally block restores the
        /// caller's smoothing mode and graphics state even if a child throws.
        /// </summary>
        public override void Render(Graphics g) {
            if (g == null) return;
            RectangleF clipRect = new RectangleF(0, 0, Bounds.Width + 1, Bounds.Height + 1);
            RectangleF outerRect = new RectangleF(Location.X, Location.Y, Bounds.Width, Bounds.Height);
            System.Drawing.Drawing2D.GraphicsContainer oldContainer = g.BeginContainer(outerRect,
                                                         clipRect,
                                                         GraphicsUnit.Pixel);
            System.Drawing.Drawing2D.SmoothingMode oldSmoothing = g.SmoothingMode;
            try {
                g.SmoothingMode = SmoothingMode;
                RenderBackground(g);
                Objects.Render(g);
                RenderForeground(g);
            }
            finally {
                g.SmoothingMode = oldSmoothing;
                g.EndContainer(oldContainer);
            }
        }
        #region Children Management
        public void Add(HintObject obj) {
            Objects.Add(obj);
        }
        public void AddRange(HintObjectCollection objects) {
            Objects.AddRange(objects);
        }
        public void Remove(HintObject obj) {
            Objects.Remove(obj);
        }
        public Rectangle GetMaxBounds() {
            return Objects.GetMaxBounds();
        }
        #endregion
        /// <summary>
        /// Width and height become the children's far right and bottom edges, measured from the
        /// surface's local origin. With Location (10,5) and children reaching right 120 and bottom
        /// 40, Bounds becomes (10,5,120,40).
        /// </summary>
        public void ExtendBounds() {
            Rectangle maxBounds = GetMaxBounds();
            Bounds = new Rectangle(Location.X, Location.Y, maxBounds.Right, maxBounds.Bottom);
        }
        /// <summary>
        /// Children are laid out before the bounds are extended, so nested surfaces are sized from
        /// the inside out.
        /// </summary>
        public override void Layout(Graphics g) {
            for (int i = 0; i < ObjectCount; i++) {
                HintObject obj = Objects[i];
                obj.Layout(g);
            }
            ExtendBounds();
        }

        #region Properties
        public HintObjectCollection Objects {
            get {
                // Created on first access, so Add, ObjectCount and the indexer work on a new
                // surface without any setup.
                if (_Objects == null)
                    _Objects = new HintObjectCollection();
                return _Objects;
            }
            set {
                if (_Objects == value)
                    return;
                _Objects = value;
            }
        }
        public System.Drawing.Drawing2D.SmoothingMode SmoothingMode {
            get { return _SmoothingMode; }
            set { _SmoothingMode = value; }
        }
        public int ObjectCount {
            get { return Objects.Count; }
        }
        public HintObject this[string name] {
            get { return Objects.FindByName(name); }
        }
        #endregion
    }
    public class HintText : HintObject {
        string _Text;
        Font _Font;
        Brush _Brush;
        StringFormat _StringFormat;

        #region Inits
        /// <summary>
        /// Font and brush are new objects created from the appearance, and this instance owns them;
        /// the appearance keeps no reference to them.
        /// </summary>
        public HintText(string text, HintTextAppearance appearance) {
            _Text = text;
            _Font = appearance.CreateFont();
            _Brush = appearance.CreateSolidBrush();
        }
        public HintText(string text, Point location, HintTextAppearance appearance)
            : this(text, appearance) {
            Location = location;
        }
        public HintText(string text, Rectangle bounds, HintTextAppearance appearance)
            : this(text, appearance) {
            Bounds = bounds;
        }
        #endregion
        #region Overrides
        public override void Render(Graphics g) {
            g.DrawString(Text, Font, Brush, Bounds);
        }
        /// <summary>
        /// Fields are nulled after disposal, so a repeated Dispose does nothing further.
        /// </summary>
        public override void Dispose() {
            if (_Font != null) {
                _Font.Dispose();
                _Font = null;
            }
            if (_Brush != null) {
                _Brush.Dispose();
                _Brush = null;
            }
        }
        #endregion

        #region Properties
        public string Text {
            get { return _Text; }
            set {
                if (_Text == value) return;
                _Text = value;
            }
        }
        public Font Font {
            get { return _Font; }
            set {
                if (_Font == value)
                    return;
                // The previous font is disposed when replaced, so a Font passed in here must not
                // be shared with other code that still uses it; the Brush setter follows the same
                // rule.
                if (_Font != null) _Font.Dispose();
                _Font = value;
            }
        }
        public Brush Brush {
            get { return _Brush; }
            set {
                if (_Brush == value)
                    return;
                if (_Brush != null) _Brush.Dispose();
                _Brush = value;
            }
        }
        public StringFormat StringFormat {
            get { return _StringFormat; }
            set {
                if (_StringFormat == value)
                    return;
                _StringFormat = value;
            }
        }
        #endregion
    }
    public class HintTextAppearance {
        const string STR_FontFamilyName = "Microsoft Sans Serif";
        const int INT_EmSize = 8;
        /// <summary>
        /// Default character set byte passed to every Font that CreateFont builds.
        /// </summary>
        const byte BYTE_GDICharSet = 204;
        const GraphicsUnit ENUM_Unit = GraphicsUnit.Point;
        const FontStyle ENUM_Style = FontStyle.Regular;

        string _FontFamilyName;
        float _EmSize;
        GraphicsUnit _Unit;
        FontStyle _Style;
        Color _Color;
        StringFormat _StringFormat;
        byte _GdiCharSet;

        /// <summary>
        /// Size and style fall back to the constants above, and the color to the static default
        /// color.
        /// </summary>
        public HintTextAppearance() {
            _FontFamilyName = STR_FontFamilyName;
            _EmSize = INT_EmSize;
            _Unit = ENUM_Unit;
            _Style = ENUM_Style;
            _Color = CLR_Color;
            // Every appearance created here starts with the same static StringFormat instance, so
            // changing that object affects all of them until StringFormat is assigned.
            _StringFormat = SF_StringFormat;
            _GdiCharSet = BYTE_GDICharSet;
        }
        /// <summary>
        /// Returns a new Font on every call; the caller owns it and must dispose it, as HintText
        /// does.
        /// </summary>
        public Font CreateFont() {
            return new Font(FontFamilyName, EmSize, Style, Unit, GdiCharSet);
        }
        public Brush CreateSolidBrush() {
            return new SolidBrush(Color);
        }
        #region Properties
        public string FontFamilyName {
            get { return _FontFamilyName; }
            set {
                if (_FontFamilyName == value) return;
                _FontFamilyName = value;
            }
        }
        public float EmSize {
            get { return _EmSize; }
            set {
                if (_EmSize == value) return;
                _EmSize = value;
            }
        }
        public GraphicsUnit Unit {
            get { return _Unit; }
            set {
                if (_Unit == value) return;
                _Unit = value;
            }
        }
        public FontStyle Style {
            get { return _Style; }
            set {
                if (_Style == value) return;
                _Style = value;
            }
        }
        public Color Color {
            get { return _Color; }
            set {
                if (_Color == value) return;
                _Color = value;
            }
        }
        public StringFormat StringFormat {
            get {
                // Recreated on demand if it was set to null, so the getter never returns null.
                if (_StringFormat == null)
                    _StringFormat = new StringFormat();
                return _StringFormat;
            }
            set {
                if (_StringFormat == value) return;
                _StringFormat = value;
            }
        }
        public byte GdiCharSet {
            get { return _GdiCharSet; }
            set {
                if (_GdiCharSet == value) return;
                _GdiCharSet = value;
            }
        }
        #endregion

        // statics
        static Color CLR_Color = Color.Black;
        /// <summary>
        /// Static initializers run before the first constructor call, so the defaults are ready for
        /// it.
        /// </summary>
        static StringFormat SF_StringFormat = new StringFormat();
    }
}
