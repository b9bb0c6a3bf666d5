/*
 * WPF application class; its constructor adds nothing to the base Application.
 */
using System.Windows;

namespace InstallerWPFUI {
    public partial class App : Application {
        public App() {
        }
    }
}
