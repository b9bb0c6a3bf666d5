/*
 * Reports a mouse event in a text view: button, click count, wheel delta, coordinates and a Cancel
 * flag that handlers can set. The values can come from a Windows Forms MouseEventArgs, a
 * DesignMouseEventArgs or separate numbers, and each SetValues overload sets the view through the
 * base and resets Cancel to false. ClientPoint stands apart: only its own setter writes it, and
 * neither ClearValues nor SetValues resets it.
 */
using System.Windows.Forms;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.CodeRush.Core
{
    public class EditorMouseEventArgs : EditorEventArgs
    {
        private int _Clicks;
        private int _Delta;
        private int _X;
        private int _Y;
        private Point _ClientPoint;
        private MouseButtons _Button;
        private bool _Cancel;

        /// <summary>
        /// The base constructor has already run this ClearValues override through its virtual call,
        /// so the fields are cleared twice.
        /// </summary>
        internal EditorMouseEventArgs() : base()
        {
            ClearValues();
        }

        /// <summary>
        /// The base parameterless constructor clears everything first, then the values are copied
        /// from args, and a null args throws.
        /// </summary>
        internal EditorMouseEventArgs(TextView view, MouseEventArgs args)
            : base()
        {
            SetValues(view, args);
        }

        protected internal override void ClearValues()
        {
            base.ClearValues();
            
            _Clicks = 0;
            _Delta = 0;
            _X = 0;
            _Y = 0;
            _Button = MouseButtons.None;
            _Cancel = false;
        }

        protected internal void SetValues(TextView view, MouseEventArgs args)
        {
            base.SetValues(view);

            _Clicks = args.Clicks;
            _Delta = args.Delta;
            _X = args.X;
            _Y = args.Y;
            _Button = args.Button;
            _Cancel = false;
        }

        internal void SetValues(TextView view, DesignMouseEventArgs args)
        {
            base.SetValues(view);

            _Clicks = args.Clicks;
            _Delta = args.Delta;
            _X = args.X;
            _Y = args.Y;
            _Button = args.Button;
            _Cancel = false;
        }

        internal void SetValues(TextView view,MouseButtons button, int clicks, int delta, int x, int y)
        {
            base.SetValues(view);
            
            _Button = button;
            _Clicks = clicks;
            _Delta  = delta;
            _X      = x;
            _Y      = y;
            _Cancel = false;
        }

        public override string ToString()
        {
            // Example: a left click at (10, 20) gives {(10, 20) Button = Left, Delta = 0, Clicks =
            // 1}.
            return "{" + string.Format("({0}, {1}) Button = {2}, Delta = {3}, Clicks = {4}", X, Y, Button, Delta, Clicks) + "}";
        }

        public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }

        public int Clicks { get { return _Clicks; } }

        public int Delta
        {
            get { return _Delta; }
        }

        public int X
        {
            get { return _X; }
        }

        public int Y
        {
            get { return _Y; }
        }

        public MouseButtons Button
        {
            get { return _Button; }
        }

        public Point ClientPoint
        {
            get { return _ClientPoint; }
            set { _ClientPoint = value; }
        }

    }
}
