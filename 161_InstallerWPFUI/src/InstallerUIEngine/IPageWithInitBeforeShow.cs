/*
 * Lets a page run its own setup through InitBeforeShow.
 */
namespace InstallerUIEngine {
	public interface IPageWithInitBeforeShow {
		void InitBeforeShow();
	}
}
