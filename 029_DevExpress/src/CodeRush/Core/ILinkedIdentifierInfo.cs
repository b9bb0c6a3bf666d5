using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Provides Read-only information about a Linked Identifier.
	/// </summary>
	public interface ILinkedIdentifierInfo : IDisposable {

		/// <summary>
		/// Disables this Linked Identifier until it is re-enabled.
		/// </summary>
		void Disable();

		/// <summary>
		/// Enables this Linked Identifier until it is disabled.
		/// </summary>
		void Enable();

		/// <summary>
		/// Retrieves the SourceFile
		/// </summary>
		SourceFile File { get; }
		/// <summary>
		/// Retrieves the range in the source document that this ILinkedIdentifier represents.
		/// </summary>
		SourceRange Range { get; }
		/// <summary>
		/// Returns the text in Range.
		/// </summary>
		string Text { get; set; }
		/// <summary>
		/// Specifies whether CodeRush should propagate all changes to the text in Range to other instances in the same document 
		/// (Which are in the same propagation group) that have CanPropagate = True.
		/// </summary>
		bool CanPropagate { get; }
		/// <summary>
		/// A string that denotes which other instances of Linked Identifiers should share changes to their identical text.
		/// </summary>
		string PropagationGroup { get; }
		/// <summary>
		/// Reflects the most recent call to Enable or Disable.
		/// </summary>
		bool IsEnabled { get; }
	}
}
