/*
 * Tracks whether Shift, Ctrl, Alt and the three lock keys are up or down, and when each last
 * changed, and raises an event when a reported keystroke changes any of them. All state lives in
 * one shared instance, created on first use and reached through Instance. Initialize seeds it from
 * the live keyboard. After that, each FireHandlersIfApplicable call compares the reported key with
 * the stored positions, updates them and fires ModifierKeyStateChanged and/or LockKeyStateChanged.
 * The event argument types read this same instance, and the Engaged properties read or set the
 * system toggle of each lock key rather than the stored positions.
 */
using System;
using System.Windows.Forms;

namespace DevExpress.CodeRush.Win32 {
  public sealed class KeyStateEventsManager {
    /// <summary>
    /// Flags for keybd_event's third argument: without KEYEVENTF_KEYUP the call is a press, with it
    /// a release.
    /// </summary>
    private const Int32 KEYEVENTF_EXTENDEDKEY = 0x0001;
    private const Int32 KEYEVENTF_KEYUP = 0x0002;

    /// <summary>
    /// Time of the last recorded Up/Down change for each key; all six hold the same value right
    /// after Initialize.
    /// </summary>
    private DateTime _ShiftTransition;
    private DateTime _CtrlTransition;
    private DateTime _AltTransition;
    private DateTime _NumLockTransition;
    private DateTime _CapsLockTransition;
    private DateTime _ScrollLockTransition;

    /// <summary>
    /// Last recorded physical position of each key, compared against fresh readings to decide
    /// whether an event fires.
    /// </summary>
    private KeyPosition _ShiftPosition;
    private KeyPosition _CtrlPosition;
    private KeyPosition _AltPosition;
    private KeyPosition _NumLockPosition;
    private KeyPosition _CapsLockPosition;
    private KeyPosition _ScrollLockPosition;

    /// <summary>
    /// Shared instance created on the first read of Instance; every static method here works on it.
    /// </summary>
    private static KeyStateEventsManager _Instance;

    internal KeyStateEventsManager() {
    }

    /// <summary>
    /// Down when NativeMethods.GetKeyPressed reports the key as pressed, Up otherwise; Initialize
    /// uses it to seed the stored positions.
    /// </summary>
    private static KeyPosition GetKeyPosition(Keys keys) {
      if (NativeMethods.GetKeyPressed(keys))
        return KeyPosition.Down;
      return KeyPosition.Up;
    }

    private static KeyPosition GetInvertedKeyPosition(Keys keys) {
      return GetInvertedKeyPosition(GetKeyPosition(keys));
    }

    private static KeyPosition GetInvertedKeyPosition(KeyPosition position) {
      if (position == KeyPosition.Up)
        return KeyPosition.Down;
      return KeyPosition.Up;
    }

    /// <summary>
    /// Only the high bit counts as down.
    /// </summary>
    private static bool KeyIsDown(Keys keys) {
      // For example, a result of 0x8001 counts as down, while 0x0001 counts as up.
      return (NativeMethods.GetAsyncKeyState((uint)keys) & 0x8000) != 0;
    }

    /// <summary>
    /// Reads the toggle state, the lowest bit of the key's byte, rather than whether the key is
    /// held; if GetKeyboardState fails, the key reports as not engaged.
    /// </summary>
    private static bool KeyIsEngaged(Keys keys) {
      // GetKeyboardState fills one byte per virtual key code, so 256 entries cover every Keys
      // value passed here (NumLock, Capital, Scroll).
      Byte[] keyboardState = new Byte[256];
      if (!NativeMethods.GetKeyboardState(keyboardState))
        return false;
      // For example, a byte of 0x81 masks to 0x01 and counts as engaged, while 0x80 counts as not
      // engaged.
      return ((keyboardState[(int)keys] & 0x01) == 0x01);
    }

    private void ToggleKey(Keys keys, bool enable) {
      bool keyIsEnabled = KeyIsEngaged(keys);

      // Acts only when the current toggle differs from the requested one, because each simulated
      // keystroke flips it. For example, Caps Lock engaged with enable false sends one press and
      // release; engaged with enable true sends nothing.
      if ((keyIsEnabled && !enable) || (!keyIsEnabled && enable)) {
        // The press must come before the release so that the pair forms one complete keystroke.
        NativeMethods.keybd_event((Byte)keys, (Byte)0x45, KEYEVENTF_EXTENDEDKEY | 0, 0);
        NativeMethods.keybd_event((Byte)keys, (Byte)0x45, KEYEVENTF_EXTENDEDKEY | KEYEVENTF_KEYUP, 0);
      }
    }

