/*
 * Names the two directions in which a margin can be laid out.
 */
namespace DevExpress.ZenmeRix.Margins {
	public enum MarginOrientation {
		Horizontal, Vertical
	}
}
