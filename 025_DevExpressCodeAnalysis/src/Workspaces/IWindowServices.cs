namespace DevExpress.CodeAnalysis.Workspaces {
	/// <summary>A window of the IDE: a document's editor or designer, or a tool window.</summary>
	public interface IWindow {
		bool IsDesigner { get; }
		WindowType WindowType { get; }
	}

	/// <summary>The IDE's active window.</summary>
	public interface IWindowServices {
		IWindow Active { get; }
		bool IsDesigner(IWindow window);
	}
}
