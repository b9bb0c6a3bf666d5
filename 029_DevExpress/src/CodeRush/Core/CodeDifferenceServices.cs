/*
 * Service named "Difference" that creates CodeDiffVisualizer instances. Show creates one, shows
 * the given old code against the range in the view, and returns the visualizer to the caller.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	public sealed class CodeDifferenceServices : Service {
		internal CodeDifferenceServices() { }
		protected internal override string Name { get { return "Difference"; } }
		public ICodeDiffVisualizer CreateVisualizer() { return new CodeDiffVisualizer(); }
		public ICodeDiffVisualizer Show(TextView view, SourceRange range, string oldCode) {
			ICodeDiffVisualizer visualizer = CreateVisualizer();
			if (visualizer == null)
				return visualizer;
			visualizer.Show(view, range, oldCode);
			return visualizer;
		}
	}
}
