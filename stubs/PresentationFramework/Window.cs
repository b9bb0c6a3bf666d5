// Stand-in for WPF's window type (WPF can't run here): only its name, for the signatures of the IDE services that show
// a WPF window modally, so that their classes load under Mono.
using System.Windows.Threading;

namespace System.Windows
{
	public class Window : DispatcherObject
	{
	}
}
