/*
 * Adapts editor mouse and scroll input into the add-in's own event argument types.
 * EditorMouseEventArgs turns either a WinForms or a WPF mouse event into one shape. WPF button
 * states are folded into a MouseButtons flag set, click count and wheel delta are read only from
 * the event subtypes that carry them, and the position is measured against the text view's visual
 * element. EditorScrolledEventArgs records which scroll bar moved, converting Win32 scroll bar
 * constants to ScrollBars. TextViewEventArgs just carries an IVsTextView.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Microsoft.VisualStudio.Text.Editor;

namespace DevExpress.CodeRush.VisualStudio
{
    public class EditorMouseEventArgs : DevExpress.CodeRush.Win32.MouseEventArgs
    {
        internal EditorMouseEventArgs()
            : base()
        {
            TextView = null;
        }
        internal EditorMouseEventArgs(IWpfTextView view, System.Windows.Forms.MouseEventArgs args)
            : base(args.Button, args.Clicks, args.Delta, args.X, args.Y)
        {
            TextView = view;
        }
        /// <summary>
        /// Each base argument comes from a static helper because a constructor initializer cannot
        /// run statements first; with a null view or visual element the position falls back to 0,0.
        /// </summary>
        internal EditorMouseEventArgs(IWpfTextView view, System.Windows.Input.MouseEventArgs args)
            : base(GetMouseButtons(args), GetClicks(args), GetDelta(args), GetX(view, args), GetY(view, args))
        {
            TextView = view;
        }
        private static MouseButtons GetMouseButtons(System.Windows.Input.MouseEventArgs args)
        {
            // Starts from Right or None and then ORs in every other pressed button, so held
            // combinations are kept: left and middle held together gives Left | Middle.
            MouseButtons Result = (args.RightButton == System.Windows.Input.MouseButtonState.Pressed) ? MouseButtons.Right : MouseButtons.None;
            if (args.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                Result |= MouseButtons.Left;
            if (args.MiddleButton == System.Windows.Input.MouseButtonState.Pressed)
                Result |= MouseButtons.Middle;
            if (args.XButton1 == System.Windows.Input.MouseButtonState.Pressed)
                Result |= MouseButtons.XButton1;
            if (args.XButton2 == System.Windows.Input.MouseButtonState.Pressed)
                Result |= MouseButtons.XButton2;
            return Result;
        }

        private static int GetClicks(System.Windows.Input.MouseEventArgs args)
        {
            // Only button events carry a click count, so a plain move event yields 0.
            var mouseButtonArgs = args as System.Windows.Input.MouseButtonEventArgs;
            if (mouseButtonArgs == null)
                return 0;
            return mouseButtonArgs.ClickCount;
        }

        private static int GetDelta(System.Windows.Input.MouseEventArgs args)
        {
            // Only wheel events carry a delta, so every other mouse event reports 0.
            var mouseButtonArgs = args as System.Windows.Input.MouseWheelEventArgs;
            if (mouseButtonArgs == null)
                return 0;
            return mouseButtonArgs.Delta;
        }

        private static double GetX(IWpfTextView view, System.Windows.Input.MouseEventArgs args)
        {
            if ((view == null) || (view.VisualElement == null))
                return 0;
            // The position is relative to the view's visual element, not to the screen or the
            // window.
            return args.GetPosition(view.VisualElement).X;
        }

        private static double GetY(IWpfTextView view, System.Windows.Input.MouseEventArgs args)
        {
            if ((view == null) || (view.VisualElement == null))
                return 0;
            return args.GetPosition(view.VisualElement).Y;
        }

        public IWpfTextView TextView { get; }
        /// <summary>
        /// No constructor sets this, so it keeps the default point until a caller assigns it.
        /// </summary>
        public Point ClientPoint { get; set; }
    }

    public class EditorScrolledEventArgs : EditorEventArgs
    {
        private ScrollBars bar;
        public EditorScrolledEventArgs()
            : base()
        {
            ClearValues();
        }
        public EditorScrolledEventArgs(IWpfTextView wpfView, ScrollBars bar)
            : base()
        {
            SetValues(wpfView, bar);
        }
        public EditorScrolledEventArgs(IWpfTextView wpfView, DevExpress.CodeRush.Win32.ScrollBarConstants bars)
            : base()
        {
            SetValues(wpfView, bars);
        }
        /// <summary>
        /// Resets the base values first and then the bar to None, so a reused instance carries no
        /// stale bar.
        /// </summary>
        protected internal override void ClearValues()
        {
            base.ClearValues();
            bar = ScrollBars.None;
        }
        protected internal void SetValues(IWpfTextView wpfView, ScrollBars bar)
        {
            base.SetValues(wpfView);
            this.bar = bar;
        }
        internal void SetValues(IWpfTextView wpfView, DevExpress.CodeRush.Win32.ScrollBarConstants bar)
        {
            base.SetValues(wpfView);
            // Any constant besides these three leaves bar with the value it already had.
            switch (bar)
            {
                case DevExpress.CodeRush.Win32.ScrollBarConstants.SB_HORZ:
                    this.bar = ScrollBars.Horizontal;
                    break;
                case DevExpress.CodeRush.Win32.ScrollBarConstants.SB_VERT:
                    this.bar = ScrollBars.Vertical;
                    break;
                case DevExpress.CodeRush.Win32.ScrollBarConstants.SB_BOTH:
                    this.bar = ScrollBars.Both;
                    break;
            }
        }

        public override string ToString()
        {
            // A vertical scroll renders as {Bar = Vertical}.
            return "{" + string.Format("Bar = {0}", Bar) + "}";
        }
        public ScrollBars Bar { get { return bar; } }
    }

    public class TextViewEventArgs : EventArgs
    {
        public TextViewEventArgs(Microsoft.VisualStudio.TextManager.Interop.IVsTextView view) : base()
        {
            View = view;
        }
        public Microsoft.VisualStudio.TextManager.Interop.IVsTextView View { get; private set; }
    }
}
