using System;
using DevExpress.CodeRush.Win32;

namespace DevExpress.CodeRush.Foundation.Intellisense.SmartTag {
	/// <summary>The smart-tag menu's keyboard commands; a key that no command takes goes to RedirectKeyPressedHandler.</summary>
	public interface ISmartTagCommandFactory : ICommandFactory {
		event EventHandler<KeyPressedEventArgs> RedirectKeyPressedHandler;
	}
}
