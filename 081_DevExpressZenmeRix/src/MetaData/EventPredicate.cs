/*
 * Delegate that tests one event and returns true for a match.
 */
namespace DevExpress.ZenmeRix.MetaData {
	public delegate bool EventPredicate(IEventInfo ev);
}
