// Stand-in for WPF's image type (WPF can't run here): a completion entry with no icon holds none.
namespace System.Windows.Media
{
	public abstract class ImageSource
	{
	}
}
