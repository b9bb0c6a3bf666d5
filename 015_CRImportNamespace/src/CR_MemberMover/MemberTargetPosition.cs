/*
 * Declares three member placements; Top is zero and the default.
 */
namespace CR_MemberMover
{
	public enum MemberTargetPosition
	{
		Top,
		Alphabetical,
		Bottom
	}
}
