/*
 * Callback run per ErrorMarker that returns nothing, unlike MarkerVisitor's MarkerVisitResult.
 */
namespace CR_SpellChecker
{
	public delegate void AllMarkerVisitor(ErrorMarker marker);

}
