/*
 * Serves as the base for debugger context processors. The output, the visual info factory and the
 * options are supplied through Import. Subclasses provide Name, ProcessContextAsync for a new
 * debugger context and ReprocessContextAsync for refreshing the same one. NeedRefresh is raised
 * through OnNeedRefresh, and CleanUp does nothing unless it is overridden.
 */
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.Options;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.DebugVisualizer.ContextProcessors {
	abstract class ContextProcessor : IDebuggerContextProcessor {
		[Import]
		public IDebugVisualizerOutput Output { get; set; }
		[Import]
		public IVisualInfoFactory VisualInfoFactory { get; set; }
		[Import]
		public IOptionsProvider Options { get; set; }
		public abstract string Name { get; }
		public abstract Task<DebuggerContextProcessingResult> ProcessContextAsync(IDebuggerContext previousContext, IDebuggerContext context, DebugScopeChange scopeChange, DebugScopeChange nestedScopeChange);
		public abstract Task<DebuggerContextProcessingResult> ReprocessContextAsync(IDebuggerContext context);
		const float FLOAT_TileOpacity = 1f;
		public event EventHandler NeedRefresh;
		protected virtual void OnNeedRefresh(EventArgs e) {
			// The null check skips raising the event when nothing is subscribed.
			if(NeedRefresh != null)
				NeedRefresh(this, e);
		}
		public virtual void CleanUp() { }
	}
}
