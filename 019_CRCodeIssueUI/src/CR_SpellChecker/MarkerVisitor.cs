/*
 * Per-marker callback whose result reports Success, Stop or NeedRemove for that marker.
 */
namespace CR_SpellChecker
{
	public delegate MarkerVisitResult MarkerVisitor(ErrorMarker marker);

}
