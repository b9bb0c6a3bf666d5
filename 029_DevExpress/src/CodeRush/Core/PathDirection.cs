/*
 * Path directions with explicit values from zero to three; None is the zero default.
 */
namespace DevExpress.CodeRush.Core {
  public enum PathDirection {
	None = 0,
	Horizontal = 1,
	Diagonal = 2,
	Vertical = 3
	}
}
