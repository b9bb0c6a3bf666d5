/*
 * Manages named status bar sectors. The engine adds, finds and removes sectors by name or by
 * instance, and each sector can be shown or hidden and holds content of any type.
 */
namespace DevExpress.ZenmeRix.StatusBar {
	public interface IStatusBarEngine {
		IStatusBarSector AddSector(string name);
		IStatusBarSector AddSectorWithIcon(string name, object icon, object hintContent);
		IStatusBarSector AddSectorWithIcon(string name, object icon, object hintContent, bool useHintSettings);
		void RemoveSector(string name);
		void RemoveSector(IStatusBarSector sector);
		IStatusBarSector FindSector(string name);
		IStatusBarSector FindSectorOrCreate(string name);
	}
	public interface IStatusBarSector {
		void Show();
		void Hide();
		void SetContent(object content);
		string SectorName { get; }
		bool IsVisible { get; }
		object Content { get; }
	}
}
