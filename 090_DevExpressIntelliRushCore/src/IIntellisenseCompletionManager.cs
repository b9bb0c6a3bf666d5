/*
 * Declares how a completion is classified into a CompletionType for a given language, and how its
 * description text is obtained.
 */
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.IntelliRush.Core {
	public interface IIntellisenseCompletionManager {
		CompletionType GetCompletionType(Completion completion, string language);
		string GetCompletionDescription(Completion completion);
	}
}
