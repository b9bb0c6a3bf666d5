using System.ComponentModel.Composition;
using Microsoft.CodeAnalysis.Options;

namespace DevExpress.CodeAnalysis.Workspaces {
	/// <summary>The editor's on/off features, each on by default, read and changed through the workspace's options.</summary>
	[Export(typeof(IEditorFeatures))]
	public class EditorFeatures : IEditorFeatures {
		public PerLanguageOption<bool> ReferenceHighlighting { get; } = new PerLanguageOption<bool>("FeatureOnOffOptions", "ReferenceHighlighting", true);
		public PerLanguageOption<bool> KeywordHighlighting { get; } = new PerLanguageOption<bool>("FeatureOnOffOptions", "KeywordHighlighting", true);
	}
}
