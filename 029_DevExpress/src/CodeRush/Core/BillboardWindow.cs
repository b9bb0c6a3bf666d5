/*
 * A borderless popup form that floats over a text view. Through its window styles it never takes
 * activation, it can let mouse hits fall through to the window below, and it can close on click.
 * It also closes itself when the ZenmeRixUnloading event fires. Show raises it to topmost with
 * SetWindowPos while briefly nudging the opacity, then restores both the opacity and the saved
 * location. Invisible dims the window to 0.1 opacity and makes mouse activation be swallowed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Win32;

namespace DevExpress.CodeRush.Core {
    public class BillboardWindow : Form {
        private System.ComponentModel.Container components = null;
        private bool _ClickToClose;
        private bool _Invisible;
        private double _SavedOpacity;
        private bool _PassThrough = true;

        public BillboardWindow() :
            base() {
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            InitializeComponent();
            // The opacity is moved by 0.001 and set back, the same sequence Show wraps around
            // SetWindowPos. Example: 1.0 becomes 0.999 and then 1.0 again, while 0 becomes 0.001
            // and then 0.
            SaveAndAdjustOpacity();
            RestoreOpacity();
            EventNexus.ZenmeRixUnloading += new ZenmeRixUnloadingEventHandler(ehZenmeRixUnloading);
        }

        protected override void Dispose(bool disposing) {
            if(disposing) {
                // Removing a freshly created delegate works because delegates compare equal by
                // target and method. Without this, the event source would keep the disposed form
                // reachable and call Close on it.
                EventNexus.ZenmeRixUnloading -= new ZenmeRixUnloadingEventHandler(ehZenmeRixUnloading);
                if(components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void ehZenmeRixUnloading(ZenmeRixUnloadingEventArgs ea) {
            Close();
        }

        private void InitializeComponent() {
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(256, 224);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "BillboardWindow";
            this.Text = "BillboardWindow";
            this.Click += new EventHandler(BillboardWindow_Click);
        }

        private void BillboardWindow_Click(object sender, EventArgs e) {
            if(_ClickToClose)
                Close();
        }

        private void SaveAndAdjustOpacity() {
            _SavedOpacity = Opacity;
            if(Opacity > 0.001)
                Opacity -= 0.001;
            else
                Opacity += 0.001;
        }

        private void RestoreOpacity() {
            Opacity = _SavedOpacity;
        }

        protected override void WndProc(ref Message m) {
            switch((WindowMessage)m.Msg) {
                case WindowMessage.MouseActivate: {
                    // When Invisible, the activation is refused and the click is discarded, so the
                    // window neither takes focus nor receives it.
                    if(Invisible)
                        m.Result = (IntPtr)WindowMessageParam.MouseActivateNoActivateAndEat;
                    else
                        base.WndProc(ref m);
                    break;
                }
                case WindowMessage.NCHitTest: {
                    // Returning -1 (HTTRANSPARENT) hands mouse input to the window beneath within
                    // the same thread; PassThrough is true by default.
                    if(_PassThrough)
                        m.Result = new IntPtr(-1);
                    else
                        base.WndProc(ref m);
                    break;
                }
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        protected override CreateParams CreateParams {
            get {
                CreateParams Result = base.CreateParams;
                // Assigns the style outright rather than combining it, dropping whatever caption
                // and border bits the base supplied.
                Result.Style = unchecked((int)WindowStyles.WS_POPUP);
                Result.ExStyle = unchecked((int)(WindowExStyles.WS_EX_NOACTIVATE | WindowExStyles.WS_EX_LAYERED));
                return Result;
            }
        }

        public void PositionInTextView(TextView view, Point pt) {
            // pt is in text view coordinates and is converted to screen coordinates before it
            // becomes the form location.
            Point point = view.ToScreenPoint(pt);
            Location = point;
        }

        public void Show() {
            // The location is saved before SetWindowPos and reapplied afterwards, so the call's
            // zero position and size do not move the window.
            Point p = new Point(Location.X, Location.Y);
            SaveAndAdjustOpacity();
            NativeMethods.SetWindowPos(this, Constants.HWND_TOPMOST, 0, 0, 0, 0, WindowPosFlags.NoDefault);
            Location = new Point(p.X, p.Y);
            RestoreOpacity();
            Refresh();
        }

        public bool PassThrough {
            get { return _PassThrough; }
            set {
                _PassThrough = value;
            }
        }

        public bool ClickToClose {
            get { return _ClickToClose; }
            set {
                _ClickToClose = value;
            }
        }

        public bool Invisible {
            get { return _Invisible; }
            set {
                _Invisible = value;
                // Only two values are used: true sets 0.1 and false always sets 1, so any other
                // opacity set earlier is not restored.
                if(_Invisible)
                    Opacity = 0.1;
                else
                    Opacity = 1;
            }
        }
    }
}
