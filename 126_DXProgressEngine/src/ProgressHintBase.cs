/*
 * A progress hint window that stays hidden until at least 500 ms have passed since Activate while
 * the work is still under 50 percent done; it then shows a bold label and a close button, sized to
 * the label's measured text. Callers activate it and announce a total, then report through
 * ItemProcessed or Increment, and end with ProcessingFinished. Each report turns the counts into a
 * percentage, may show the hint, and passes the percentage to UpdateProgressUI for subclasses. The
 * shadowed Visible holds the visibility callers want, and this is reconciled with those show
 * rules. Once shown, the hint no longer uses the timing rules, and Visible sets the base
 * visibility directly.
 */
#region Using

using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DevExpress.CodeRush.Common.Processing;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;
#endregion

namespace DX_ProgressEngine
{
    public class ProgressHintBase : MessageHintBase, IAsyncProgressVisualizer
    {
        /// <summary>
        /// A percentage: the hint may appear only while progress is below this, so work already
        /// half done never brings it up.
        /// </summary>
        const int INT_ProgressBound = 50;
        /// <summary>
        /// The least time since Activate before the hint may appear.
        /// </summary>
        const int INT_TimeBound = 500; // milliseconds
        const string STR_DefaultDescription = "Processing solution items:";

        protected const int INT_MinimumHintWidth = 210;
        protected const int INT_BtnCloseRigthMargin = 3;
        protected const int INT_LeftMargin = 6;
        protected const int INT_RigthMargin = 6;

        /// <summary>
        /// Set by ProcessingStarted and ItemProcessed; Increment counts _ItemsRemaining down toward
        /// zero.
        /// </summary>
        int _TotalCount;
        int _ItemsRemaining;
        bool _Active;
        DateTime _StartTime;
        /// <summary>
        /// The visibility callers asked for, returned by the shadowed Visible; it can differ from
        /// base.Visible until the show rules allow it.
        /// </summary>
        bool _MustBeVisible;
        SimpleButton btnClose;
        /// <summary>
        /// Set by Show; after that CanShow is always false and visibility changes go straight to
        /// base.Visible.
        /// </summary>
        private bool _OnceShowed;
        protected LabelControl lblDescription;
        /// <summary>
        /// Chosen in SetStartLocation; SetNewLocation uses it to keep the right edge or the center
        /// fixed when the width changes, and a Left alignment leaves Left unchanged.
        /// </summary>
        private HorizontalAlignment _HorizontalLocationAlignment;

        public ProgressHintBase()
        {
            InitializeComponent();
        }

        protected override void OnHintsAppearanceChanged(HintAppearance appearance)
        {
            base.OnHintsAppearanceChanged(appearance);
            // Replaces the fixed color set in InitializeComponent with the current theme's title
            // color.
            lblDescription.ForeColor = appearance.Messages.TitleText;
        }

