using Microsoft.CodeAnalysis.Options;

namespace DevExpress.CodeAnalysis.Workspaces {
	/// <summary>
	/// The editor's own features that a mode of the engine switches off while it shows its UI over the code (the
	/// highlighting of the references and keywords at the caret): their options in the workspace's option set.
	/// </summary>
	public interface IEditorFeatures {
		PerLanguageOption<bool> ReferenceHighlighting { get; }
		PerLanguageOption<bool> KeywordHighlighting { get; }
	}
}
