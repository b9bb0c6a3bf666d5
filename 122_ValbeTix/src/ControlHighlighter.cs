/*
 * Draws red outlines around a chosen set of controls while letting both painting and the mouse
 * pass through, so it can lie on top of the controls it marks. SetHighlightControls stores a copy
 * of the controls and repaints; ClearHighlightControls drops them, after which OnPaint draws
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace ValbeTix {
    internal class ControlHighlighter : Control {
        private List<Control> _Controls;
        
        public ControlHighlighter() {
            InitializeComponent();
        }
        
        private void InitializeComponent() {
            this.SetStyle(ControlStyles.Opaque | ControlStyles.SupportsTransparentBackColor, true);
            this.BackColor = Color.Transparent;
        }

        protected override CreateParams CreateParams {
            get {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 32; //  WS_EX_TRANSPARENT;
                return cp;
            }
        }
        protected override void WndProc(ref Message m) {
            const int WmNcHitTest = 0x0084;
            //See http://msdn.microsoft.com/en-us/library/windows/desktop/ms644958.aspx#_win32_Mouse_Input_Notifications
            if (m.Msg == WmNcHitTest) {
                m.Result = (IntPtr)(-1); //allow for mouse input to fall through to controls below in Z-order
                return;
            }
            base.WndProc(ref m);
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            if (_Controls == null)
                return;
            Graphics gr = e.Graphics;
            foreach (Control c in _Controls) {
                // Each control's top-left corner is mapped to screen coordinates and then back
                // into this control's client space, so the outlines line up even when the marked
                // controls sit under other parents. The rectangle takes the control's full Size.
                Point pt = c.PointToScreen(new Point(0, 0));
                pt = this.PointToClient(pt);
                Rectangle r = new Rectangle(pt, c.Size);
                gr.DrawRectangle(Pens.Red, r);
            }
        }

        public void SetHighlightControls(IEnumerable<Control> controls) {
            // Copying the sequence means later changes to the caller's collection do not change
            // what is drawn. Invalidate makes the new set appear on the next paint.
            _Controls = new List<Control>(controls);
            Invalidate();
        }

        public void ClearHighlightControls() {
            _Controls = null;
            Invalidate();
        }
    }
}
