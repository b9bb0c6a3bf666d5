namespace DevExpress.CodeRush.Core
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Base of the hint windows that the hint services stack over the editor: a borderless
    /// top-level window that shows without taking the focus, fades in and out when asked, draws
    /// a border and a drop shadow, and hides itself DisplayTime milliseconds after it is shown
    /// (zero keeps it up until it is hidden).
    /// </summary>
    public partial class HintWindowBase : Form
    {
        const int CS_DROPSHADOW = 0x00020000;
        const int FadeSteps = 5;
        const double FadeStep = 1.0 / FadeSteps;

        private int _DisplayTime;
        private bool _FadeIn;
        private bool _FadeOut;
        private bool _HasBorder;
        private Color _BorderColor = SystemColors.WindowFrame;
        private int _ShadowSize;
        private bool _HasShadow = true;
        private readonly Timer _DisplayTimer;
        private readonly Timer _FadeTimer;
        private bool _Hiding;
        private double _MaximumOpacity = 1.0;
        private int _FadeInTime = FadeSteps * 30;

        public HintWindowBase()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            _DisplayTimer = new Timer();
            _DisplayTimer.Tick += new EventHandler(DisplayTimer_Tick);
            _FadeTimer = new Timer();
            _FadeTimer.Interval = 30;
            _FadeTimer.Tick += new EventHandler(FadeTimer_Tick);
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                if (_HasShadow && _ShadowSize > 0)
                    cp.ClassStyle |= CS_DROPSHADOW;
                return cp;
            }
        }

        /// <summary>
        /// Shows the hint, fading it in when FadeIn is set, and starts its display time.
        /// </summary>
        public new virtual void Show()
        {
            _Hiding = false;
            _FadeTimer.Stop();
            Opacity = _FadeIn ? Math.Min(FadeStep, _MaximumOpacity) : _MaximumOpacity;
            base.Show();
            if (_FadeIn)
            {
                _FadeTimer.Interval = Math.Max(1, _FadeInTime / FadeSteps);
                _FadeTimer.Start();
            }
            _DisplayTimer.Stop();
            if (_DisplayTime > 0)
            {
                _DisplayTimer.Interval = _DisplayTime;
                _DisplayTimer.Start();
            }
        }
        /// <summary>
        /// Shows the hint with its top-left corner at the screen point, moved back onto the
        /// screen where it would run off it.
        /// </summary>
        public void ShowAt(Point point)
        {
            Rectangle screen = Screen.FromPoint(point).WorkingArea;
            int x = Math.Max(screen.Left, Math.Min(point.X, screen.Right - Width));
            int y = Math.Max(screen.Top, Math.Min(point.Y, screen.Bottom - Height));
            Location = new Point(x, y);
            Show();
        }
        /// <summary>
        /// Hides the hint, fading it out first when FadeOut is set and it is on screen.
        /// </summary>
        public new virtual void Hide()
        {
            _DisplayTimer.Stop();
            if (_FadeOut && Visible && !IsDisposed)
            {
                _Hiding = true;
                _FadeTimer.Interval = 30;
                _FadeTimer.Start();
                return;
            }
            HideNow();
        }
        private void HideNow()
        {
            _FadeTimer.Stop();
            _Hiding = false;
            base.Hide();
            Opacity = _MaximumOpacity;
        }

        private void DisplayTimer_Tick(object sender, EventArgs e)
        {
            _DisplayTimer.Stop();
            Hide();
        }
        private void FadeTimer_Tick(object sender, EventArgs e)
        {
            if (_Hiding)
            {
                if (Opacity <= FadeStep)
                    HideNow();
                else
                    Opacity -= FadeStep;
                return;
            }
            if (Opacity >= _MaximumOpacity - FadeStep)
            {
                Opacity = _MaximumOpacity;
                _FadeTimer.Stop();
            }
            else
                Opacity += FadeStep;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!_HasBorder)
                return;
            using (Pen pen = new Pen(_BorderColor))
                e.Graphics.DrawRectangle(pen, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _DisplayTimer.Dispose();
                _FadeTimer.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Milliseconds the hint stays up once shown; zero keeps it until it is hidden.
        /// </summary>
        public int DisplayTime
        {
            get { return _DisplayTime; }
            set { _DisplayTime = value; }
        }
        public bool FadeIn
        {
            get { return _FadeIn; }
            set { _FadeIn = value; }
        }
        /// <summary>
        /// Milliseconds a fade-in takes.
        /// </summary>
        public int FadeInTime
        {
            get { return _FadeInTime; }
            set { _FadeInTime = value; }
        }
        public bool FadeOut
        {
            get { return _FadeOut; }
            set { _FadeOut = value; }
        }
        /// <summary>
        /// The colour the border is drawn in while HasBorder is on.
        /// </summary>
        public Color BorderColor
        {
            get { return _BorderColor; }
            set
            {
                _BorderColor = value;
                Invalidate();
            }
        }
        public bool HasBorder
        {
            get { return _HasBorder; }
            set
            {
                _HasBorder = value;
                Invalidate();
            }
        }
        /// <summary>
        /// The opacity the hint is shown (and faded in) to, from 0 to 1.
        /// </summary>
        protected double MaximumOpacity
        {
            get { return _MaximumOpacity; }
            set { _MaximumOpacity = Math.Max(0.0, Math.Min(1.0, value)); }
        }
        /// <summary>
        /// Whether the window casts its drop shadow (of ShadowSize); on by default.
        /// </summary>
        public bool HasShadow
        {
            get { return _HasShadow; }
            set
            {
                if (_HasShadow == value)
                    return;
                _HasShadow = value;
                if (IsHandleCreated)
                    RecreateHandle();
            }
        }
        /// <summary>
        /// A size above zero gives the window the system's drop shadow while HasShadow is on.
        /// </summary>
        public int ShadowSize
        {
            get { return _ShadowSize; }
            set
            {
                if (_ShadowSize == value)
                    return;
                _ShadowSize = value;
                if (IsHandleCreated)
                    RecreateHandle();
            }
        }
    }
}
