using System;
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
		/// <summary>The list's builder entries (the IDE's, shown above its completions; IntelliRush sizes its list to them too).</summary>
		IList<ICompletion> CompletionBuilders { get; }
		string DisplayName { get; }
		IList<ICompletion> Completions { get; }
		void SelectCompletion(ICompletion completion, bool isSelected, bool isUnique);
		/// <summary>Follows the IDE list's selection and contents (only the session's selected list does).</summary>
		void Activate();
		/// <summary>Stops following the IDE list.</summary>
		void Deactivate();
	}
	/// <summary>
	/// A completion session: its selected list and whether it was dismissed.
	/// </summary>
	public partial interface ICompletionSession {
		ICompletionSet SelectedCompletionSet { get; }
		bool IsDismissed { get; }
		/// <summary>Whether the session was started to suggest names (IntelliRush shows no list of its own for it).</summary>
		bool IsNamingSuggestionsSession { get; }
		event EventHandler Dismissed;
		/// <summary>Commits the selected entry of the selected list (052's session commits the IDE's).</summary>
		void Commit();
	}
	/// <summary>
	/// The text properties the completion presenter draws with (the IDE's merged presenter styles).
	/// </summary>
	public interface ICompletionPresenterStyle {
		TextRunProperties TextRunProperties { get; }
	}
	/// <summary>
	/// The selected entry of a completion list and whether it is selected (rather than only focused).
	/// </summary>
	public interface ICompletionSelectionStatus {
		ICompletion Completion { get; }
		bool IsSelected { get; }
	}
	/// <summary>
	/// A value's change: the old and the new value.
	/// </summary>
	public class ValueChangedEventArgs<T> : EventArgs {
		public ValueChangedEventArgs(T oldValue, T newValue) {
			OldValue = oldValue;
			NewValue = newValue;
		}
		public T OldValue { get; }
		public T NewValue { get; }
	}
}
