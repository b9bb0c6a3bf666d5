using System;

namespace DevExpress.CodeRush.Foundation.CodeCompletion {
	public partial interface ICompletionSet {
		/// <summary>Follows the IDE list's selection and contents (only the session's selected list does).</summary>
		void Activate();
		/// <summary>Stops following the IDE list.</summary>
		void Deactivate();
	}
	public partial interface ICompletionSession {
		/// <summary>Whether the session was started to suggest names (IntelliRush shows no list of its own for it).</summary>
		bool IsNamingSuggestionsSession { get; }
		event EventHandler Dismissed;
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
