using DevExpress.CodeRush.Core;

namespace ZenvoFen
{
	/// <summary>
	/// One key combination of a binding: the key code and key state with its modifiers, as the key
	/// press gave them or as the settings stored them. A shortcut with no key code is unassigned
	/// (the missing second key of a binding). Two shortcuts match when key and modifiers agree.
	/// </summary>
	public class Shortcut : ShortcutBase, IShortcut
	{
		bool _RightSide;

		public Shortcut()
		{
		}
		public Shortcut(KeyPressedEventArgs ea)
		{
			Assign(ea);
		}

		/// <summary>
		/// Takes the key and the modifiers held with it; the right Alt key (AltGr) is kept apart.
		/// </summary>
		public void Assign(KeyPressedEventArgs ea)
		{
			KeyCode = ea.KeyCode;
			KeyState = ea.OriginalKeyState;
			Ctrl = ea.CtrlKeyDown;
			Shift = ea.ShiftKeyDown;
			Alt = ea.AltKeyDown;
			Extended = ea.ExtendedKey;
			RightSide = ea.RAltPressed;
		}
		public void Clear()
		{
			KeyCode = 0;
			KeyState = 0;
			Ctrl = false;
			Shift = false;
			Alt = false;
			Extended = false;
			RightSide = false;
		}
		public Shortcut Clone()
		{
			Shortcut result = new Shortcut();
			result.KeyCode = KeyCode;
			result.KeyState = KeyState;
			result.Ctrl = Ctrl;
			result.Shift = Shift;
			result.Alt = Alt;
			result.Extended = Extended;
			result.RightSide = RightSide;
			return result;
		}
		/// <summary>
		/// The same key with the same modifiers; the key state's repeat count and scan code don't
		/// count. Two unassigned shortcuts match.
		/// </summary>
		public bool Matches(Shortcut shortcut)
		{
			if (shortcut == null || !shortcut.Assigned)
				return !Assigned;
			return KeyCode == shortcut.KeyCode && Ctrl == shortcut.Ctrl && Shift == shortcut.Shift && Alt == shortcut.Alt
				&& Extended == shortcut.Extended && RightSide == shortcut.RightSide;
		}

		public bool Assigned
		{
			get { return KeyCode != 0; }
		}
		public bool RightSide
		{
			get { return _RightSide; }
			set
			{
				if (_RightSide == value)
					return;
				_RightSide = value;
				OnChanged();
			}
		}
		public string DisplayName
		{
			get { return Assigned ? CodeRush.Key.GetName(KeyState, KeyCode, Ctrl, Shift, Alt) : string.Empty; }
		}
		public string VisualStudioBindingName
		{
			get { return Assigned ? CodeRush.Key.GetVisualStudioBindingName(KeyState, KeyCode, Ctrl, Shift, Alt) : string.Empty; }
		}
	}
}
