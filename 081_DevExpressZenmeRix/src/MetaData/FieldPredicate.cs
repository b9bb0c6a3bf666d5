/*
 * Delegate that tests one field and returns true for a match.
 */
namespace DevExpress.ZenmeRix.MetaData {
	public delegate bool FieldPredicate(IFieldInfo field);
}
