/*
 * Event argument for LockKeyStateChanged that exposes the lock keys' positions, transition times
 * and toggle states. Each property reads or writes the shared KeyStateEventsManager instance at
 * the moment it is used, not at the moment the event fired.
 */
using System;

namespace DevExpress.CodeRush.Win32 {
  public class LockKeyStateChangedEventArgs : BaseKeyEventArgs {
    /// <summary>
    /// Internal, so only code in this assembly can create it.
    /// </summary>
    internal LockKeyStateChangedEventArgs(Int32 keyCode, Int32 keyState) : base(keyCode, keyState) {}

    public KeyPosition NumLockPosition { get { return KeyStateEventsManager.Instance.NumLockPosition; } }
    public KeyPosition CapsLockPosition { get { return KeyStateEventsManager.Instance.CapsLockPosition; } }
    public KeyPosition ScrollLockPosition { get { return KeyStateEventsManager.Instance.ScrollLockPosition; } }

    /// <summary>
    /// Return the time each lock key last changed position, as currently recorded by the manager.
    /// </summary>
    public DateTime NumLockTransiotion { get { return KeyStateEventsManager.Instance.NumLockTransition; } }
    public DateTime CapsLockTransiotion { get { return KeyStateEventsManager.Instance.CapsLockTransition; } }
    public DateTime ScrollLockTransiotion { get { return KeyStateEventsManager.Instance.ScrollLockTransition; } }

    /// <summary>
    /// Setting these flips the real lock key through the manager, so a handler can change the
    /// keyboard state as well as read it.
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
