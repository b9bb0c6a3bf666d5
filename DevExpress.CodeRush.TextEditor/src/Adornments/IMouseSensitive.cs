namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>A visual that takes mouse clicks: set when it handled a mouse-down the editor must not handle.</summary>
	public interface IMouseSensitive {
		bool MouseDownWasProcessed { get; set; }
	}
}
