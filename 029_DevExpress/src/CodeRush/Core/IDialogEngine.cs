/*
 * Defines a dialog that returns an object selected from a list, with prompt and title.
 */
using System.Collections;

namespace DevExpress.CodeRush.Core {

	public interface IDialogEngine {
		object SelectFromList(ICollection list, string prompt, string title, bool allowNotInList);
	}
}
