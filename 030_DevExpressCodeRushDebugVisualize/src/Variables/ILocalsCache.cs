/*
 * Contract returning all or only the active local variable info for a debugger context. One active
 * overload also takes locals returned earlier.
 */
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.Variables;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.DebugVisualizer.Variables
{
	public interface ILocalsCache
	{
		Task<IEnumerable<Local>> GetActiveInfo(IDebuggerContext context, IEnumerable<Local> previousLocalInfos);
		Task<IEnumerable<Local>> GetActiveInfo(IDebuggerContext context);
		Task<IEnumerable<Local>> GetInfo(IDebuggerContext context);
	}
}
