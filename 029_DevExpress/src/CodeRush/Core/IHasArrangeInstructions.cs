/*
 * Defines an object that reports its vertical and horizontal arrangement.
 */
namespace DevExpress.CodeRush.Core {
	public interface IHasArrangeInstructions {
		VerticalArrangement VerticalArrangement { get; }
		HorizontalArrangement HorizontalArrangement { get; }
	}
}
