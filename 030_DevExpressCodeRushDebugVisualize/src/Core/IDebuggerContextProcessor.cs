/*
 * Contract for a named processor. It handles a context given the previous one and how the scope
 * and nested scope changed, can reprocess a single context, cleans up, and raises NeedRefresh to
 * ask for processing again.
 */
using System;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.DebugVisualizer.Core
{
	public interface IDebuggerContextProcessor
	{
		string Name { get; }
		Task<DebuggerContextProcessingResult> ProcessContextAsync(IDebuggerContext previousContext, IDebuggerContext context, DebugScopeChange scopeChange, DebugScopeChange nestedScopeChange);
		Task<DebuggerContextProcessingResult> ReprocessContextAsync(IDebuggerContext context);
		void CleanUp();
		event EventHandler NeedRefresh;
	}
}
