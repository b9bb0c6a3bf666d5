/*
 * A per-view adornment that fills the expression's area with a background drawn by a painter. The
 * painter's colors are loaded at construction and reloaded whenever the node state's mouse-over
 * flag changes or the painting options page changes; the handlers for this are attached only while
 * the adornment is in a holder. Its color and opacity are registered as named properties backed by
 * the painter.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using CR_DebuggerVisualizer.Options;

namespace CR_DebuggerVisualizer
{
    class CodeBackgroundViewAdornment : VisualObjectAdornment
    {
        private const string CodeBackgroundColorPropertyName = "CodeBackgroundColor";
        private const string CodeBackgroundOpacityPropertyName = "CodeBackgroundOpacity";

        /// <summary>
        /// Node state whose MouseOverChanged event triggers a color reload while this adornment is
        /// in a holder.
        /// </summary>
        private ExpressionTreeNodeState _State;
        private BaseCodeBackgroundPainter _Painter;

        protected ExpressionTreeNodeFocus Focus
        {
            get
            {
                return _State.Focus;
            }
        }

        public bool MouseOver
        {
            get
            {
                return _State.MouseOver;
            }
        }

        internal TextView View { get; set; }

        public CodeBackgroundViewAdornment(string feature, IElementFrame frame, BaseCodeBackgroundPainter painter, ExpressionTreeNodeState state)
            : base(feature, frame)
        {
            _State = state;
            _Painter = painter;

            _Painter.ReloadColors(ColorOptions.Current, _State);

            RegisterProperties();
        }

        private void _State_Changed(object sender, EventArgs e)
        {
            _Painter.ReloadColors(ColorOptions.Current, _State);
        }

        /// <summary>
        /// Ignores option changes that do not include the painting options page.
        /// </summary>
        private void EventNexus_OptionsChanged(OptionsChangedEventArgs ea)
        {
            if (ea.OptionsPages.Contains(typeof(OptDebuggerVisualizerPainting)))
            {
                _Painter.ReloadColors(ColorOptions.Current, _State);
            }
        }

        private void RegisterProperties()
        {
            RegisterProperty(CodeBackgroundColorPropertyName, _Painter.CodeBackgroundColorProperty);
            RegisterProperty(CodeBackgroundOpacityPropertyName, _Painter.CodeBackgroundOpacityProperty);
        }

        /// <summary>
        /// Nothing is drawn without a View, which the parent sets on registration. The rectangle
        /// runs from the start's top-left to the end's left edge, and down to one text line below
        /// the end's top: start top 100, end top 140 and line height 20 give a height of 60.
        /// </summary>
        public override void Render(IDrawingSurface context, ElementFrameGeometry geometry)
        {
            if (View == null)
            {
                return;
            }

            double textLineHeight = View.TextLineHeight;
            Rect startRect = geometry.StartRect, endRect = geometry.EndRect;
            Rect borderRect = new Rect(startRect.TopLeft, 
                new Size(endRect.Left - startRect.Left, endRect.TopLeft.Y + textLineHeight - startRect.TopLeft.Y));

            _Painter.DrawCodeBackground(context, borderRect);
        }

        protected override void OnAddedToHolder(AdornmentsHolder holder)
        {
            _State.MouseOverChanged += _State_Changed;

            EventNexus.OptionsChanged += EventNexus_OptionsChanged;

            base.OnAddedToHolder(holder);
        }

        /// <summary>
        /// The parent may already have called UnregisterEvents; removing a C# event handler that is
        /// not attached has no effect.
        /// </summary>
        protected override void OnRemovedFromHolder(AdornmentsHolder holder)
        {
            UnregisterEvents();

            base.OnRemovedFromHolder(holder);
        }

        public void UnregisterEvents()
        {
            _State.MouseOverChanged -= _State_Changed;

            EventNexus.OptionsChanged -= EventNexus_OptionsChanged;
        }
    }
}
