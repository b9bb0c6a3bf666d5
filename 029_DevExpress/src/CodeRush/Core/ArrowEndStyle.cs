/*
 * Lists twelve arrow end styles: six head shapes, then the same six as tails, so adding 6 to a
 * head style gives its tail form.
 */
namespace DevExpress.CodeRush.Core {
	#region ArrowEndStyle Enumeration
	public enum ArrowEndStyle {
		NoArrow,
		Arrow,
		OpenArrow,
		StealthArrow,
		DiamondArrow,
		OvalArrow,
		NoArrowTail,
		ArrowTail,
		OpenArrowTail,
		StealthArrowTail,
		DiamondArrowTail,
		OvalArrowTail
	}
	#endregion
}
