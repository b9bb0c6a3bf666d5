/*
 * Contract returning the active argument info for a debugger context as an asynchronous sequence.
 */
using DevExpress.CodeRush.DebugVisualizer.Core;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.DebugVisualizer.Variables
{
	public interface IArgumentsCache
	{
		Task<IEnumerable<Argument>> GetActiveInfo(IDebuggerContext context);
	}
}
