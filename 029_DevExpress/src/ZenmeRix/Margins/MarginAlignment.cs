/*
 * Names the four sides of a view where a margin can sit.
 */
namespace DevExpress.ZenmeRix.Margins {
	public enum MarginAlignment {
		Left,Top, Right, Bottom
	}
}
