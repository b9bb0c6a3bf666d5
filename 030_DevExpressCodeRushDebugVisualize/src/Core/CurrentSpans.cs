/*
 * Tracks the two most recent statement spans with their line positions, plus an optional arguments
 * span. The newest pair is exposed as the active one, and All yields the arguments span first,
 * then the kept statement spans from oldest to newest.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.DebugVisualizer.Core {
	internal class CurrentSpans {
		private Queue<TextSpan> activeSpans = new Queue<TextSpan>();
		private Queue<LinePositionSpan> activeLineSpans = new Queue<LinePositionSpan>();
		public TextSpan ArgumentsSpan { get; set; }
		public TextSpan ActiveSpan {
			get { return this.activeSpans.LastOrDefault(); }
		}
		public LinePositionSpan ActiveLineSpan {
			get { return this.activeLineSpans.LastOrDefault(); }
		}
		public void AddStatementSpan(TextSpan span, LinePositionSpan lineSpan) {
			this.activeSpans.Enqueue(span);
			// Keeps at most two entries: after adding A, B and C the queue holds B and C, and
			// ActiveSpan is C. When the queue is empty, ActiveSpan is the default span.
			if(this.activeSpans.Count > 2) {
				this.activeSpans.Dequeue();
			}
			this.activeLineSpans.Enqueue(lineSpan);
			if(this.activeLineSpans.Count > 2) {
				this.activeLineSpans.Dequeue();
			}
		}
		public void Clear() {
			this.activeSpans.Clear();
			this.activeLineSpans.Clear();
			this.ArgumentsSpan = default(TextSpan);
		}
		public IEnumerable<TextSpan> All(){
			// A default span (start 0, length 0) counts as unset and is skipped.
			if(ArgumentsSpan != default(TextSpan)) {
				yield return ArgumentsSpan;
			}
			foreach(var element in activeSpans) {
				yield return element;
			}
		}
	}
}
