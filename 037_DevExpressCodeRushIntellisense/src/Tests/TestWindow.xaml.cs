/*
 * Test window that shows a given element inside its targetPopup element.
 */
using System.Windows;

namespace DevExpress.CodeRush.Intellisense.Tests {
	public partial class TestWindow : Window {
		public TestWindow() {
			InitializeComponent();
		}
		public void SetContent(FrameworkElement content) {
			// Replaces any element shown before.
			targetPopup.Child = content;
		}
	}

}
