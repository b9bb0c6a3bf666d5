/*
 * Declares a callback given an access-specified element and the new member visibility meant for
 * it.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	#region ChangeElementSectionVisibilityEventHandler Event Arguments
	public delegate void ChangeElementSectionVisibilityEventHandler(AccessSpecifiedElement element, MemberVisibility newVisibility);
	#endregion
}
