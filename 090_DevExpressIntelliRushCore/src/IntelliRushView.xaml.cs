/*
 * Loads the XAML layout, then sets a new IntelliRushViewModel as the data context.
 */
using System.Windows.Controls;

namespace DevExpress.IntelliRush.Core {
    public partial class IntelliRushView : UserControl, IMinimumResizePropertiesOwner {
        public IntelliRushView() {
            InitializeComponent();
            DataContext = new IntelliRushViewModel();
        }

        /// <summary>
        /// Explicit auto-properties just hold the size limits set through the interface; this class
        /// never reads them.
        /// </summary>
        double IMinimumResizePropertiesOwner.MaximumHeight { get; set; }
        double IMinimumResizePropertiesOwner.MaximumWidth { get; set; }
        double IMinimumResizePropertiesOwner.MinimumHeight { get; set; }
        double IMinimumResizePropertiesOwner.MinimumWidth { get; set; }
    }
}
