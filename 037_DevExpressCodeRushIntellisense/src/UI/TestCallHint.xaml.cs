/*
 * WPF user control whose content comes only from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.CodeRush.Intellisense.UI {
	public partial class TestCallHint:UserControl {
		public TestCallHint() {
			// Loads the elements declared in the paired XAML file.
			InitializeComponent();
		}
	}
}
