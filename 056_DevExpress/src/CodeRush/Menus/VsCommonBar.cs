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
		// the names 011's commands give the code window's context menu and the File menu
		Code = EditorContext,
		File = FileMenu
	}
}
