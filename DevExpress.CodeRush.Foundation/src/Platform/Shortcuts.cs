namespace DevExpress.CodeRush.Platform {
	/// <summary>The modifier keys of a shortcut.</summary>
	[System.Flags]
	public enum ModifierState {
		None = 0,
		Shift = 1,
		Ctrl = 2,
		Alt = 4
	}

	/// <summary>One chord of a shortcut: a key and its modifiers.</summary>
	public interface IShortcut {
		int KeyCode { get; }
		ModifierState KeyState { get; }
		bool Ctrl { get; }
		bool Alt { get; }
		bool Shift { get; }
	}

	/// <summary>A chord of a key binding.</summary>
	public class ShortcutBase : IShortcut {
		public ShortcutBase(int keyCode, ModifierState keyState) {
			KeyCode = keyCode;
			KeyState = keyState;
		}
		public int KeyCode { get; }
		public ModifierState KeyState { get; }
		public bool Ctrl {
			get { return (KeyState & ModifierState.Ctrl) != 0; }
		}
		public bool Alt {
			get { return (KeyState & ModifierState.Alt) != 0; }
		}
		public bool Shift {
			get { return (KeyState & ModifierState.Shift) != 0; }
		}
	}
}
