/*
 * WPF status-bar icon that chooses an image style for the running Visual Studio version and theme
 * once loaded, and opens the history window when left-clicked. Instance returns the most recently
 * constructed control, creating one only if none exists yet.
 */
namespace FeatureAdvisor.UI.StatusBarNotification
{
    #region using directives
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using DevExpress.CodeRush.Core;

    #endregion using directives

    /// <summary>
    /// Interaction logic for AdvisorIconUserControl.xaml
    /// </summary>
    public partial class AdvisorIconUserControl : UserControl
    {
        #region static fields and variables
        private static AdvisorIconUserControl _Instance;
        #endregion static fields and variables

        /// <summary>
        /// Because the constructor overwrites _Instance, this returns whichever control was built
        /// last, including one created from XAML.
        /// </summary>
        public static AdvisorIconUserControl Instance 
        { 
            get
            {
                if (_Instance == null)
                {
                    _Instance = new AdvisorIconUserControl();
                }

                return _Instance;
            }
        }

        public AdvisorIconUserControl()
        {
            InitializeComponent();
            _Instance = this;
        }

        private void ctrlIcon_Loaded(object sender, RoutedEventArgs e)
        {
            var image = sender as Image;
            // A null VSSettings or a version up to VS2010 selects VS10Style; newer versions pick
            // the dark or light style from the theme, and a missing resource leaves Style null
            // through the as cast.
            if (CodeRush.VSSettings == null || CodeRush.VSSettings.VersionAtMost(VisualStudioVersion.VS2010))
            {
                image.Style = image.FindResource("VS10Style") as Style;
                return;
            }

            image.Style = CodeRush.VSSettings.IsDarkThemeEnabled()
                   ? image.FindResource("VS11DarkStyle") as Style
                   : image.FindResource("VS11LightStyle") as Style;
        }

        private void ctrlIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the shared history window instance on each left-button release over the icon.
            FeatureAdvisorHistoryWindow.Instance.Show();
        }
    }
}
