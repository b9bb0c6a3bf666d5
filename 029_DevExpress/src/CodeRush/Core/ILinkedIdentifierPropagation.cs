using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
#pragma warning disable 618
	/// <summary>
	/// Applies the new texts of linked identifiers to their ranges in one edit (the host's editor
	/// supplies it through CodeRush.LinkedIdentifiers.LinkedIdentifierPropagation). It is the
	/// correctly spelled ILinkedIdentifierPropogation, so one object serves both names.
	/// </summary>
	public interface ILinkedIdentifierPropagation : ILinkedIdentifierPropogation {
	}
#pragma warning restore 618
}
