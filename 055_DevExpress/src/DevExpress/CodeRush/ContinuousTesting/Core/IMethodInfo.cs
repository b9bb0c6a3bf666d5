using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.ContinuousTesting.Core {
	/// <summary>A method that a test run reached (or a test itself), as the coverage results name it.</summary>
	public interface IMethodInfo {
		/// <summary>The method's full name (namespace, types and name); two infos of one name are one method.</summary>
		string Name { get; }
		string FilePath { get; }
		/// <summary>The span of the method's sequence points, lines and columns counted from 1 (0 where unknown).</summary>
		LinePositionSpan SequencesSpan { get; }
	}
}