    /// <summary>
    /// Compares the Shift, Ctrl and Alt states decoded by KeyPressedEventArgs with the stored
    /// positions, records each difference with the current time, and returns true if any of the
    /// three changed. Several can change in one call, but the caller still fires a single event.
    /// </summary>
    private static bool CheckModifierKeyStateChanged(int keyCode, int keyState) {
      KeyPressedEventArgs keyPressedEventArgs = new KeyPressedEventArgs(keyCode, keyState);
      bool stateChanged = false;

      if (keyPressedEventArgs.ShiftKeyDown) {
        if(Instance.ShiftPosition == KeyPosition.Up) {
          stateChanged = true;
          Instance.ShiftPosition = KeyPosition.Down;
          Instance.ShiftTransition = DateTime.Now;
        }
      } else {
        if (Instance.ShiftPosition == KeyPosition.Down) {
          stateChanged = true;
          Instance.ShiftPosition = KeyPosition.Up;
          Instance.ShiftTransition = DateTime.Now;
        }
      }
      if (keyPressedEventArgs.CtrlKeyDown) {
        if (Instance.CtrlPosition == KeyPosition.Up) {
          stateChanged = true;
          Instance.CtrlPosition = KeyPosition.Down;
          Instance.CtrlTransition = DateTime.Now;
        }
      } else {
        if (Instance.CtrlPosition == KeyPosition.Down) {
          stateChanged = true;
          Instance.CtrlPosition = KeyPosition.Up;
          Instance.CtrlTransition = DateTime.Now;
        }
      }
      if (keyPressedEventArgs.AltKeyDown) {
        if (Instance.AltPosition == KeyPosition.Up) {
          stateChanged = true;
          Instance.AltPosition = KeyPosition.Down;
          Instance.AltTransition = DateTime.Now;
        }
      } else {
        if (Instance.AltPosition == KeyPosition.Down) {
          stateChanged = true;
          Instance.AltPosition = KeyPosition.Up;
          Instance.AltTransition = DateTime.Now;
        }
      }
      return stateChanged;
    }

    /// <summary>
    /// Checks only the lock key named by keyCode, reading its live held state through KeyIsDown, so
    /// the stored position follows press and release rather than the toggle. Any other keyCode
    /// returns false and changes nothing.
    /// </summary>
    private static bool CheckLockKeyStateChanged(int keyCode, int keyState) {
      bool stateChanged = false;
      if (keyCode == (int)Keys.NumLock) {
        if (KeyIsDown(Keys.NumLock)) {
          if (Instance.NumLockPosition == KeyPosition.Up) {
            stateChanged = true;
            Instance.NumLockPosition = KeyPosition.Down;
            Instance.NumLockTransition = DateTime.Now;
          }
        } else {
          if (Instance.NumLockPosition == KeyPosition.Down) {
            stateChanged = true;
            Instance.NumLockPosition = KeyPosition.Up;
            Instance.NumLockTransition = DateTime.Now;
          }
        }
      } else if (keyCode == (int)Keys.Capital) {
        if (KeyIsDown(Keys.Capital)) {
          if (Instance.CapsLockPosition == KeyPosition.Up) {
            stateChanged = true;
            Instance.CapsLockPosition = KeyPosition.Down;
            Instance.CapsLockTransition = DateTime.Now;
          }
        } else {
          if (Instance.CapsLockPosition == KeyPosition.Down) {
            stateChanged = true;
            Instance.CapsLockPosition = KeyPosition.Up;
            Instance.CapsLockTransition = DateTime.Now;
          }
        }
      } else if (keyCode == (int)Keys.Scroll) {
        if (KeyIsDown(Keys.Scroll)) {
          if (Instance.ScrollLockPosition == KeyPosition.Up) {
            stateChanged = true;
            Instance.ScrollLockPosition = KeyPosition.Down;
            Instance.ScrollLockTransition = DateTime.Now;
          }
        } else {
          if (Instance.ScrollLockPosition == KeyPosition.Down) {
            stateChanged = true;
            Instance.ScrollLockPosition = KeyPosition.Up;
            Instance.ScrollLockTransition = DateTime.Now;
          }
        }
      }
      return stateChanged;
    }
    /// <summary>
    /// Raises the event only when at least one handler is attached.
    /// </summary>
    private void OnModifierKeyStateChanged(ModifierKeyStateChangedEventArgs ea) {
      if (ModifierKeyStateChanged != null)
        ModifierKeyStateChanged(this, ea);
    }
    private void OnLockKeyStateChanged(LockKeyStateChangedEventArgs ea) {
      if (LockKeyStateChanged != null)
        LockKeyStateChanged(this, ea);
    }

