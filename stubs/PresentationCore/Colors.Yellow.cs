// Stand-in for WPF's named colours (WPF can't run here): the one a new key mapping group starts with (019).
namespace System.Windows.Media
{
	public static partial class Colors
	{
		public static Color Yellow => Color.FromRgb(255, 255, 0);
	}
}
