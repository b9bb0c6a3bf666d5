// Stand-in for WPF's element type and layout alignments (WPF can't run here): only their names, for the signatures of
// the editor adornment models (the parameter selector's), so that their classes load under Mono.
using System.Windows.Threading;

namespace System.Windows
{
	public class FrameworkElement : DispatcherObject
	{
	}

	public enum HorizontalAlignment { Left, Center, Right, Stretch }

	public enum VerticalAlignment { Top, Center, Bottom, Stretch }
}
