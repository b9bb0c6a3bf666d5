// Stand-in for the IDE editor's metadata view of ordered, content-type bound exports
// (Microsoft.VisualStudio.Text.Utilities in the editor's implementation), which the served editor
// packages (17.x) don't hold: the type the IntelliSense contexts of 057 and 058 import presenter
// styles with.
using System.Collections.Generic;
using Microsoft.VisualStudio.Utilities;

namespace Microsoft.VisualStudio.Text.Utilities
{
	/// <summary>An export's order (name, before, after) and the content types it serves.</summary>
	public interface IOrderableContentTypeMetadata : IOrderable
	{
		IEnumerable<string> ContentTypes { get; }
	}
}
