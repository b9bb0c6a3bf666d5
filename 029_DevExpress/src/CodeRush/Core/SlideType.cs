/*
 * Two slide directions; SlideDown is zero, the default.
 */
namespace DevExpress.CodeRush.Core {
	public enum SlideType {
		SlideDown,
		SlideUp
	}
}
