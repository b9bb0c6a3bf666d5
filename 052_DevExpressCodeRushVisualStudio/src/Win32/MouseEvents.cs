namespace DevExpress.CodeRush.Win32 {
	/// <summary>A mouse event; a handler may cancel the editor's own handling of it.</summary>
	public delegate void MouseEventHandler(MouseEventArgs e);

	/// <summary>The mouse events of a surface (exported under its name, e.g. "Editor").</summary>
	public interface IMouseEvents {
		event MouseEventHandler MouseDown;
		event MouseEventHandler MouseWheel;
	}
}
