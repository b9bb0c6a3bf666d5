using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Navigation {
	/// <summary>What a listed place tells of the symbol it stands for (a symbol of a referenced assembly, say).</summary>
	public interface ISymbolLocationInfo {
		IconKind IconKind { get; }
		ISymbol Symbol { get; }
	}
	/// <summary>A place that carries its location in source or metadata.</summary>
	public interface IHasLocation {
		Location Location { get; }
	}
	/// <summary>A place that another feature hands the references window: a file and span, with what it knows of it.</summary>
	public interface ILocationWithInfo {
		string FilePath { get; }
		TextSpan SourceSpan { get; }
		object Info { get; }
	}
}