    /// <summary>
    /// Must run before the first FireHandlersIfApplicable call. Otherwise transitions stay at
    /// DateTime.MinValue and positions at the enum's default value, so the first comparison is made
    /// against defaults instead of the real keyboard.
    /// </summary>
    public static void Initialize() {
      // One timestamp is shared so that all six transitions start out identical.
      DateTime now = DateTime.Now;

      Instance.ShiftTransition = now;
      Instance.CtrlTransition = now;
      Instance.AltTransition = now;
      Instance.NumLockTransition = now;
      Instance.CapsLockTransition = now;
      Instance.ScrollLockTransition = now;

      Instance.ShiftPosition = GetKeyPosition(Keys.Shift);
      Instance.CtrlPosition = GetKeyPosition(Keys.Control);
      Instance.AltPosition = GetKeyPosition(Keys.Alt);
      Instance.NumLockPosition = GetKeyPosition(Keys.NumLock);
      Instance.CapsLockPosition = GetKeyPosition(Keys.Capital);
      Instance.ScrollLockPosition = GetKeyPosition(Keys.Scroll);
    }

    /// <summary>
    /// Entry point for each reported keystroke. The modifier check runs first and its updates are
    /// stored before the lock check. Each event fires at most once per call, and both can fire for
    /// the same key.
    /// </summary>
    public static void FireHandlersIfApplicable(int keyCode, int keyState) {
      if (CheckModifierKeyStateChanged(keyCode, keyState)) {
        // The arguments carry only the key code and state; positions and times are read from
        // Instance whenever a handler asks for them.
        ModifierKeyStateChangedEventArgs ea = new ModifierKeyStateChangedEventArgs(keyCode, keyState);
        Instance.OnModifierKeyStateChanged(ea);
      }
      if (CheckLockKeyStateChanged(keyCode, keyState)) {
        LockKeyStateChangedEventArgs ea = new LockKeyStateChangedEventArgs(keyCode, keyState);
        Instance.OnLockKeyStateChanged(ea);
      }
    }

    /// <summary>
    /// Creates the shared instance on first access and returns the same object afterwards.
    /// </summary>
    public static KeyStateEventsManager Instance {
      get {
        if (_Instance == null)
          _Instance = new KeyStateEventsManager();
        return _Instance;
      }
    }

    /// <summary>
    /// Setters skip the assignment when the value is unchanged and raise nothing. Writing these
    /// directly therefore changes what later comparisons and event arguments see, without firing an
    /// event.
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
    /// Read and set the system toggle of each lock key, independent of the Position properties;
    /// setting sends a simulated keystroke only when the toggle has to flip.
    /// </summary>
    public bool NumLockEngaged {
      get { return KeyIsEngaged(Keys.NumLock); }
      set { ToggleKey(Keys.NumLock, value); }
    }
    public bool CapsLockEngaged {
      get { return KeyIsEngaged(Keys.Capital); }
      set { ToggleKey(Keys.Capital, value); }
    }
    public bool ScrollLockEngaged {
      get { return KeyIsEngaged(Keys.Scroll); }
      set { ToggleKey(Keys.Scroll, value); }
    }

    /// <summary>
    /// Raised by FireHandlersIfApplicable on the shared instance, so handlers must subscribe
    /// through Instance.
    /// </summary>
    public event EventHandler<ModifierKeyStateChangedEventArgs> ModifierKeyStateChanged;
    public event EventHandler<LockKeyStateChangedEventArgs> LockKeyStateChanged;
  }
}
