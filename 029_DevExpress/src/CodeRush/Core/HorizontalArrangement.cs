/*
 * Lists the two horizontal placements, Left with value 0 and Right with value 1.
 */
using DevExpress.CodeRush.StructuralParser;

#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public enum HorizontalArrangement {
		Left,
		Right
	}
}
#pragma warning restore 1591
