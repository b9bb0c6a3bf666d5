// Stand-in for WPF's named colours (WPF can't run here): the ones the tests name.
namespace System.Windows.Media
{
	public static partial class Colors
	{
		public static Color Black => Color.FromRgb(0, 0, 0);
		public static Color White => Color.FromRgb(255, 255, 255);
	}
}
