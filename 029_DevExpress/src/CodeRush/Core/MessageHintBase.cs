/*
 * Provides a hint window that draws plain text, can be dragged with the left mouse button, can be
 * frozen under an invisible overlay window and can close itself on a timer. The constructor
 * registers the window itself as a drag control, and AddDragControl lets subclasses register child
 * controls, so pressing and moving on any of them moves the whole hint. While shown, the hint
 * follows the hints' appearance settings; closing stops the timer, removes the overlay and drops
 * that subscription. Text and MaxWidth feed both OnPaint and BestLayout, which sizes the window to
 * the measured text.
 */
namespace DevExpress.CodeRush.Core
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Collections;
    using DevExpress.CodeRush.Core;
    using System.ComponentModel;
    using System.ComponentModel.Design;

    public class MessageHintBase : HintWindowBase
    {
        /// <summary>
        /// True between Freeze and UnFreeze, so a second Freeze does not create another overlay.
        /// </summary>
        private bool _IsFreezed;
        /// <summary>
        /// Overlay created by Freeze at the hint's bounds; UnFreeze closes it and clears the
        /// reference, and Dispose disposes it if it is still alive.
        /// </summary>
        private BillboardWindow _FreezeWindow;
        private bool _IsDragableByMouse;
        /// <summary>
        /// Last mouse position in screen coordinates; each drag move shifts the hint by the
        /// difference from it and then replaces it.
        /// </summary>
        private Point _MouseOffset;
        private bool _IsMouseDown;
        private Timer tmrClose;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Controls whose mouse events AddDragControl has hooked; the hint itself is the first
        /// entry.
        /// </summary>
        private ArrayList _DragControls;

        private string _Text;
        /// <summary>
        /// Starts at -1; BestLayout wraps the text only when this is above zero.
        /// </summary>
        private int _MaxWidth;
        /// <summary>
        /// Set on the first drag move and not reset by this class.
        /// </summary>
        private bool _IsDraggedByUser;

        public MessageHintBase()
            : base()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

            _IsDragableByMouse = true;
            _DragControls = new ArrayList();
            _MaxWidth = -1;
            // Hooking the form itself lets the user drag the hint by any part not covered by a
            // child control.
            AddDragControl(this);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tmrClose = new System.Windows.Forms.Timer(this.components);
            // 
            // tmrClose
            // 
            this.tmrClose.Tick += new System.EventHandler(this.tmrClose_Tick);
            // 
            // MessageHintBase
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(72, 52);
            this.DisplayTime = 0;
            this.FadeIn = true;
            this.FadeOut = true;
            this.HasBorder = true;
            this.Name = "MessageHintBase";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_DragControls != null)
                {
                    _DragControls.Clear();
                }

                if (_FreezeWindow != null && !_FreezeWindow.IsDisposed)
                {
                    _FreezeWindow.Dispose();
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Checks the hint and its direct child controls only; focus on a more deeply nested
        /// control is not detected.
        /// </summary>
        private bool IsHintFocused()
        {
            if (this.Focused)
                return true;

            if (this.Controls != null)
            {
                for (int i = 0; i < this.Controls.Count; i++)
                {
                    if (this.Controls[i].Focused)
                        return true;
                }
            }

            return false;
        }

        [Browsable(false)]
        public bool HasFocus
        {
            get
            {
                return IsHintFocused();
            }
        }

        [Browsable(false)]
        protected bool IsFreezed
        {
            get { return _IsFreezed; }
            set
            {
                if (_IsFreezed == value)
                    return;
                _IsFreezed = value;
            }
        }

        [Browsable(false)]
        protected ArrayList DragControls
        {
            get { return _DragControls; }
        }

        /// <summary>
        /// The overlay copies the hint's location and size once, when it is created, and is shown
        /// without pass-through.
        /// </summary>
        public void Freeze()
        {
            if (!IsFreezed)
            {
                IsFreezed = true;
                _FreezeWindow = new BillboardWindow();
                _FreezeWindow.PassThrough = false;
                _FreezeWindow.Invisible = true;
                _FreezeWindow.Location = this.Location;
                _FreezeWindow.Size = this.Size;

                _FreezeWindow.Show();
            }
        }

        /// <summary>
        /// Clearing the reference means the next Freeze builds a fresh overlay.
        /// </summary>
        public void UnFreeze()
        {
            if (IsFreezed)
            {
                IsFreezed = false;
                if (_FreezeWindow != null)
                    _FreezeWindow.Close();
                _FreezeWindow = null;
            }
        }

        /// <summary>
        /// Dismissed is raised before Close, so handlers run while the window is still open.
        /// </summary>
        public void Dismiss()
        {
            OnDismissed();
            Close();
        }

        protected virtual void OnDismissed()
        {
            if (Dismissed != null)
            {
                EventArgs args = new EventArgs();
                Dismissed(this, args);
            }
        }

        public event EventHandler Dismissed;

        /// <summary>
        /// In this class Title and UserGuidePage ignore assigned values, so only Text takes effect
        /// unless a subclass overrides them.
        /// </summary>
        public void ShowAt(Point point, string title, string text, string link)
        {
            Title = title;
            Text = text;
            UserGuidePage = link;
            ShowAt(point);
        }

        #region Mouse dragging and clicking

        /// <summary>
        /// Only the left button starts a drag; the press point is kept in screen coordinates so
        /// that moves reported by different drag controls can be compared.
        /// </summary>
        private void MouseDownHandler(object sender, MouseEventArgs e)
        {
            if (e.Button != System.Windows.Forms.MouseButtons.Left)
                return;

            if (!(sender is Control))
                return;

            Control control = (Control)sender;

            _IsMouseDown = true;
            _MouseOffset = control.PointToScreen(new Point(e.X, e.Y));
        }

        private void MouseMoveHandler(object sender, MouseEventArgs e)
        {
            if (!(sender is Control))
                return;

            Control control = (Control)sender;

            // Moves only while a left press is active and dragging is enabled; e.g. a move from
            // screen (100,50) to (104,47) shifts Location by (4,-3).
            if (_IsMouseDown && IsDragableByMouse)
            {
                _IsMouseDown = true;
                _IsDraggedByUser = true;

                Point newPoint = control.PointToScreen(new Point(e.X, e.Y));
                int xMovement = newPoint.X - _MouseOffset.X;
                int yMovement = newPoint.Y - _MouseOffset.Y;
                _MouseOffset = newPoint;

                Point location = this.Location;
                location.Offset(xMovement, yMovement);
                this.Location = location;
            }
        }

        /// <summary>
        /// Releasing the left button ends the drag; other buttons leave the press state unchanged.
        /// </summary>
        private void MouseUpHandler(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                _IsMouseDown = false;
            }
        }

        /// <summary>
        /// Null or disposed controls are skipped; otherwise the control's mouse down, move and up
        /// events are routed to the drag handlers.
        /// </summary>
        protected void AddDragControl(Control control)
        {
            if (control == null || control.IsDisposed)
                return;

            _DragControls.Add(control);
            control.MouseDown += new MouseEventHandler(this.MouseDownHandler);
            control.MouseMove += new MouseEventHandler(this.MouseMoveHandler);
            control.MouseUp += new MouseEventHandler(this.MouseUpHandler);
        }

        /// <summary>
        /// Unhooking with new delegates of the same target and method removes the handlers that
        /// AddDragControl attached.
        /// </summary>
        protected void RemoveDragControl(Control control)
        {
            if (control == null || control.IsDisposed)
                return;

            _DragControls.Remove(control);
            control.MouseDown -= new MouseEventHandler(this.MouseDownHandler);
            control.MouseMove -= new MouseEventHandler(this.MouseMoveHandler);
            control.MouseUp -= new MouseEventHandler(this.MouseUpHandler);
        }
        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // For null or empty text only the base painting happens.
            if (_Text == null || _Text == string.Empty)
                return;

            using (Brush brush = new SolidBrush(this.ForeColor))
            {
                StringFormat format = new StringFormat();
                format.Trimming = StringTrimming.None;
                format.Alignment = StringAlignment.Near;
                format.LineAlignment = StringAlignment.Near;
                // The text is laid out in the client area inset by 2 pixels on each side; e.g. a
                // 72x52 hint draws into the rectangle (2,2,68,48).
                Rectangle rect = new Rectangle(2, 2, this.Width - 4, this.Height - 4);
                e.Graphics.DrawString(_Text, this.Font, brush, rect, format);
                format.Dispose();
            }
        }

        /// <summary>
        /// Measures the text unwrapped, or wrapped to MaxWidth when that is positive, then adds 5
        /// to the width and to the height; e.g. a measurement of 60.4x13.2 truncates to 60x13 and
        /// gives a Size of 65x18.
        /// </summary>
        public virtual void BestLayout()
        {
            using (System.Drawing.Graphics g = this.CreateGraphics())
            {
                System.Drawing.SizeF sizeF = g.MeasureString(_Text, this.Font);

                if (_MaxWidth > 0)
                {
                    sizeF = g.MeasureString(_Text, this.Font, _MaxWidth);
                }

                System.Drawing.Size sz = sizeF.ToSize();

                this.Size = new Size(sz.Width + 5, sz.Height + 5);
            }
        }

        /// <summary>
        /// Undoes what showing and freezing set up (the running timer, the overlay and the
        /// appearance subscription made in OnShown) before the base handles the close.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            tmrClose.Stop();
            UnFreeze();
            if (CodeRush.Hints != null)
                CodeRush.Hints.Appearance.UnsubscribeFromChanges(ehHintsAppearanceChanged);
            base.OnClosed(e);
        }

        /// <summary>
        /// While shown, the hint takes the colours of the hints' appearance settings; a subclass
        /// colours its own controls in OnHintsAppearanceChanged.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (CodeRush.Hints != null)
                CodeRush.Hints.Appearance.SubscribeToChanges(this, ehHintsAppearanceChanged);
        }
        /// <summary>
        /// Applies the change only when the event reports that this hint must handle it.
        /// </summary>
        void ehHintsAppearanceChanged(HintsAppearanceChangedEventArgs ea)
        {
            if (ea.MustHandleBy(this))
                OnHintsAppearanceChanged(ea.Appearance);
        }
        /// <summary>
        /// OnPaint draws the text with ForeColor, so the message foreground also colours the text.
        /// </summary>
        protected virtual void OnHintsAppearanceChanged(HintAppearance appearance)
        {
            BackColor = appearance.Messages.Background;
            ForeColor = appearance.Messages.Foreground;
        }
        /// <summary>The shared 16x16 images that a hint's buttons show.</summary>
        protected DevExpress.ZenmeRix.Controls.Utils.ImageCollectionBase Images16x16
        {
            get { return DevExpress.CodeRush.StructuralParser.SharedImages.Images16x16; }
        }

        #region timer

        public void CloseByTimer(int time)
        {
            // Zero and negative times are ignored, since Interval rejects values below 1 with
            // ArgumentOutOfRangeException.
            if (time <= 0)
                return;

            // Setting a new interval and starting again replaces any earlier countdown; the hint
            // closes on the first tick.
            tmrClose.Interval = time;
            tmrClose.Start();
        }

        private void tmrClose_Tick(object sender, EventArgs e)
        {
            Close();
        }
        #endregion

        /// <summary>
        /// Hiding through this method also removes the freeze overlay.
        /// </summary>
        public override void Hide()
        {
            UnFreeze();

            base.Hide();
        }

        /// <summary>
        /// Reads empty and ignores assignments in this class; being virtual, a subclass can store
        /// and show it.
        /// </summary>
        public virtual string Title
        {
            get { return ""; }
            set { }
        }

        /// <summary>
        /// Setting the text does not repaint or resize the window; BestLayout fits the size to the
        /// new text.
        /// </summary>
        public virtual string Text
        {
            get { return _Text; }
            set
            {
                if (_Text == value)
                    return;

                _Text = value;
            }
        }

        /// <summary>
        /// Wrap width in pixels for BestLayout; zero or a negative value means no wrapping.
        /// </summary>
        [Category("Appearance")]
        [Browsable(false)]
        [Description("The text displayed in the title of the hint. " +
         "Keep this text very short.")]
        public int MaxWidth
        {
            get { return _MaxWidth; }
            set { _MaxWidth = value; }
        }

        public virtual string UserGuidePage
        {
            get { return ""; }
            set { }
        }

        [Category("Behavior")]
        [DefaultValue(true)]
        [Description("Set this property to control whether this window could be " +
        "dragged by mouse.")]
        public bool IsDragableByMouse
        {
            get { return _IsDragableByMouse; }
            set
            {
                if (_IsDragableByMouse == value)
                    return;

                _IsDragableByMouse = value;
            }
        }

        /// <summary>
        /// True from a left-button press on a drag control until the left button is released.
        /// </summary>
        public bool IsMouseDown
        {
            get { return _IsMouseDown; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsDraggedByUser
        {
            get { return _IsDraggedByUser; }
        }
    }
}
