using DevExpress.CodeAnalysis.UI.CodeView;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualizePlugins.ParameterSelector;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.ParameterSelector {
	/// <summary>A language's reader of the signature at the selector's target: the parts of its picture and their place in the editor.</summary>
	public interface ISignatureMarkingProvider {
		void Init(ParameterSelectorContext context);
		SignatureImageMarking Build(ISyntaxViewOptionServices optionServices);
		void GetAdornmentBounds(out int topLine, out int bottomLine, out int leftChar, out int rightChar);
		ITextDocument Document { get; }
		ITextView TextView { get; }
		SyntaxNode ParameterOrArgument { get; }
	}
}
