/*
 * A loading indicator whose Fill brush is passed on to the inner mp element. Its storyboard, taken
 * from the control's resources, is started or stopped together with showing or collapsing the
 * control.
 */
namespace InstallerWPFUI {
    using System.Windows.Media;
    using System.Windows.Controls;
    using System.Windows;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Interaction logic for ViewboxLoading.xaml
    /// </summary>
    public partial class ViewboxLoading : Viewbox
    {

        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Brush), typeof(ViewboxLoading), new UIPropertyMetadata(null, OnFillChanged));

        /// <summary>
        /// Keeps mp in step when Fill changes through bindings, styles or SetValue, which skip the
        /// property setter.
        /// </summary>
        private static void OnFillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ViewboxLoading)d).mp.Fill = (Brush)e.NewValue;
        }
        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set
            {
                mp.Fill = value;
                SetValue(FillProperty, value);
            }
        }

        public ViewboxLoading() {
            this.InitializeComponent();
        }

        /// <summary>
        /// Looked up lazily on the first start and reused afterwards; stopping before any start
        /// only collapses the control.
        /// </summary>
        Storyboard sbLoading;
        public void SetAnimationEnabled(bool start) {
            if (start)
            {
                if (sbLoading == null)
                    sbLoading = (Storyboard)Resources["sbwbLoading"];

                sbLoading.Begin();
                Visibility = Visibility.Visible;
            }
            else
            {
                if (sbLoading != null)
                    sbLoading.Stop();

                Visibility = Visibility.Collapsed;
            }
        }
    }
}
