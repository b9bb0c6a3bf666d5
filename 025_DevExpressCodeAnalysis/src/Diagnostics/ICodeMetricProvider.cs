using DevExpress.CodeRush.Platform;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Diagnostics {
	/// <summary>
	/// A code metric over Roslyn's syntax (exported to the engine's composition): its name, the language it
	/// reads (null for any), whether it is the metric shown when none was chosen, and its value for a member.
	/// </summary>
	public interface ICodeMetricProvider : IProvider {
		bool IsDefault { get; }
		int GetValue(SyntaxNode syntaxNode);
	}
}
