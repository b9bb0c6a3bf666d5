/*
 * Shows a borderless, click-through window shaped like a block of text, centred over a target
 * window and closed again after a set time. Show runs the steps in order. CalculateSize searches
 * for a font size whose rotated text fits the target bounds and the configured maximums.
 * CalculateRegion builds the text outline and clips the form to it. CalculateLocation centres the
 * form, and the window is then shown topmost. The outline path is kept in a field and stroked as
 * the border by the Paint handler, and TargetWindowRectangle must be set before Show. The form
 * closes when the timer ticks, when Visual Studio is deactivated or when the add-in unloads.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using DevExpress.CodeRush.Win32;
using Timer = System.Windows.Forms.Timer;

namespace DevExpress.CodeRush.Core {
    public class FrmBigFeedback : Form {
        int _FormWidth;
        int _FormHeight;
        int _FontSize;
        GraphicsPath _GraphicsPath;
        const int WM_NCHITTEST = 0x0084;
        const int HTTRANSPARENT = (-1);
        HWND _TargetWindowHandle;
        Rectangle _TargetWindowBounds;
        Timer _HideFeedbackTimer;
        public FrmBigFeedback() {
            InitializeComponent();
            BackColor = CodeRush.Hints.Settings.FeedbackFillColor;
            _HideFeedbackTimer = new Timer();
            _HideFeedbackTimer.Enabled = false;
            _HideFeedbackTimer.Interval = CodeRush.Hints.Settings.FeedbackDisplayTime;
            _HideFeedbackTimer.Tick += HideFeedbackTimer_Tick;
            EventNexus.VisualStudioDeactivated += EventNexus_VisualStudioDeactivated;
            EventNexus.ZenmeRixUnloading += ehZenmeRixUnloading;
        }
        void ehZenmeRixUnloading(ZenmeRixUnloadingEventArgs ea) {
            Close();
        }
        /// <summary>
        /// Every non-client hit test is answered with HTTRANSPARENT, so mouse input passes through
        /// to the window underneath and the feedback never takes clicks.
        /// </summary>
        protected override void WndProc(ref Message m) {
            if (m.Msg == WM_NCHITTEST) {
                m.Result = (IntPtr)HTTRANSPARENT;
                return;
            }
            base.WndProc(ref m);
        }
        /// <summary>
        /// The handlers are detached from the static EventNexus events, which would otherwise keep
        /// referring to this form after it is disposed.
        /// </summary>
        protected override void Dispose(bool disposing) {
            EventNexus.VisualStudioDeactivated -= EventNexus_VisualStudioDeactivated;
            EventNexus.ZenmeRixUnloading -= ehZenmeRixUnloading;
            if (_HideFeedbackTimer != null) {
                _HideFeedbackTimer.Stop();
                _HideFeedbackTimer.Tick -= HideFeedbackTimer_Tick;
                _HideFeedbackTimer.Dispose();
            }
            if (_GraphicsPath != null) {
                _GraphicsPath.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent() {
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.PaleGreen;
            this.ClientSize = new System.Drawing.Size(114, 119);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FrmBigFeedback";
            this.ShowInTaskbar = false;
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.FrmBigFeedback_Paint);
        }
        void CalculateSize() {
            CalculateSize(1.0);
        }
        /// <summary>
        /// Empty or null text leaves the size untouched. Otherwise the loop starts at 100 and
        /// rescales the font by how much spare room the tighter dimension has. For example, with a
        /// limit of 200 and a path 250 wide, overage is -0.2 and the size shrinks by 5%. A path 190
        /// wide gives about 0.053 and grows by 10%, and a path 100 wide gives 1.0 and doubles.
        /// </summary>
        void CalculateSize(double targetPercentage) {
            if (Text == "" || Text == null) {
                return;
            }
            int maxWidth = (int)Math.Round(_TargetWindowBounds.Width * targetPercentage);
            int maxHeight = (int)Math.Round(_TargetWindowBounds.Height * targetPercentage);
            if (maxWidth > CodeRush.Hints.Settings.FeedbackMaxWidth) {
                maxWidth = CodeRush.Hints.Settings.FeedbackMaxWidth;
            }
            if (maxHeight > CodeRush.Hints.Settings.FeedbackMaxHeight) {
                maxHeight = CodeRush.Hints.Settings.FeedbackMaxHeight;
            }
            using (GraphicsPath path = new GraphicsPath()) {
                Matrix matrix = new Matrix();
                matrix.Rotate((float)CodeRush.Hints.Settings.FeedbackRotationAngle);
                double fontSize = 100.0;
                int iterationCount = 0;
                StringFormat stringFormat = new StringFormat();
                stringFormat.Alignment = StringAlignment.Center;
                stringFormat.LineAlignment = StringAlignment.Center;
                // The huge layout box keeps the measured text from wrapping at ordinary sizes.
                Rectangle layoutRectangle = new Rectangle(0, 0, 9999, 9999);
                while (true) {
                    iterationCount++;
                    path.Reset();
                    // The Font only supplies the family. The path itself is built at the unrounded
                    // fontSize.
                    using (Font font = new Font(CodeRush.Hints.Settings.FeedbackFontName, (float)(int)Math.Ceiling(fontSize), CodeRush.Hints.Settings.FeedbackFontStyle)) {
                        path.AddString(Text, font.FontFamily, (int)CodeRush.Hints.Settings.FeedbackFontStyle, (float)fontSize, layoutRectangle, stringFormat);
                        // Rotating before measuring makes the bounds match the rotated text, so a
                        // tilted string is fitted by its real extent.
                        path.Transform(matrix);
                        SizeF pathSize = path.GetBounds().Size;
                        float overageWidth = (maxWidth - pathSize.Width) / pathSize.Width;
                        float overageHeight = (maxHeight - pathSize.Height) / pathSize.Height;
                        float overage = overageWidth < overageHeight ? overageWidth : overageHeight;
                        if (overage < 0) {
                            fontSize *= .95;
                            // From the hundredth pass on, an oversized result falls through. Its
                            // negative overage then satisfies the acceptance test, which caps the
                            // loop at about 100 iterations.
                            if (iterationCount < 100) {
                                continue;
                            }
                        }
                        if (overage < .05 || iterationCount > 100) {
                            // The form gets 20% more room than the text in each direction, which
                            // leaves a margin around the outline.
                            _FormWidth = (int)Math.Ceiling(pathSize.Width * 1.2);
                            _FormHeight = (int)Math.Ceiling(pathSize.Height * 1.2);
                            _FontSize = (int)Math.Floor(fontSize);
                            break;
                        }
                        if (overage < .1) {
                            fontSize *= 1.1;
                            continue;
                        }
                        if (overage < .5) {
                            fontSize *= 1.25;
                            continue;
                        }
                        if (overage < .75) {
                            fontSize *= 1.5;
                            continue;
                        }
                        fontSize *= 2;
                    }
                }
            }
            this.Size = new Size(_FormWidth, _FormHeight);
        }
        /// <summary>
        /// Rotation is about the centre of the path's own bounds, so the text stays centred in the
        /// form. The measuring matrix rotates about the origin instead.
        /// </summary>
        void RotatePathAroundCenter(GraphicsPath graphicsPath, float angle) {
            RectangleF bounds = graphicsPath.GetBounds();
            float xRotationMiddle = (float)((bounds.Left + bounds.Right) / 2d);
            float yRotationMiddle = (float)((bounds.Top + bounds.Bottom) / 2d);
            Matrix matrix = new Matrix();
            matrix.RotateAt(angle, new PointF(xRotationMiddle, yRotationMiddle));
            graphicsPath.Transform(matrix);
        }
        /// <summary>
        /// Lays the text out centred in the form-sized rectangle and rotates it in place. Any
        /// exception while building the path makes this return false.
        /// </summary>
        bool CalculateRegion() {
            _GraphicsPath = new GraphicsPath();
            bool result = true;
            try {
                using (Font font = new Font(CodeRush.Hints.Settings.FeedbackFontName, _FontSize, CodeRush.Hints.Settings.FeedbackFontStyle)) {
                    StringFormat stringFormat = new StringFormat();
                    stringFormat.Alignment = StringAlignment.Center;
                    stringFormat.LineAlignment = StringAlignment.Center;
                    _GraphicsPath.AddString(Text, font.FontFamily, (int)CodeRush.Hints.Settings.FeedbackFontStyle, _FontSize, new RectangleF(0, 0, _FormWidth, _FormHeight), stringFormat);
                    RotatePathAroundCenter(_GraphicsPath, (float)CodeRush.Hints.Settings.FeedbackRotationAngle);
                }
            }
            catch {
                result = false;
            }
            finally {
                // The region is assigned even after a failure, from whatever the path holds at
                // that point.
                Region = new Region(_GraphicsPath);
            }
            return result;
        }
        public void CalculateLocation() {
            // Integer halves centre the form. For example, a target at left 100 and width 800 with
            // a form 200 wide puts the form at x = 100 + 400 - 100 = 400.
            int screenLocationX = _TargetWindowBounds.Left + _TargetWindowBounds.Width / 2 - _FormWidth / 2;
            int screenLocationY = _TargetWindowBounds.Top + _TargetWindowBounds.Height / 2 - _FormHeight / 2;
            this.Location = new Point(screenLocationX, screenLocationY);
        }
        void ShowWindow(IWin32Window window, Point position) {
            // SWP_NOSIZE keeps the size already set, and SWP_NOACTIVATE keeps focus in the window
            // the user is working in.
            NativeMethods.SetWindowPos(window, Constants.HWND_TOPMOST, position.X, position.Y, 0, 0, WindowPosFlags.SWP_NOACTIVATE | WindowPosFlags.SWP_SHOWWINDOW | WindowPosFlags.SWP_NOSIZE);
        }
        /// <summary>
        /// Hides Form.Show. The order matters: the region needs the font size and form dimensions
        /// from CalculateSize, and the location needs the form width and height. If the region
        /// cannot be built, nothing is shown.
        /// </summary>
        public new void Show() {
            CalculateSize();
            if (!CalculateRegion()) {
                return;
            }
            CalculateLocation();
            // The setting is a percentage, so 80 becomes an opacity of 0.8.
            Opacity = CodeRush.Hints.Settings.FeedbackOpacity / 100.0;
            ShowWindow(this, Location);
            // One tick of the timer closes the form, so it stays visible for FeedbackDisplayTime
            // milliseconds.
            _HideFeedbackTimer.Enabled = true;
        }
        void HideFeedbackTimer_Tick(object sender, EventArgs e) {
            this.Close();
        }
        private void FrmBigFeedback_Paint(object sender, PaintEventArgs e) {
            // The 3-pixel pen strokes the same path that defines the region, so only the part of
            // the stroke inside the region is visible.
            Pen pen = new Pen(CodeRush.Hints.Settings.FeedbackBorderColor, 3);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.DrawPath(pen, _GraphicsPath);
            pen.Dispose();
        }
        void EventNexus_VisualStudioDeactivated() {
            Close();
        }
        public HWND TargetWindowHandle {
            get { return _TargetWindowHandle; }
            // Equal values are ignored. The handle is only stored, and nothing here reads it.
            set {
                if (_TargetWindowHandle == value) {
                    return;
                }
                _TargetWindowHandle = value;
            }
        }
        /// <summary>
        /// These screen-coordinate bounds drive both the size limits in CalculateSize and the
        /// centring in CalculateLocation.
        /// </summary>
        public Rectangle TargetWindowRectangle {
            get { return _TargetWindowBounds; }
            set { _TargetWindowBounds = value; }
        }
    }
}
