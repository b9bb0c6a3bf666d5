/*
 * An animated locator beacon drawn as three concentric rings that shrink toward its anchor point.
 * The constructor registers a color and six radius values under string names. Render reads those
 * values as properties and draws the outer ring faintest and the inner ring strongest. RedrawFrame
 * shrinks every radius by one step per frame and stops once the innermost one would drop below the
 * step. The public radius and color properties read and write the same named values, so the stored
 * value and the string name must stay matched.
 */
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.CodeRush.PlugInCore.Adornments
{
    public class LocatorBeaconAdornment : AnimatedAdornment
    {
        private DoubleProperty LeadingRadiusXProperty;
        private DoubleProperty LeadingRadiusYProperty;
        private DoubleProperty RadiusXProperty;
        private DoubleProperty RadiusYProperty;
        private DoubleProperty TrailingRadiusXProperty;
        private DoubleProperty TrailingRadiusYProperty;
        private ColorProperty ColorProperty;

        /// <summary>
        /// The default beacon color is YellowGreen.
        /// </summary>
        public LocatorBeaconAdornment(string feature, IElementFrame binding) : this(feature, binding, Colors.YellowGreen) { }

        /// <summary>
        /// These field initializers run before the constructor body, so the radii registered there
        /// already see them. The starting radii are 53 for leading, 55 for the middle ring and 59
        /// for trailing.
        /// </summary>
        private int _StartRadius = 55;
        private int _TrailingThickness = 4;
        private int _Thickness = 3;
        private int _LeadingThickness = 2;

        private string _ColorPropertyName = "ColorProperty";
        private string _LeadingRadiusXPropertyName = "LeadingRadiusX";
        private string _LeadingRadiusYPropertyName = "LeadingRadiusY";
        private string _RadiusXPropertyName = "RadiusX";
        private string _RadiusYPropertyName = "RadiusY";
        private string _TrailingRadiusXPropertyName = "TrailingRadiusX";
        private string _TrailingRadiusYPropertyName = "TrailingRadiusY";

        public LocatorBeaconAdornment(string feature, IElementFrame binding, Color color) : base(feature, binding)
        {
            // Each value is registered under the same name that the accessors and DecrementRadius
            // later use with GetValue and SetValue.
            ColorProperty = RegisterProperty(_ColorPropertyName, new ColorProperty(color)) as ColorProperty;

            LeadingRadiusXProperty = RegisterProperty(_LeadingRadiusXPropertyName, new DoubleProperty(_StartRadius - _LeadingThickness)) as DoubleProperty;
            LeadingRadiusYProperty = RegisterProperty(_LeadingRadiusYPropertyName, new DoubleProperty(_StartRadius - _LeadingThickness)) as DoubleProperty;

            RadiusXProperty = RegisterProperty(_RadiusXPropertyName, new DoubleProperty(_StartRadius)) as DoubleProperty;
            RadiusYProperty = RegisterProperty(_RadiusYPropertyName, new DoubleProperty(_StartRadius)) as DoubleProperty;

            TrailingRadiusXProperty = RegisterProperty(_TrailingRadiusXPropertyName, new DoubleProperty(_StartRadius + _TrailingThickness)) as DoubleProperty;
            TrailingRadiusYProperty = RegisterProperty(_TrailingRadiusYPropertyName, new DoubleProperty(_StartRadius + _TrailingThickness)) as DoubleProperty;
        }

        public override void Render(IDrawingSurface context)
        {
            ElementFrameGeometry geometry = CalculateGeometry();
            geometry = geometry.ToLocation();
            // Every ring is centred at x 0 and half the height of the start rectangle, so it
            // surrounds the vertical middle of the bound point.
            double yCenter = geometry.StartRect.Height / 2;

            // The trailing ring is the outermost, drawn at opacity 0.08 and thickness 5.
            context.DrawCircumference(ColorProperty, new DoubleProperty(0.08), new DoubleProperty(_TrailingThickness + 1), 0, yCenter, TrailingRadiusXProperty, TrailingRadiusYProperty);
            context.DrawCircumference(ColorProperty, new DoubleProperty(0.14), new DoubleProperty(_Thickness), 0, yCenter, RadiusXProperty, RadiusYProperty);
            // The leading ring is the innermost and strongest at 0.27, so the beacon gets fainter
            // toward the outside.
            context.DrawCircumference(ColorProperty, new DoubleProperty(0.27), new DoubleProperty(_LeadingThickness), 0, yCenter, LeadingRadiusXProperty, LeadingRadiusYProperty);
        }

        public override bool RedrawFrame()
        {
            // The leading X radius starts smallest, at 53, so it is the first to run out and alone
            // decides when the animation ends. In that case no radius is changed.
            if (!DecrementRadius(_LeadingRadiusXPropertyName))
                return false;

            // The other results are ignored. Because these radii start at or above the leading one
            // and shrink at the same rate, they have not yet run out here.
            DecrementRadius(_LeadingRadiusYPropertyName);
            DecrementRadius(_TrailingRadiusXPropertyName);
            DecrementRadius(_TrailingRadiusYPropertyName);
            DecrementRadius(_RadiusXPropertyName);
            DecrementRadius(_RadiusYPropertyName);

            return true;
        }

        private bool DecrementRadius(string radiusName)
        {
            double radius = (double)GetValue(radiusName);
            // The shrink per frame scales with the base class's Step. For example, a Step of 1
            // gives 1.3, so 53 becomes 51.7.
            double step = 1.3 * Step;
            radius -= step;

            // If the new radius would fall below one step, the value is left unchanged and false
            // tells the caller to stop.
            if (radius < step)
                return false;

            SetValue(radiusName, radius);
            return true;
        }

        public double LeadingRadiusX
        {
            get { return (double)GetValue(_LeadingRadiusXPropertyName); }
            set { SetValue(_LeadingRadiusXPropertyName, value); }
        }

        public double LeadingRadiusY
        {
            get { return (double)GetValue(_LeadingRadiusYPropertyName); }
            set { SetValue(_LeadingRadiusYPropertyName, value); }
        }

        public double RadiusX
        {
            get { return (double)GetValue(_RadiusXPropertyName); }
            set { SetValue(_RadiusXPropertyName, value); }
        }

        public double RadiusY
        {
            get { return (double)GetValue(_RadiusYPropertyName); }
            set { SetValue(_RadiusYPropertyName, value); }
        }

        public double TrailingRadiusX
        {
            get { return (double)GetValue(_TrailingRadiusXPropertyName); }
            set { SetValue(_TrailingRadiusXPropertyName, value); }
        }

        public double TrailingRadiusY
        {
            get { return (double)GetValue(_TrailingRadiusYPropertyName); }
            set { SetValue(_TrailingRadiusYPropertyName, value); }
        }

        public Color CircumferenceColor
        {
            get { return (Color)GetValue(_ColorPropertyName); }
            set { SetValue(_ColorPropertyName, value); }
        }

        /// <summary>
        /// One call advances the animation by a single frame, and the caller cannot tell from it
        /// whether the beacon has finished.
        /// </summary>
        internal void DecrementRadius()
        {
            RedrawFrame();
        }

        protected override double Distance
        {
            // The base class gets its distance from the starting radius of 55.
            get { return _StartRadius; }
        }
    }
}
