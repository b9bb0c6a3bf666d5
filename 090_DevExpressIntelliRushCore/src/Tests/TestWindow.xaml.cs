/*
 * Provides a window whose popup shows any element handed to it through SetContent.
 */
namespace DevExpress.IntelliRush.Core.Tests {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Interaction logic for TestWindow.xaml
    /// </summary>
    public partial class TestWindow : Window {
        public TestWindow() {
            InitializeComponent();
        }
        public void SetContent(FrameworkElement content) {
            // Assigning Child replaces any earlier content, since a popup holds only one element.
            targetPopup.Child = content;
        }
    }
}
