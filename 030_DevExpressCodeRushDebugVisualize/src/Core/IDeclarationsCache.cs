/*
 * Contract that returns the symbol cache for a given debugger context.
 */
using DevExpress.CodeAnalysis.Debugger;

namespace DevExpress.CodeRush.DebugVisualizer.Core
{
	public interface IDeclarationsCache
	{
		ISymbolCache GetSymbolCache(IDebuggerContext context);
	}
}
