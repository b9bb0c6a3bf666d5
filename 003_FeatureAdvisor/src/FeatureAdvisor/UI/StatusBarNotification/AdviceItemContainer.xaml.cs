/*
 * Code-behind for one status-bar notification item: the constructor turns a shared 16×16 image
 * into a WPF bitmap for the XButton property, wires MouseUp on the history link and the close
 * button, and subscribes to the ZenmeRix unloading event. Closing and unloading both hide the
 * notification through the StatusBarNotifier singleton captured at construction. Each render
 * recolours the title and link from the CodeRush hint message colours, and the lamp icon picks a
 * style by Visual Studio version and theme.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using System.Windows.Media.Imaging;

namespace FeatureAdvisor.UI.StatusBarNotification {

    public partial class AdviceItemContainer {
        /// <summary>
        /// Registered with null metadata, so the value starts as null and has no change callback.
        /// </summary>
        public static readonly DependencyProperty XButtonProperty =
            DependencyProperty.Register("XButton", typeof(BitmapSource), typeof(AdviceItemContainer), null);

        StatusBarNotifier _StatusBarNotifier;
        public AdviceItemContainer() {
            InitializeComponent();
            // Captured once; HideNotification skips the call if it is null.
            this._StatusBarNotifier = StatusBarNotifier.Instance;
            this.XButton = ToWpfImage(SharedImages.Images16x16.Images[108]);
            tbVewAdvisorHistory.MouseUp += new MouseButtonEventHandler(tbVewAdvisorHistory_MouseUp);
            btnClose.MouseUp += new MouseButtonEventHandler(btnClose_MouseUp);
            // Hides the notification when ZenmeRix unloads; this handler is never removed.
            EventNexus.ZenmeRixUnloading += new ZenmeRixUnloadingEventHandler(EventNexus_ZenmeRixUnloading);
        }

        public MemoryStream GetPngStream(System.Drawing.Image bm) {
            MemoryStream ms = new MemoryStream();
            bm.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            // The stream is rewound after saving so that BitmapImage reads the PNG from its start;
            // it is returned open.
            ms.Position = 0;
            return ms;
        }
        public BitmapImage ToWpfImage(System.Drawing.Image bitmap) {
            BitmapImage img = new BitmapImage();
            img.BeginInit();
            // StreamSource must be set between BeginInit and EndInit for the image to load from
            // the PNG stream.
            img.StreamSource = GetPngStream(bitmap);
            img.EndInit();
            return img;
        }
        public BitmapSource XButton {
            get { return (BitmapSource)GetValue(XButtonProperty); }
            set { SetValue(XButtonProperty, value); }
        }

        void HideNotification() {
            if(_StatusBarNotifier != null)
                _StatusBarNotifier.HideNotification();
        }

        Color ConvertColor(System.Drawing.Color color) {
            // All four channels are copied, so alpha is kept.
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }
        protected override void OnRender(DrawingContext drawingContext) {
            base.OnRender(drawingContext);
            // If any link of the hint appearance chain is null, the foregrounds are left as they
            // were.
            if(CodeRush.Hints == null || CodeRush.Hints.Appearance == null ||
                CodeRush.Hints.Appearance.Messages == null) return;
            // New brushes are created on every render, so colour changes show up on the next
            // paint.
            tbTitle.Foreground = new SolidColorBrush(ConvertColor(CodeRush.Hints.Appearance.Messages.TitleText));
            tbVewAdvisorHistory.Foreground = new SolidColorBrush(ConvertColor(CodeRush.Hints.Appearance.Messages.Link));
        }

        void tbVewAdvisorHistory_MouseUp(object sender, MouseButtonEventArgs e) {
            // Opens the history window but leaves the notification visible.
            FeatureAdvisorHistoryWindow.Instance.Show();
        }
        void btnClose_MouseUp(object sender, MouseButtonEventArgs e) {
            HideNotification();
        }
        void EventNexus_ZenmeRixUnloading(ZenmeRixUnloadingEventArgs ea) {
            HideNotification();
        }

        private void lampIcon_Loaded(object sender, RoutedEventArgs e) {
            System.Windows.Controls.Image image = sender as System.Windows.Controls.Image;
            // A null VSSettings or VS2010 and earlier get VS10Style; later versions choose the
            // dark or light style by theme, and FindResource throws if a key is not found.
            if(CodeRush.VSSettings == null || CodeRush.VSSettings.VersionAtMost(VisualStudioVersion.vs2010))
                image.Style = image.FindResource("VS10Style") as Style;
            else
                image.Style = CodeRush.VSSettings.IsDarkThemeEnabled() ?
                    image.FindResource("VS11DarkStyle") as Style :
                    image.FindResource("VS11LightStyle") as Style;
        }
    }
}
