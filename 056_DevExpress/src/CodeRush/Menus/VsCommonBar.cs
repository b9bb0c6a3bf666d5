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
		/// <summary>An action usable from any bar: it places no button of its own.</summary>
		Any,
		/// <summary>The product's own menu, where its standard commands (such as Options) and tool windows go.</summary>
		StandardCommonBarMenu = DevExpress,
		MainToolbar = DevExpress,
		/// <summary>The text editor's context menu.</summary>
		Text = EditorContext,
		/// <summary>The same as EditorContext: the code editor's context menu.</summary>
		Editor = EditorContext,
		/// <summary>The same as EditorContext (the later linked-identifier engine's, 115, name).</summary>
		TextEditor = EditorContext,
		/// <summary>Another release's name of the Help menu.</summary>
		HelpMenuPopup = HelpMenu,
		// the names 011's commands give the code window's context menu and the File menu
		Code = EditorContext,
		File = FileMenu,
		/// <summary>The product's own toolbar (structural highlighting's toggle).</summary>
		CRDefault = DevExpress,
		/// <summary>The editor's Refactor menu.</summary>
		Refactor,
		/// <summary>The local refactorings of the Refactor menu (Surround With's bar): as Refactor.</summary>
		LocalRefactorings = Refactor,
		/// <summary>No bar of its own (embedding's actions, bound to keys): as None.</summary>
		Default = None,
		/// <summary>The code editor's context menu, where embedding adds its popup: as EditorContext.</summary>
		Context = EditorContext,
		/// <summary>Not attached to a bar (an action shown from the product's own window or command): as None.</summary>
		NA = None
	}
}
