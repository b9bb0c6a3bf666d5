using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_PromoteToParameter {
	// The instruction's own change.
	public partial class PromoteToParameterInstruction {
		/// <summary>The reference to the promoted local, in its file, replaced by the new parameter's name.</summary>
		private void AddLocalReferenceReplacement(FileChangeCollection changes, LanguageElement reference, string paramName) {
			if (changes == null || reference == null || reference.FileNode == null)
				return;
			changes.Add(new FileChange(reference.FileNode.Name, reference.Range, paramName));
		}
	}
}
