using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace DevExpress.CodeRush.Foundation.CodeCompletion {
	/// <summary>
	/// One entry of an IDE completion list as the second engine's list shows it (implemented over the IDE's
	/// completion by 052's CRCompletion).
	/// </summary>
	public interface ICompletion {
		string DisplayText { get; }
		string Description { get; }
		CompletionType Type { get; }
		ImageSource IconSource { get; }
		object IconMoniker { get; }
	}
	/// <summary>
	/// One completion list (a tab) of a session.
	/// </summary>
	public partial interface ICompletionSet {
		string DisplayName { get; }
		IList<ICompletion> Completions { get; }
		void SelectCompletion(ICompletion completion, bool isSelected, bool isUnique);
	}
	/// <summary>
	/// A completion session: its selected list and whether it was dismissed.
	/// </summary>
	public partial interface ICompletionSession {
		ICompletionSet SelectedCompletionSet { get; }
		bool IsDismissed { get; }
	}
	/// <summary>
	/// The text properties the completion presenter draws with (the IDE's merged presenter styles).
	/// </summary>
	public interface ICompletionPresenterStyle {
		TextRunProperties TextRunProperties { get; }
	}
}