        private void InitializeComponent()
        {
            this.btnClose = new SimpleButton();
            this.lblDescription = new LabelControl();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnClose.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.btnClose.Appearance.Options.UseBackColor = true;
            this.btnClose.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.btnClose.ImageIndex = 151;
            this.btnClose.ImageList = Images16x16;
            this.btnClose.ImageLocation = ImageLocation.TopLeft;
            this.btnClose.Location = new System.Drawing.Point(193, 5);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(14, 14);
            this.btnClose.TabIndex = 4;
            this.btnClose.TabStop = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // lblDescription
            // 
            this.lblDescription.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblDescription.Appearance.ForeColor = Color.FromArgb(208, 153, 104);
            this.lblDescription.Location = new Point(5, 9);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new Size(147, 13);
            this.lblDescription.TabIndex = 6;
            this.lblDescription.Text = STR_DefaultDescription;
            // 
            // ProgressHintBase
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(INT_MinimumHintWidth, 47);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.btnClose);
            this.DisplayTime = -1;
            this.Name = "ProgressHintBase";
            this.FormClosed += new FormClosedEventHandler(this.ehFormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Returns the measured first-row width but never less than 210; a row measuring 186 still
        /// gives 210.
        /// </summary>
        private int GetWidth()
        {
            int result;
            int firstRowWidth = FirstRowWidth;

            if (firstRowWidth < INT_MinimumHintWidth)
            {
                result = INT_MinimumHintWidth;
            }
            else
            {
                result = firstRowWidth;
            }

            return result;
        }

        /// <summary>
        /// Must run before Width is assigned because it reads the old Width. With Center, X=100,
        /// Width=210 and newWidth=250, Left becomes 100+105-125=80, so the center stays at 205;
        /// with Right, Left becomes 60 and the right edge stays at 310.
        /// </summary>
        private void SetNewLocation(int newWidth)
        {
            switch (_HorizontalLocationAlignment)
            {
                case HorizontalAlignment.Center:
                    Left = Location.X + Width / 2 - newWidth / 2;
                    break;

                case HorizontalAlignment.Right:
                    Left = Location.X + Width - newWidth;
                    break;
            }
        }

        protected virtual void OnBeforeClose()
        {
            if (BeforeClose != null)
            {
                BeforeClose(this, new EventArgs());
            }
        }

        protected virtual void OnBeforeShown()
        {
            if (BeforeShown != null)
            {
                BeforeShown(this, new EventArgs());
            }
        }

        /// <summary>
        /// Returns the done share as a truncated percent: remaining 30 of 120 gives 90*100/120=75.
        /// If remaining exceeds total, total is raised to match and the result is 0; a zero total
        /// also gives 0.
        /// </summary>
        protected virtual int CalculateProgress(int itemsRemaining, int totalCount)
        {
            double remaining = itemsRemaining;
            double total = totalCount;

            if (remaining > total)
                total = remaining;

            remaining = total - remaining;

            int result = 0;

            if (total != 0)
                result = (int) (remaining*100/total);

            return result;
        }

        protected virtual void UpdateProgress(int itemsRemaining, int totalCount)
        {
            int curProgress = CalculateProgress(itemsRemaining, totalCount);

            if (CanShow(curProgress))
            {
                Show();
            }

            // Runs whether or not the hint was shown, so subclasses see every report.
            UpdateProgressUI(curProgress);
        }

        protected virtual bool CanShow(int progress)
        {
            if (_OnceShowed)
                return false;

            // Measured from the time Activate stored; before Activate, _Active is false, so the
            // large span does not matter.
            TimeSpan span = DateTime.Now - _StartTime;

            return _Active && _MustBeVisible
                   && (progress < INT_ProgressBound && span.TotalMilliseconds >= INT_TimeBound);
        }

        protected virtual void UpdateProgressUI(int progress)
        {
        }

        /// <summary>
        /// Records the wanted visibility, then applies it: directly if the hint has already been
        /// shown once, otherwise only through the same rules Activate and progress reports use.
        /// </summary>
        protected virtual void MustBeVisibleChange(bool newValue)
        {
            if (_MustBeVisible == newValue)
                return;

            _MustBeVisible = newValue;

            if (base.Visible == _MustBeVisible)
                return;

            if (_OnceShowed)
            {
                base.Visible = _MustBeVisible;
                return;
            }

            // Not shown yet, so a wish to be visible is granted only if time and progress allow;
            // otherwise the base window stays hidden.
            if (CanShow(CalculateProgress(_ItemsRemaining, _TotalCount)))
            {
                Show();
            }
            else
            {
                if (base.Visible)
                {
                    base.Visible = false;
                }
            }
        }

        /// <summary>
        /// Computes the width, shifts the location for the alignment before resizing, then pins the
        /// label at the left and the close button at the right.
        /// </summary>
        protected virtual void DoLayout()
        {
            int width = GetWidth();

            SetNewLocation(width);

            Width = width;

            lblDescription.Left = 5;
            lblDescription.Margin = new Padding(0);

            // With width 210 and a 14-pixel button this gives 193, the designer's position.
            btnClose.Left = width - btnClose.Width - INT_BtnCloseRigthMargin;
            btnClose.Margin = new Padding(0);
        }

        /// <summary>
        /// Measured label text plus the 6-pixel left and right margins, the close button's width
        /// and 10 more; text measuring 150 gives 6+150+6+14+10=186.
        /// </summary>
        protected int FirstRowWidth
        {
            get
            {
                int newWidth = -1;

                using (Graphics g = CreateGraphics())
                {
                    newWidth = g.MeasureString(lblDescription.Text,
                                               lblDescription.Font).ToSize().
                        Width;
                }
                return (INT_LeftMargin + newWidth + INT_RigthMargin + btnClose.Width + 10);
            }
        }

        /// <summary>
        /// Clamping at zero means extra calls leave progress at 100 instead of going negative.
        /// </summary>
        public virtual void Increment()
        {
            _ItemsRemaining--;

            if (_ItemsRemaining < 0)
                _ItemsRemaining = 0;

            UpdateProgress(_ItemsRemaining, _TotalCount);
        }

        /// <summary>
        /// Overwrites both counts, so later Increment calls count down from these values; the item
        /// itself is not used.
        /// </summary>
        public virtual void ItemProcessed(object item, int totalCount,
                                          int itemsRemaining)
        {
            _ItemsRemaining = itemsRemaining;
            _TotalCount = totalCount;
            UpdateProgress(itemsRemaining, totalCount);
        }

        public virtual void ProcessingFinished()
        {
            // With a window handle, Close raises FormClosed, whose handler raises BeforeClose.
            if (!IsHandleCreated)
                OnBeforeClose();
            Close();
        }

        /// <summary>
        /// A negative total is ignored and the previous counts stay.
        /// </summary>
        public virtual void ProcessingStarted(int totalCount)
        {
            if (totalCount >= 0)
            {
                _TotalCount = totalCount;
                _ItemsRemaining = totalCount;
            }
        }

        /// <summary>
        /// Starts the 500 ms clock and sets the wanted visibility directly, without going through
        /// MustBeVisibleChange; the hint appears at once only if the rules already hold.
        /// </summary>
        public virtual void Activate()
        {
            _Active = true;
            _StartTime = DateTime.Now;
            _MustBeVisible = true;

            if (CanShow(CalculateProgress(_ItemsRemaining, _TotalCount)))
            {
                Show();
            }
        }

        /// <summary>
        /// Marks the hint shown before anything else, so CanShow blocks further automatic shows;
        /// BeforeShown handlers run before layout measures the text.
        /// </summary>
        public new void Show()
        {
            _OnceShowed = true;
            OnBeforeShown();

            if (!DesignMode)
            {
                DoLayout();
            }

            base.Show();
        }

        /// <summary>
        /// Places the hint so the given point is its chosen edge or center, using the current size.
        /// For Bottom and Right at (500,400) with a size of 210x47 it lands at (290,353).
        /// </summary>
        public virtual void SetStartLocation(Point location,
                                             HorizontalAlignment
                                                 horizontalAlignment,
                                             VerticalAlignment verticalAlignment)
        {
            int x = 0;
            int y = 0;
            _HorizontalLocationAlignment = horizontalAlignment;
            switch (verticalAlignment)
            {
                case VerticalAlignment.Bottom:
                    y = location.Y - Height;
                    break;
                case VerticalAlignment.Top:
                    y = location.Y;
                    break;
                case VerticalAlignment.Center:
                    y = location.Y - Height / 2;
                    break;
            }
            switch (horizontalAlignment)
            {
                case HorizontalAlignment.Right:
                    x = location.X - Width;
                    break;
                case HorizontalAlignment.Left:
                    x = location.X;
                    break;
                case HorizontalAlignment.Center:
                    x = location.X - Width / 2;
                    break;
            }
            Location = new Point(x, y);
        }

        public virtual bool ProcessingAborted
        {
            get { return false; }
            set { }
        }


        /// <summary>
        /// Shadows the base property so callers read and set the wanted visibility instead of the
        /// window's actual state.
        /// </summary>
        public virtual new bool Visible
        {
            get { return _MustBeVisible; }
            set
            {
                if (_MustBeVisible != value)
                {
                    MustBeVisibleChange(value);
                }
            }
        }


        public virtual Form Form
        {
            get { return this; }
        }

        public virtual SynchronizationContext SynchronizationContext
        {
            // Read on the window thread by WindowBox, so it yields that thread's context once the
            // form exists: the form's own (SynchronizationContext.Current is Mono's Windows Forms
            // context there, which posts every thread's calls to the first thread that made a control).
            get { return new FormThreadContext(this); }
        }


        /// <summary>
        /// The setter lays the hint out again only when the text changes, so the width follows the
        /// new text.
        /// </summary>
        public virtual string Description
        {
            get { return lblDescription.Text; }
            set
            {
                if (lblDescription.Text != value)
                {
                    lblDescription.Text = value;
                    DoLayout();
                }
            }
        }

        private void ehFormClosed(object sender, FormClosedEventArgs e)
        {
            OnBeforeClose();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // Closing raises FormClosed, whose handler raises BeforeClose.
            Close();
        }

        public event EventHandler BeforeClose;

        public event EventHandler BeforeShown;
    }
}
