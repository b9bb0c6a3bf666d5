/*
 * Lets the user adjust either a hue (0 to 360) or an intensity (0 to 250), chosen by ChangeType,
 * through a text box and decrease/increase buttons, and shows the matching fully saturated color
 * in a rectangle. Edits go first to the working fields _TmpHue and _TmpIntensity, and RefreshData
 * copies them into the Hue and Intensity dependency properties. Those properties' change callbacks
 * copy the committed values back and raise HueChanged or IntensityChanged. Holding a button steps
 * once right away, then again every 100 ms through a timer whose ticks are passed to the UI
 * thread. Releasing or leaving the button stops the timer and commits, while ChangeMode Immediatly
 * commits each step as it happens.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.CodeRush.WPFUserControls.ColorProcessing;
using System.Timers;

namespace DevExpress.SolriNex.WPFUserControls
{
    public partial class ColorValueUserControl : UserControl
    {
        /// <summary>
        /// Set while code itself writes the text box or the working values, so the
        /// TmpHue/TmpIntensity setters and tbValue_TextChanged don't feed back into each other.
        /// </summary>
        bool _InnerChange = false;
        /// <summary>
        /// Auto-repeat timer for held buttons; System.Timers.Timer raises Elapsed on a thread-pool
        /// thread, not the UI thread.
        /// </summary>
        Timer _ClickTimer;
        /// <summary>
        /// Direction of the last step, so each timer tick repeats the button that started it.
        /// </summary>
        bool _Increasing;
        /// <summary>
        /// Working copies that hold uncommitted edits; they reach Hue and Intensity only through
        /// RefreshData.
        /// </summary>
        int _TmpHue;
        int _TmpIntensity;

        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(ColorValueUserControl), null);

        /// <summary>
        /// WPF runs the callback only when the value actually changes, so assigning the same number
        /// raises neither the callback nor HueChanged.
        /// </summary>
        public static readonly DependencyProperty HueProperty =
            DependencyProperty.Register("Hue", typeof(int),
                typeof(ColorValueUserControl), new PropertyMetadata(OnHueChanged));

        public static readonly DependencyProperty IntensityProperty =
            DependencyProperty.Register("Intensity", typeof(int),
                typeof(ColorValueUserControl), new PropertyMetadata(OnIntensityChanged));

        public static readonly DependencyProperty ChangeTypeProperty =
            DependencyProperty.Register("ChangeType", typeof(ColorValueChangeType), typeof(ColorValueUserControl), null);

        public static readonly DependencyProperty ChangeModeProperty =
            DependencyProperty.Register("ChangeMode", typeof(ValueChangeMode), typeof(ColorValueUserControl), null);

        public event EventHandler HueChanged;
        public event EventHandler IntensityChanged;

        public ColorValueUserControl()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(ehControlLoaded);
            root.DataContext = this;
            // A 100 ms interval with AutoReset gives about ten steps a second while a button is
            // held; the timer stays off until a button press starts it.
            _ClickTimer = new Timer(100);
            _ClickTimer.AutoReset = true;
            _ClickTimer.Enabled = false;
        }

        private static void OnHueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((ColorValueUserControl)obj).OnHueChanged((int)args.OldValue, (int)args.NewValue);
        }

        private static void OnIntensityChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((ColorValueUserControl)obj).OnIntensityChanged((int)args.OldValue, (int)args.NewValue);
        }

        /// <summary>
        /// Clamps to 0..360: -1 becomes 0 and 361 becomes 360, so stepping past either end holds at
        /// the limit.
        /// </summary>
        int ValidateHueValue(int value)
        {
            if (value < 0)
                value = 0;
            if (value > 360)
                value = 360;
            return value;
        }

        /// <summary>
        /// Clamps to 0..250; an input of 300 becomes 250.
        /// </summary>
        int ValidateIntensityValue(int value)
        {
            if (value < 0)
                value = 0;
            if (value > 250)
                value = 250;
            return value;
        }

        public String Caption
        {
            get
            {
                return (string)GetValue(CaptionProperty);
            }
            set
            {
                SetValue(CaptionProperty, value);
            }
        }

        public int Hue
        {
            get
            {
                return (int)GetValue(HueProperty);
            }
            set
            {
                SetValue(HueProperty, value);
            }
        }

        public int TmpHue
        {
            get
            {
                return _TmpHue;
            }
            set
            {
                value = ValidateHueValue(value);
                _TmpHue = value;
                // When tbValue_TextChanged is the caller, _InnerChange is already set, so the text
                // is not rewritten and the preview is left to that handler's finally block.
                if (!_InnerChange)
                {
                    _InnerChange = true;
                    try
                    {
                        // The text box shows only the value selected by ChangeType; the other
                        // value still changes without showing.
                        if (ChangeType == ColorValueChangeType.ChangeHue)
                            tbValue.Text = _TmpHue.ToString();
                    }
                    finally
                    {
                        _InnerChange = false;
                        UpdateColor();
                    }
                }
            }
        }

        public int Intensity
        {
            get
            {
                return (int)GetValue(IntensityProperty);
            }
            set
            {
                SetValue(IntensityProperty, value);
            }
        }

        public int TmpIntensity
        {
            get
            {
                return _TmpIntensity;
            }
            set
            {
                value = ValidateIntensityValue(value);
                _TmpIntensity = value;
                if (!_InnerChange)
                {
                    _InnerChange = true;
                    try
                    {
                        if (ChangeType == ColorValueChangeType.ChangeIntensity)
                            tbValue.Text = _TmpIntensity.ToString();
                    }
                    finally
                    {
                        _InnerChange = false;
                        UpdateColor();
                    }
                }
            }
        }

        public ColorValueChangeType ChangeType
        {
            get
            {
                return (ColorValueChangeType)GetValue(ChangeTypeProperty);
            }
            set
            {
                SetValue(ChangeTypeProperty, value);
            }
        }

        public ValueChangeMode ChangeMode
        {
            get
            {
                return (ValueChangeMode)GetValue(ChangeModeProperty);
            }
            set
            {
                SetValue(ChangeModeProperty, value);
            }
        }

        private void UpdateColor()
        {
            // HSV takes fractions of the full range: hue 180 gives 0.5 and intensity 255 gives
            // 1.0, with saturation fixed at 1.
            HSV _HSV = new HSV(TmpHue / (double)360, 1, TmpIntensity / (double)255);
            rectColor.Fill = new SolidColorBrush(_HSV.ToRGB());
        }

        void DecValue()
        {
            _Increasing = false;
            // Any other ChangeType changes neither value, though RefreshData may still run below.
            switch (ChangeType)
            {
                case ColorValueChangeType.ChangeHue:
                    TmpHue--;
                    break;
                case ColorValueChangeType.ChangeIntensity:
                    TmpIntensity--;
                    break;
            }
            // In other modes the step stays in the working fields until the button is released or
            // left.
            if (ChangeMode == ValueChangeMode.Immediatly)
                RefreshData();
        }

        void IncValue()
        {
            _Increasing = true;
            switch (ChangeType)
            {
                case ColorValueChangeType.ChangeHue:
                    TmpHue++;
                    break;
                case ColorValueChangeType.ChangeIntensity:
                    TmpIntensity++;
                    break;
            }
            if (ChangeMode == ValueChangeMode.Immediatly)
                RefreshData();
        }

        /// <summary>
        /// Runs on each timer tick, through the dispatcher, to repeat the last direction.
        /// </summary>
        void ChangeValue()
        {
            if (_Increasing)
                IncValue();
            else
                DecValue();
        }

        void RefreshData()
        {
            // Setting Hue, when it changes, runs OnHueChanged, which reloads both working values
            // from the committed properties before Intensity is assigned from TmpIntensity.
            Hue = TmpHue;
            Intensity = TmpIntensity;
        }

        void RefreshTmpData()
        {
            // Each assignment goes through the clamping setters and, outside a text edit, rewrites
            // the text box and the preview.
            TmpHue = Hue;
            TmpIntensity = Intensity;
        }

        #region Event Handlers

        void ehControlLoaded(object sender, RoutedEventArgs e)
        {
            // Detaches itself so the setup below runs only once, even if the control is loaded
            // again.
            Loaded -= new RoutedEventHandler(ehControlLoaded);
            RefreshTmpData();
            UpdateColor();
            DecButton.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(DecButton_MouseLeftButtonDown);
            DecButton.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(DecButton_MouseLeftButtonUp);
            DecButton.MouseLeave += new System.Windows.Input.MouseEventHandler(DecButton_MouseLeave);
            IncButton.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(InvButton_MouseLeftButtonDown);
            IncButton.MouseLeave += new System.Windows.Input.MouseEventHandler(InvButton_MouseLeave);
            IncButton.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(InvButton_MouseLeftButtonUp);
            tbValue.TextChanged += new TextChangedEventHandler(tbValue_TextChanged);
            // TextChanged is already hooked, so text that differs from the current text runs
            // tbValue_TextChanged, which parses it and commits through RefreshData.
            if (ChangeType == ColorValueChangeType.ChangeHue)
                tbValue.Text = TmpHue.ToString();
            else
                tbValue.Text = TmpIntensity.ToString();

            _ClickTimer.Elapsed +=new ElapsedEventHandler(_ClickTimer_Elapsed);
        }

        private delegate void ProcessValue();

        void _ClickTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // BeginInvoke queues ChangeValue on the text box's dispatcher, because controls may
            // only be touched on the UI thread.
            tbValue.Dispatcher.BeginInvoke(new ProcessValue(ChangeValue));
        }

        void InvButton_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Reloads the working values from the committed ones, so the step starts from Hue and
            // Intensity rather than an earlier uncommitted edit.
            RefreshTmpData();
            IncValue();
            // The first step has already been made above; the timer adds further steps while the
            // button stays down.
            _ClickTimer.Start();
        }

        void InvButton_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Release is the point where a held edit reaches Hue and Intensity.
            _ClickTimer.Stop();
            RefreshData();
        }

        void InvButton_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Leaving the button counts as a release, so dragging off it doesn't keep the timer
            // stepping.
            _ClickTimer.Stop();
            RefreshData();
        }

        void DecButton_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            RefreshTmpData();
            DecValue();
            _ClickTimer.Start();
        }

        void DecButton_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _ClickTimer.Stop();
            RefreshData();
        }

        void DecButton_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _ClickTimer.Stop();
            RefreshData();
        }

        void tbValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Ignores text that the TmpHue/TmpIntensity setters wrote themselves.
            if (_InnerChange)
                return;
            _InnerChange = true;
            try
            {
                int _Value;
                // Text that isn't a whole number, such as empty text or letters, is treated as 0,
                // which the setters keep within range.
                if (!Int32.TryParse(tbValue.Text, out _Value))
                    _Value = 0;
                switch (ChangeType)
                {
                    case ColorValueChangeType.ChangeHue:
                        TmpHue = _Value;
                        break;
                    case ColorValueChangeType.ChangeIntensity:
                        TmpIntensity = _Value;
                        break;
                }
            }
            finally
            {
                // Preview and commit run even if the assignment throws; the flag is cleared first
                // so the setters reached through RefreshData's callbacks act normally.
                _InnerChange = false;
                UpdateColor();
                RefreshData();
            }
        }

        #endregion

        protected void OnHueChanged(int oldValue, int newValue)
        {
            // Changes to Hue made from outside, for example through a binding, are pulled into the
            // working fields so the text and the preview follow them.
            RefreshTmpData();
            if (HueChanged != null)
                HueChanged(this, EventArgs.Empty);
        }

        protected void OnIntensityChanged(int oldValue, int newValue)
        {
            RefreshTmpData();
            if (IntensityChanged != null)
                IntensityChanged(this, EventArgs.Empty);
        }
    }
}
