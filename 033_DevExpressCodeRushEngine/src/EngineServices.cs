using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.VisualStudio.Menus;

namespace DevExpress.CodeRush.Engine {
	/// <summary>The engine's IDE commands: its actions registered as commands.</summary>
	public interface ICommandServices : IService {
		void RegisterCommands();
	}

	/// <summary>The IDE's command bars, where actions place their menu buttons.</summary>
	public interface IMenuServices : IService {
		MenuBars Bars { get; }
		MenuBar Main { get; }
		IMenuContainer CreateMenuContainer(MenuBar parent, string caption);
		IMenuContainer GetParentMenuContainer(string parentMenu);
	}

	/// <summary>An action that places a button for itself in the IDE's menus.</summary>
	public interface IActionMenuButtonRegistration : IAction {
		bool RegisterMenuButton { get; }
		string ParentMenu { get; }
		string CommonMenu { get; }
		/// <summary>Position in the parent menu: one is first, zero appends, negatives count from the end.</summary>
		int Position { get; }
		void AssignMenuButton(IMenuButton button, uint commandId);
		IMenuButton CreateMenuButton(string commandName, IMenuContainer container, int position);
	}
}
