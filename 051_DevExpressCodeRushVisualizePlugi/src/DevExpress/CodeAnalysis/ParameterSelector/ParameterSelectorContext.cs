using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.ParameterSelector {
	/// <summary>Where the parameter selector starts: the editor's view and document, and the parameter or argument at its caret.</summary>
	public class ParameterSelectorContext {
		public ITextView View { get; set; }
		public ITextDocument Document { get; set; }
		public SemanticModel Model { get; set; }
		public SyntaxNode TargetParameterOrArgument { get; set; }
		/// <summary>The language of the code (<see cref="LanguageNames"/>), the model's.</summary>
		public string LanguageName => Model?.Language;
	}
}
