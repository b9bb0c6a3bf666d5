// Stand-in for WPF's inline text element (WPF can't run here): only its name, for the fields that hold inlines (018's
// test tooltips keep their caption as a list of them), so that their classes load under Mono.
using System.Windows.Threading;

namespace System.Windows.Documents
{
	public abstract class Inline : DispatcherObject
	{
	}
}
