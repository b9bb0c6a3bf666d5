/*
 * Stores a method's name, file path and Roslyn line-position span, all set once in the constructor
 * and read through IMethodInfo.
 */
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.ContinuousTesting.Core {
	public class MethodInfo : IMethodInfo {
		public MethodInfo(string name, string filePath, LinePositionSpan sequencesSpan) {
			Name = name;
			FilePath = filePath;
			SequencesSpan = sequencesSpan;
		}
		public string Name { get; }
		public string FilePath { get; }
		public LinePositionSpan SequencesSpan { get; }
		/// <summary>
		/// Returns only the name, leaving out the path and span.
		/// </summary>
		public override string ToString() {
			return Name;
		}
	}
}
