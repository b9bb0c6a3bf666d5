/*
 * Keeps a copy of a mouse event's button, click count, wheel delta and coordinates in a reusable
 * internal class. The values come either from a Windows Forms MouseEventArgs or as separate
 * numbers, and each SetValues overwrites all five at once. The parameterless constructor starts
 * from no button and zeros, and EditorMouseEventArgs can copy its values from an instance.
 */
using System;
using System.Windows.Forms;

namespace DevExpress.CodeRush.Core
{
    internal class DesignMouseEventArgs : EventArgs
    {
        private MouseButtons _Button;

        private int _Clicks;

        private int _Delta;

        private int _X;

        private int _Y;

        public DesignMouseEventArgs()
        {
            _Button = MouseButtons.None;
            _Clicks = 0;
            _Delta = 0;
            _X = 0;
            _Y = 0;
        }

        public DesignMouseEventArgs(MouseEventArgs aMouseEventArgs)
        {
            SetValues(aMouseEventArgs);
        }

        public DesignMouseEventArgs(MouseButtons aButton,int aClicks,int aDelta,int aX, int aY)
        {
            SetValues(aButton,aClicks,aDelta,aX,aY);
        }

        internal void SetValues(MouseEventArgs aMouseEventArgs)
        {
            // Every field is read straight from the argument, so a null MouseEventArgs throws
            // here.
            _Button = aMouseEventArgs.Button;
            _Clicks = aMouseEventArgs.Clicks;
            _Delta = aMouseEventArgs.Delta;
            _X = aMouseEventArgs.X;
            _Y = aMouseEventArgs.Y;
        }

        internal void SetValues(MouseButtons aButton,int aClicks,int aDelta,int aX, int aY)
        {
            _Button = aButton;
            _Clicks = aClicks;
            _Delta = aDelta;
            _X = aX;
            _Y = aY;
        }

        public MouseButtons Button { get { return _Button; } }

        public int Clicks { get { return _Clicks; } }

        public int Delta { get { return _Delta; } }

        public int X { get { return _X; } }

        public int Y { get { return _Y; } }
    }
}
