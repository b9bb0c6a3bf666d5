/*
 * Event argument for ModifierKeyStateChanged. Apart from the key code and state, every property
 * reads the shared KeyStateEventsManager live, so a handler that reads later sees whatever the
 * manager holds at that time.
 */
using System;

namespace DevExpress.CodeRush.Win32 {
  public class ModifierKeyStateChangedEventArgs : BaseKeyEventArgs {
    public ModifierKeyStateChangedEventArgs(Int32 keyCode, Int32 keyState) : base(keyCode, keyState){}

    public KeyPosition ShiftPosition { get { return KeyStateEventsManager.Instance.ShiftPosition; } }
    public KeyPosition CtrlPosition { get { return KeyStateEventsManager.Instance.CtrlPosition; } }
    public KeyPosition AltPosition { get { return KeyStateEventsManager.Instance.AltPosition; } }

    public DateTime ShiftTransition { get { return KeyStateEventsManager.Instance.ShiftTransition; } }
    public DateTime CtrlTransition { get { return KeyStateEventsManager.Instance.CtrlTransition; } }
    public DateTime AltTransition { get { return KeyStateEventsManager.Instance.AltTransition; } }
  }
}
