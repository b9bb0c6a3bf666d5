/*
 * Small or large icon sizes, and stock icon kinds with Custom last.
 */
namespace DevExpress.CodeRush.Core.BubbleHints {
  public enum IconSize {
    Small,
    Large
  }

	public enum IconType {
    Application,
    Asterisk,
    Error,
    Exclamation,
    Hand,
    Information,
    Question,
    Warning,
    WinLogo,
		Custom
	}
}
