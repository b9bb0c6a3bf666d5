using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_DebuggerVisualizer
{
    /// <summary>Creates the faded background around a value or a repeated code on a transformed line.</summary>
    class FadeOutAdornmentBackgroundAdornmentFactory : AdornmentFactory
    {
        readonly AdornmentRect _Location;

        public FadeOutAdornmentBackgroundAdornmentFactory(AdornmentRect location)
        {
            _Location = location;
        }

        protected override TextDocumentAdornment CreateCore()
        {
            return new FadeOutAdornmentBackgroundAdornment(_Location);
        }
    }

    /// <summary>The faded background of a location, arranged with the other adornments of the transformed line.</summary>
    class FadeOutAdornmentBackgroundAdornment : TextDocumentAdornment, IRequireLineTransformation
    {
        readonly AdornmentRect _Location;

        public FadeOutAdornmentBackgroundAdornment(AdornmentRect location)
            : base("Debug Visualizer", location.Range)
        {
            _Location = location;
        }

        protected override TextViewAdornment NewAdornment(string feature, IElementFrame frame)
        {
            return new FadeOutAdornmentBackgroundViewAdornment(feature, frame, _Location);
        }
        protected override void OnRegisterAdornmentForView(TextViewAdornment adornment, TextView view)
        {
            base.OnRegisterAdornmentForView(adornment, view);
            ((FadeOutAdornmentBackgroundViewAdornment)adornment).View = view;
        }

        public AdornmentRect Location { get { return _Location; } }
        public bool ShowOnTransformedLine { get { return true; } }
        public bool ArrangeHorizontally { get { return true; } }
        public bool NeedsAdditionalBottomGap { get { return false; } }
    }

    /// <summary>Fades the code out around the location, into the free space its neighbours leave.</summary>
    class FadeOutAdornmentBackgroundViewAdornment : VisualObjectAdornment
    {
        readonly AdornmentRect _Location;
        readonly FadeOutAdornmentBackgroundPainter _Painter = new FadeOutAdornmentBackgroundPainter();

        public FadeOutAdornmentBackgroundViewAdornment(string feature, IElementFrame frame, AdornmentRect location)
            : base(feature, frame)
        {
            _Location = location;
        }

        internal TextView View { get; set; }

        public override void Render(IDrawingSurface context, ElementFrameGeometry geometry)
        {
            if (View == null)
                return;
            _Painter.RenderFadeOutBackground(context, _Location.CalculateBorderRect(View), _Location.FreeLeftSpace, _Location.FreeRightSpace, null);
        }
    }
}
