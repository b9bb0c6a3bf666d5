using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using CR_DebuggerVisualizer.Options;

namespace CR_DebuggerVisualizer
{
    /// <summary>Draws the copy of an expression's code at its place on the transformed line.</summary>
    class RepeatedExpressionCodeViewAdornment : VisualObjectAdornment
    {
        private const string RepeatedCodeColorPropertyName = "RepeatedCodeColor";

        readonly AdornmentRect _Location;
        readonly string _RepeatedCode;
        readonly ExpressionVisualizerPainter _Painter;

        public RepeatedExpressionCodeViewAdornment(string feature, IElementFrame frame, AdornmentRect location, string repeatedCode)
            : base(feature, frame)
        {
            _Location = location;
            _RepeatedCode = repeatedCode;
            _Painter = new ExpressionVisualizerPainter();
            _Painter.ReloadColors(ColorOptions.Current);
            RegisterProperty(RepeatedCodeColorPropertyName, _Painter.RepeatedCodeColorProperty);
        }

        internal TextView View { get; set; }

        public override void Render(IDrawingSurface context, ElementFrameGeometry geometry)
        {
            if (View == null)
                return;
            _Painter.DrawExpressionVisualizerRepeatedCode(context, _RepeatedCode, _Location.CalculateBorderRect(View));
        }

        private void EventNexus_OptionsChanged(OptionsChangedEventArgs ea)
        {
            if (ea.OptionsPages.Contains(typeof(OptDebuggerVisualizerPainting)))
                _Painter.ReloadColors(ColorOptions.Current);
        }

        protected override void OnAddedToHolder(AdornmentsHolder holder)
        {
            EventNexus.OptionsChanged += EventNexus_OptionsChanged;
            base.OnAddedToHolder(holder);
        }

        protected override void OnRemovedFromHolder(AdornmentsHolder holder)
        {
            UnregisterEvents();
            base.OnRemovedFromHolder(holder);
        }

        public void UnregisterEvents()
        {
            EventNexus.OptionsChanged -= EventNexus_OptionsChanged;
        }
    }
}
