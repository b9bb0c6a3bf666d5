/*
 * Declares callback signatures that receive either a WPF status bar, or a dock panel together with
 * an element to place in it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CynoLin {
	public delegate void PopulateBarDelegate(StatusBar b);
	public delegate void PopulateBarHostDelegate(DockPanel host, FrameworkElement element);
}
