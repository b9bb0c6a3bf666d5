/*
 * Tracks the up/down position of Shift, Ctrl, Alt and the three lock keys, and raises change
 * events when a key event shows one of them has moved. Initialize seeds a cached position and a
 * timestamp for each key from the live keyboard. Then FireHandlersIfApplicable is called for each
 * key event: it compares fresh readings against the cache, updates the position and timestamp of
 * any key that changed, and forwards a modifier or lock event to EventNexus. All static logic
 * works through the single lazily created Instance, which also lets callers read or force the
 * on/off state of the lock keys.
 */
using System;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Core {

	/// <summary>
	/// The static methods read and write only the object returned by Instance. Any other instance
	/// made through the internal constructor is never consulted by them.
	/// </summary>
	internal sealed class KeyStateEventsManager {
		/// <summary>
		/// Flags passed to keybd_event by ToggleKey: the first pair marks an extended key, and
		/// adding KEYEVENTF_KEYUP turns the call into a key release.
		/// </summary>
		private const int KEYEVENTF_EXTENDEDKEY = 0x0001;
		private const int KEYEVENTF_KEYUP = 0x0002;

		/// <summary>
		/// Time of the last observed up/down change for each key. Initialize sets these; until then
		/// they hold DateTime.MinValue.
		/// </summary>
		private DateTime _ShiftTransition;
		private DateTime _CtrlTransition;
		private DateTime _AltTransition;
		private DateTime _NumLockTransition;
		private DateTime _CapsLockTransition;
		private DateTime _ScrollLockTransition;

		/// <summary>
		/// Last known position of each key. The change checks compare new readings against these,
		/// so a reading only counts as a change when it differs from the stored value.
		/// </summary>
		private KeyPosition _ShiftPosition;
		private KeyPosition _CtrlPosition;
		private KeyPosition _AltPosition;
		private KeyPosition _NumLockPosition;
		private KeyPosition _CapsLockPosition;
		private KeyPosition _ScrollLockPosition;

		private static KeyStateEventsManager _Instance; // Lazy-loaded Instance of Singleton.

		internal KeyStateEventsManager() {
		}

		private static KeyPosition GetKeyPosition(Keys keys) {
			if (DevExpress.SolriNex.Win32.NativeMethods.GetKeyPressed(keys))
				return KeyPosition.Down;
			return KeyPosition.Up;
		}

		private static KeyPosition GetInvertedKeyPosition(Keys keys) {
			KeyPosition keyPosition = GetKeyPosition(keys);
			return GetInvertedKeyPosition(keyPosition);
		}

		private static KeyPosition GetInvertedKeyPosition(KeyPosition position) {
			if (position == KeyPosition.Down)
				return KeyPosition.Up;
			return KeyPosition.Down;
		}

		private static bool KeyIsDown(Keys keys) {
			// Only the high bit counts as down; the low bit alone means pressed since the last call.
			return (DevExpress.SolriNex.Win32.NativeMethods.GetAsyncKeyState((uint)keys) & 0x8000) != 0;
		}

		private static bool KeyIsEngaged(Keys keys) {
			const int BITS_IN_BYTE = 8;
			// 8 * 32 = 256 bytes, one per virtual-key code, the size of the Win32 keyboard state
			// table.
			byte[] keystate = new byte[BITS_IN_BYTE * 32];
			// The table is indexed by the key code. A set low bit means the key is toggled on, so
			// the result is false when the call fails or the lock is off.
			return DevExpress.SolriNex.Win32.NativeMethods.GetKeyboardState(keystate) && ((keystate[(int)keys]) & 1) == 1;
		}

		/// <summary>
		/// Sends a press followed by a release only when the current toggle state differs from the
		/// requested one. For example, with Caps Lock off and enable true, one press and release
		/// flips it on; with Caps Lock already on, nothing is sent. Sending the release as well
		/// keeps the key from being left held down.
		/// </summary>
		private void ToggleKey(Keys keys, bool enable) {
			bool toggled = KeyIsEngaged(keys);
			if ((toggled && !enable) || (!toggled && enable)) {
				DevExpress.SolriNex.Win32.NativeMethods.keybd_event((byte)keys, 0x45, KEYEVENTF_EXTENDEDKEY, 0);
				DevExpress.SolriNex.Win32.NativeMethods.keybd_event((byte)keys, 0x45, KEYEVENTF_EXTENDEDKEY | KEYEVENTF_KEYUP, 0);
			}
		}

		/// <summary>
		/// Shift, Ctrl and Alt are each checked on every call, with no early exit, so all three
		/// cached positions stay current even when more than one changes at once. Example: Shift is
		/// cached Up and the args report Shift down, so ShiftPosition becomes Down, ShiftTransition
		/// becomes now and the method returns true. A later event with Shift still down changes
		/// nothing for Shift.
		/// </summary>
		private static bool ModifierKeyStateChanged(int keyCode, int keyState) {
			KeyPressedEventArgs eventArgs = new KeyPressedEventArgs(keyCode, keyState);
			bool changed = false;
			if (eventArgs.ShiftKeyDown) {
				if (KeyStateEventsManager.Instance.ShiftPosition != KeyPosition.Down) {
					changed = true;
					KeyStateEventsManager.Instance.ShiftPosition = KeyPosition.Down;
					KeyStateEventsManager.Instance.ShiftTransition = DateTime.Now;
				}
			}
			else {
				if (KeyStateEventsManager.Instance.ShiftPosition != KeyPosition.Up) {
					changed = true;
					KeyStateEventsManager.Instance.ShiftPosition = KeyPosition.Up;
					KeyStateEventsManager.Instance.ShiftTransition = DateTime.Now;
				}
			}
			if (eventArgs.CtrlKeyDown) {
				if (KeyStateEventsManager.Instance.CtrlPosition != KeyPosition.Down) {
					changed = true;
					KeyStateEventsManager.Instance.CtrlPosition = KeyPosition.Down;
					KeyStateEventsManager.Instance.CtrlTransition = DateTime.Now;
				}
			}
			else {
				if (KeyStateEventsManager.Instance.CtrlPosition != KeyPosition.Up) {
					changed = true;
					KeyStateEventsManager.Instance.CtrlPosition = KeyPosition.Up;
					KeyStateEventsManager.Instance.CtrlTransition = DateTime.Now;
				}
			}
			if (eventArgs.AltKeyDown) {
				if (KeyStateEventsManager.Instance.AltPosition != KeyPosition.Down) {
					changed = true;
					KeyStateEventsManager.Instance.AltPosition = KeyPosition.Down;
					KeyStateEventsManager.Instance.AltTransition = DateTime.Now;
				}
			}
			else {
				if (KeyStateEventsManager.Instance.AltPosition != KeyPosition.Up) {
					changed = true;
					KeyStateEventsManager.Instance.AltPosition = KeyPosition.Up;
					KeyStateEventsManager.Instance.AltTransition = DateTime.Now;
				}
			}
			return changed;
		}

		/// <summary>
		/// Only key codes 144, 20 and 145 are examined; any other code returns false. The position
		/// comes from the asynchronous key state at the time of the call, not from keyState.
		/// </summary>
		private static bool LockKeyStateChanged(int keyCode, int keyState) {
			bool changed = false;
			if (keyCode == 144) { // num lock:
				bool keyDown = KeyIsDown(Keys.NumLock);
				if (keyDown) {
					if (KeyStateEventsManager.Instance.NumLockPosition != KeyPosition.Down) {
						changed = true;
						KeyStateEventsManager.Instance.NumLockPosition = KeyPosition.Down;
						KeyStateEventsManager.Instance.NumLockTransition = DateTime.Now;
					}
				}
				else {
					if (KeyStateEventsManager.Instance.NumLockPosition != KeyPosition.Up) {
						changed = true;
						KeyStateEventsManager.Instance.NumLockPosition = KeyPosition.Up;
						KeyStateEventsManager.Instance.NumLockTransition = DateTime.Now;
					}
				}
			}
			else if (keyCode == 20) { // caps lock:
				bool keyDown = KeyIsDown(Keys.Capital);
				if (keyDown) {
					if (KeyStateEventsManager.Instance.CapsLockPosition != KeyPosition.Down) {
						changed = true;
						KeyStateEventsManager.Instance.CapsLockPosition = KeyPosition.Down;
						KeyStateEventsManager.Instance.CapsLockTransition = DateTime.Now;
					}
				}
				else {
					if (KeyStateEventsManager.Instance.CapsLockPosition != KeyPosition.Up) {
						changed = true;
						KeyStateEventsManager.Instance.CapsLockPosition = KeyPosition.Up;
						KeyStateEventsManager.Instance.CapsLockTransition = DateTime.Now;
					}
				}
			}
			else if (keyCode == 145) { // scroll lock:
				bool keyDown = KeyIsDown(Keys.Scroll);
				if (keyDown) {
					if (KeyStateEventsManager.Instance.ScrollLockPosition != KeyPosition.Down) {
						changed = true;
						KeyStateEventsManager.Instance.ScrollLockPosition = KeyPosition.Down;
						KeyStateEventsManager.Instance.ScrollLockTransition = DateTime.Now;
					}
				}
				else {
					if (KeyStateEventsManager.Instance.ScrollLockPosition != KeyPosition.Up) {
						changed = true;
						KeyStateEventsManager.Instance.ScrollLockPosition = KeyPosition.Up;
						KeyStateEventsManager.Instance.ScrollLockTransition = DateTime.Now;
					}
				}
			}
			return changed;
		}

		/// <summary>
		/// Must run before the first FireHandlersIfApplicable call. Otherwise the cached positions
		/// are default values, and the first event can report a change that reflects no real key
		/// movement. Every timestamp receives the same now value.
		/// </summary>
		public static void Initialize() {
			DateTime now = DateTime.Now;
			KeyStateEventsManager.Instance.ShiftTransition = now;
			KeyStateEventsManager.Instance.CtrlTransition = now;
			KeyStateEventsManager.Instance.AltTransition = now;
			KeyStateEventsManager.Instance.NumLockTransition = now;
			KeyStateEventsManager.Instance.CapsLockTransition = now;
			KeyStateEventsManager.Instance.ScrollLockTransition = now;
			
			KeyStateEventsManager.Instance.ShiftPosition = GetKeyPosition(Keys.Shift);
			KeyStateEventsManager.Instance.CtrlPosition = GetKeyPosition(Keys.Control);
			KeyStateEventsManager.Instance.AltPosition = GetKeyPosition(Keys.Alt);
			KeyStateEventsManager.Instance.NumLockPosition = GetKeyPosition(Keys.NumLock);
			KeyStateEventsManager.Instance.CapsLockPosition = GetKeyPosition(Keys.Capital);
			KeyStateEventsManager.Instance.ScrollLockPosition = GetKeyPosition(Keys.Scroll);
		}

		/// <summary>
		/// The two checks are independent, so one key event can raise both the modifier event and
		/// the lock event, always in that order. Each check updates the cache before its event is
		/// raised.
		/// </summary>
		public static void FireHandlersIfApplicable(int keyCode, int keyState) {
			if (ModifierKeyStateChanged(keyCode, keyState)) {
				ModifierKeyStateChangedEventArgs eventArgs = new ModifierKeyStateChangedEventArgs(keyCode, keyState);
				EventNexus.OnModifierKeyStateChanged(eventArgs);
			}
			if (LockKeyStateChanged(keyCode, keyState)) {
				LockKeyStateChangedEventArgs eventArgs = new LockKeyStateChangedEventArgs(keyCode, keyState);
				EventNexus.OnLockKeyStateChanged(eventArgs);
			}
		}

		public static KeyStateEventsManager Instance {
			get {
				// Uses lazy evaluation. Note: this is not thread-safe.
				if (_Instance == null)
					_Instance = new KeyStateEventsManager();
				return _Instance;
			}
		}

		/// <summary>
		/// The position and transition setters only store a value, skipping equal ones; they raise
		/// no events. Change detection and event raising happen only in the static checks above.
		/// </summary>
		public DateTime ShiftTransition {
			get { return _ShiftTransition; }
			set {
				if (_ShiftTransition == value)
					return;
				_ShiftTransition = value;
			}
		}

		public DateTime CtrlTransition {
			get { return _CtrlTransition; }
			set {
				if (_CtrlTransition == value)
					return;
				_CtrlTransition = value;
			}
		}

		public DateTime AltTransition {
			get { return _AltTransition; }
			set {
				if (_AltTransition == value)
					return;
				_AltTransition = value;
			}
		}

		public DateTime NumLockTransition {
			get { return _NumLockTransition; }
			set {
				if (_NumLockTransition == value)
					return;
				_NumLockTransition = value;
			}
		}

		public DateTime CapsLockTransition {
			get { return _CapsLockTransition; }
			set {
				if (_CapsLockTransition == value)
					return;
				_CapsLockTransition = value;
			}
		}

		public DateTime ScrollLockTransition {
			get { return _ScrollLockTransition; }
			set {
				if (_ScrollLockTransition == value)
					return;
				_ScrollLockTransition = value;
			}
		}
		public KeyPosition ShiftPosition {
			get { return _ShiftPosition; }
			set {
				if (_ShiftPosition == value)
					return;
				_ShiftPosition = value;
			}
		}

		public KeyPosition CtrlPosition {
			get { return _CtrlPosition; }
			set {
				if (_CtrlPosition == value)
					return;
				_CtrlPosition = value;
			}
		}

		public KeyPosition AltPosition {
			get { return _AltPosition; }
			set {
				if (_AltPosition == value)
					return;
				_AltPosition = value;
			}
		}

		public KeyPosition NumLockPosition {
			get { return _NumLockPosition; }
			set {
				if (_NumLockPosition == value)
					return;
				_NumLockPosition = value;
			}
		}

		public KeyPosition CapsLockPosition {
			get { return _CapsLockPosition; }
			set {
				if (_CapsLockPosition == value)
					return;
				_CapsLockPosition = value;
			}
		}

		public KeyPosition ScrollLockPosition {
			get { return _ScrollLockPosition; }
			set {
				if (_ScrollLockPosition == value)
					return;
				_ScrollLockPosition = value;
			}
		}

		/// <summary>
		/// Unlike the cached positions, the three Engaged properties read the live toggle bit on
		/// every get. A set injects real keystrokes through ToggleKey, so it changes the lock state
		/// for the whole system.
		/// </summary>
		public bool NumLockEngaged {
			get { return KeyIsEngaged(Keys.NumLock); }
			set { ToggleKey(Keys.NumLock, value); }
		}

		public bool CapsLockEngaged {
			get { return KeyIsEngaged(Keys.CapsLock); }
			set { ToggleKey(Keys.CapsLock, value); }
		}

		public bool ScrollLockEngaged {
			get { return KeyIsEngaged(Keys.Scroll); }
			set { ToggleKey(Keys.Scroll, value); }
		}
	}
}
