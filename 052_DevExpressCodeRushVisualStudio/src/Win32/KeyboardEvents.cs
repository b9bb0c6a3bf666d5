namespace DevExpress.CodeRush.Win32 {
	/// <summary>Handlers of the keys the IDE integration sees, before the editor handles them.</summary>
	public delegate void KeyDownEventHandler(KeyDownEventArgs ea);
	public delegate void KeyPressedEventHandler(KeyPressedEventArgs ea);
	public delegate void KeyUpEventHandler(KeyUpEventArgs ea);

	/// <summary>The keys pressed and released, as events.</summary>
	public interface IKeyboardEvents {
		event KeyDownEventHandler KeyDown;
		event KeyPressedEventHandler KeyPressed;
		event KeyUpEventHandler KeyUp;
	}

	/// <summary>Raises the key events to its listeners (a listener may mark a key handled).</summary>
	public interface IRaiseKeyboardEvents {
		void RaiseKeyDown(KeyDownEventArgs args);
		void RaiseKeyPressed(KeyPressedEventArgs args);
		void RaiseKeyUp(KeyUpEventArgs args);
	}

	/// <summary>The keys of the whole IDE (not only its editor), as the keyboard hook sees them.</summary>
	public interface IGlobalKeyboardEventsService : IKeyboardEvents, IRaiseKeyboardEvents {
	}
}
