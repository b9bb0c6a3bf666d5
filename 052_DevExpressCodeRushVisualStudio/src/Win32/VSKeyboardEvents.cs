using System;

namespace DevExpress.CodeRush.Win32 {
	/// <summary>The keys typed in the IDE's editor (the IDE events' <c>KeyPressed</c>); a listener may eat a key.</summary>
	public interface IVSKeyboardEvents {
		event EventHandler<KeyPressedEventArgs> KeyPressed;
	}
}
