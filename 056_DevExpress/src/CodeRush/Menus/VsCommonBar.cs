using DevExpress.CodeRush.Common;
using EnvDTE;

namespace DevExpress.CodeRush.Menus {
	/// <summary>
	/// Named IDE menus and context menus that the add-in can attach to; None means no bar.
	/// </summary>
	public enum VsCommonBar {
		None,
		MainMenu,
		FileMenu,
		EditMenu,
		DebugMenu,
		ToolsMenu,
		WindowMenu,
		HelpMenu,
		EditorContext,
		ProjectContext,
		SolutionContext,
		DevExpress,
		ModulesWindowContext,
		/// <summary>Another release's name of the Help menu.</summary>
		HelpMenuPopup = HelpMenu
	}
}
