using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.TextClassification
{
    /// <summary>
    /// How a text classification shows its range: foreground and background colour and foreground
    /// opacity. Each one keeps the editor's default until it is set.
    /// </summary>
    public class ClassificationProperties
    {
        Color _ForegroundColor;
        Color _BackgroundColor;
        double _ForegroundOpacity = 1.0;
        double _BackgroundOpacity = 1.0;
        bool _UseDefaultForegroundColor = true;
        bool _UseDefaultBackgroundColor = true;
        bool _UseDefaultForegroundOpacity = true;
        bool _UseDefaultBackgroundOpacity = true;

        public ClassificationProperties()
        {
        }

        public ClassificationProperties(Color foregroundColor)
        {
            ForegroundColor = foregroundColor;
        }

        public Color ForegroundColor
        {
            get { return _ForegroundColor; }
            set
            {
                _ForegroundColor = value;
                _UseDefaultForegroundColor = false;
            }
        }

        public Color BackgroundColor
        {
            get { return _BackgroundColor; }
            set
            {
                _BackgroundColor = value;
                _UseDefaultBackgroundColor = false;
            }
        }

        /// <summary>
        /// From 0 (invisible) to 1 (opaque).
        /// </summary>
        public double ForegroundOpacity
        {
            get { return _ForegroundOpacity; }
            set
            {
                _ForegroundOpacity = value;
                _UseDefaultForegroundOpacity = false;
            }
        }

        /// <summary>
        /// From 0 (invisible) to 1 (opaque).
        /// </summary>
        public double BackgroundOpacity
        {
            get { return _BackgroundOpacity; }
            set
            {
                _BackgroundOpacity = value;
                _UseDefaultBackgroundOpacity = false;
            }
        }

        public bool UseDefaultForegroundColor { get { return _UseDefaultForegroundColor; } }
        public bool UseDefaultBackgroundColor { get { return _UseDefaultBackgroundColor; } }
        public bool UseDefaultForegroundOpacity { get { return _UseDefaultForegroundOpacity; } }
        public bool UseDefaultBackgroundOpacity { get { return _UseDefaultBackgroundOpacity; } }
    }
}
