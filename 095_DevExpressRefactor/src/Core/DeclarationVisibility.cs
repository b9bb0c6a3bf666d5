/*
 * Enumerates declaration access levels, with None as the first, zero value.
 */
namespace DevExpress.Refactor.Core {
	public enum DeclarationVisibility {
		None,
		Private,
		Public,
		Internal,
		Protected,
		ProtectedInternal
	}
}
