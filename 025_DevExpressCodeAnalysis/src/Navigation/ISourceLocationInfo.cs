using DevExpress.CodeRush.Foundation.References;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Navigation {
	/// <summary>A listed place in a source document of the solution: its document and span.</summary>
	public interface ISourceLocationInfo : ILocationInfo {
		DocumentId DocumentId { get; }
		TextSpan Span { get; }
	}
}
