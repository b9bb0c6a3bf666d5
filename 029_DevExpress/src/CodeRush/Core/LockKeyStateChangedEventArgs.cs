/*
 * Reports num, caps and scroll lock state by reading the shared KeyStateEventsManager instance on
 * each property access, so values reflect the manager when read, not when the arguments were
 * built. Only the key code and state given to the constructor are stored here.
 */
using DevExpress.CodeRush.Win32;
using System;

namespace DevExpress.CodeRush.Core {
	public class LockKeyStateChangedEventArgs : BaseKeyEventArgs {
		/// <summary>
		/// Internal, so only code in this assembly or its friend assemblies can create these.
		/// </summary>
		internal LockKeyStateChangedEventArgs(int keyCode, int keyState)
			: base(keyCode, keyState) {
		}

		public KeyPosition NumLockPosition {
			get { return ToKeyPosition(KeyStateEventsManager.Instance.NumLockPosition); }
		}
		public KeyPosition CapsLockPosition {
			get { return ToKeyPosition(KeyStateEventsManager.Instance.CapsLockPosition); }
		}
		public KeyPosition ScrollLockPosition {
			get { return ToKeyPosition(KeyStateEventsManager.Instance.ScrollLockPosition); }
		}
		// The Win32 enum lists Up first and this one Down first, so the values map by name.
		static KeyPosition ToKeyPosition(Win32.KeyPosition position) {
			// Any value other than Down, including unnamed ones, becomes Up.
			return position == Win32.KeyPosition.Down ? KeyPosition.Down : KeyPosition.Up;
		}

		public DateTime NumLockTransiotion {
			get { return KeyStateEventsManager.Instance.NumLockTransition; }
		}
		public DateTime CapsLockTransiotion {
			get { return KeyStateEventsManager.Instance.CapsLockTransition; }
		}
		public DateTime ScrollLockTransiotion {
			get { return KeyStateEventsManager.Instance.ScrollLockTransition; }
		}

		/// <summary>
		/// Setting writes through to the shared manager, so every later reader of it sees the
		/// change, not just this argument object.
		/// </summary>
		public bool NumLockEngaged {
			get { return KeyStateEventsManager.Instance.NumLockEngaged; }
			set { KeyStateEventsManager.Instance.NumLockEngaged = value; }
		}
		public bool CapsLockEngaged {
			get { return KeyStateEventsManager.Instance.CapsLockEngaged; }
			set { KeyStateEventsManager.Instance.CapsLockEngaged = value; }
		}
		public bool ScrollLockEngaged {
			get { return KeyStateEventsManager.Instance.ScrollLockEngaged; }
			set { KeyStateEventsManager.Instance.ScrollLockEngaged = value; }
		}

	}
}
