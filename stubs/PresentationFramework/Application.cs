// Stand-in for WPF's application object (WPF can't run here): a process without a WPF application
// has none, so Current is null, as it is in WPF before an application is created.
using System.Windows.Threading;

namespace System.Windows
{
	public class Application : DispatcherObject
	{
		public static Application Current { get { return null; } }
	}
}
