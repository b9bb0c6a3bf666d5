using System.Windows;

namespace DevExpress.CodeRush.Wpf {
	public static partial class WindowExtensions {
		/// <summary>The window that holds the element (null for an object in no window's tree).</summary>
		public static Window GetParentWindow(this DependencyObject element) {
			return element == null ? null : Window.GetWindow(element);
		}
	}
}
