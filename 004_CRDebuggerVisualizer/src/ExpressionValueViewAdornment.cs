using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using CR_DebuggerVisualizer.Options;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
using Cursor = DevExpress.ZenmeRix.Platform.Drawing.Cursor;

namespace CR_DebuggerVisualizer
{
    /// <summary>
    /// The view part of a value shown beside an expression: drawn by its painter at its location,
    /// coloured by the node's state (focus, mouse over), and taking the mouse. A value that does not
    /// fit shows its text as a tooltip, which the hint engine asks for while the mouse rests on it.
    /// </summary>
    internal abstract class ExpressionValueViewAdornment : VisualObjectAdornment, IMouseSensitive, ITooltipProvider
    {
        private const string ValueBackgroundColorPropertyName = "ValueBackgroundColor";
        private const string ValueBorderColorPropertyName = "ValueBorderColor";
        private const string ValueBorderOpacityPropertyName = "ValueBorderOpacity";
        private const string ValueBorderThicknessPropertyName = "ValueBorderThickness";

        private readonly BaseValuePainter _Painter;
        private readonly ValueAdornmentRect _Location;
        private readonly ExpressionTreeNodeState _State;

        protected ExpressionValueViewAdornment(string feature, IElementFrame frame, BaseValuePainter painter, ValueAdornmentRect location, ExpressionTreeNodeState state)
            : base(feature, frame)
        {
            _Painter = painter;
            _Location = location;
            _State = state;
            _Painter.ReloadColors(ColorOptions.Current, _State);
            RegisterProperty(ValueBackgroundColorPropertyName, _Painter.ValueBackgroundColorProperty);
            RegisterProperty(ValueBorderColorPropertyName, _Painter.ValueBorderColorProperty);
            RegisterProperty(ValueBorderOpacityPropertyName, _Painter.ValueBorderOpacityProperty);
            RegisterProperty(ValueBorderThicknessPropertyName, _Painter.ValueBorderThicknessProperty);
            _State.FocusChanged += State_Changed;
            _State.MouseOverChanged += State_Changed;
        }

        protected BaseValuePainter Painter { get { return _Painter; } }
        public ValueAdornmentRect Location { get { return _Location; } }
        internal TextView View { get; set; }
        protected ExpressionTreeNodeFocus Focus { get { return _State.Focus; } }
        public bool MouseOver { get { return _State.MouseOver; } }

        /// <summary>The control the view is shown in (the one under the mouse), for the tooltip.</summary>
        protected Control Control
        {
            get { return Control.FromChildHandle(DevExpress.CodeRush.Win32.NativeMethods.WindowFromPoint(System.Windows.Forms.Cursor.Position)); }
        }

        private void State_Changed(object sender, EventArgs e)
        {
            _Painter.ReloadColors(ColorOptions.Current, _State);
        }

        /// <summary>Stops following the node's state once the value leaves the view.</summary>
        public void CleanUp()
        {
            _State.FocusChanged -= State_Changed;
            _State.MouseOverChanged -= State_Changed;
        }

        #region Tooltip
        protected virtual string GetTooltipText()
        {
            return null;
        }
        protected virtual Point GetTooltipPoint()
        {
            System.Drawing.Point point = System.Windows.Forms.Cursor.Position;
            return new Point(point.X, point.Y);
        }
        protected virtual void ShowToolTipCore(Point point, string text)
        {
            if (CodeRush.Hints != null)
                CodeRush.Hints.ShowTooltip((int)(double)point.X, (int)(double)point.Y, text);
        }
        void ITooltipProvider.ShowToolTip(Control controlToHint)
        {
            string text = GetTooltipText();
            if (!string.IsNullOrEmpty(text))
                ShowToolTipCore(GetTooltipPoint(), text);
        }
        #endregion

        #region IMouseSensitive
        public event EditorMouseEventHandler MouseDown;
        public event EditorMouseEventHandler MouseEnter;
        public event EditorMouseEventHandler MouseLeave;
        public event EditorMouseEventHandler MouseMove;
        public event EditorMouseEventHandler MouseUp;
        public event EditorMouseEventHandler MouseDoubleClick;
        public event CursorEventHandler CursorSetter;
        public event CursorEventHandler CursorGetter;

        Cursor IMouseSensitive.Cursor { get { return Cursor.Hand; } }

        public virtual void OnMouseEnter(EditorMouseEventArgs ea)
        {
            _State.MouseOver = true;
            MouseEnter?.Invoke(ea);
        }
        public virtual void OnMouseLeave(EditorMouseEventArgs ea)
        {
            _State.MouseOver = false;
            MouseLeave?.Invoke(ea);
        }
        public virtual void OnMouseMove(EditorMouseEventArgs ea)
        {
            MouseMove?.Invoke(ea);
        }
        public virtual void OnMouseDown(EditorMouseEventArgs ea)
        {
            MouseDown?.Invoke(ea);
        }
        public virtual void OnMouseUp(EditorMouseEventArgs ea)
        {
            MouseUp?.Invoke(ea);
        }
        public virtual void OnDoubleClick(EditorMouseEventArgs ea)
        {
            MouseDoubleClick?.Invoke(ea);
        }
        #endregion
    }
}
