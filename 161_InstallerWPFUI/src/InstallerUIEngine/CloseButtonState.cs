/*
 * Close-button looks a page can ask for by implementing IPageWithCustomCloseButton.
 */
namespace InstallerUIEngine {
	
    public enum CloseButtonStyle {
		Silver,
		White,
		Disabled,
		Enabled,
	}

	public interface IPageWithCustomCloseButton {
		CloseButtonStyle GetCloseButtonStyle();
	}
}
