using DevExpress.Xpf.Bars;

namespace DevExpress.CodeRush.Wpf {
	/// <summary>Makes the engine's controls as the IDE integration wants them (menus that close with the editor's scrolling and keys).</summary>
	public interface IControlFactoryService {
		PopupMenu CreatePopupMenu();
	}
}
