using DevExpress.CodeRush.Win32;
using System;

namespace DevExpress.CodeRush.Core {
	public class ModifierKeyStateChangedEventArgs : BaseKeyEventArgs {
		internal ModifierKeyStateChangedEventArgs(int keyCode, int keyState)
			: base(keyCode, keyState) {
		}

		/// <summary>
		/// Values are read live from the shared KeyStateEventsManager on each access; unlike the
		/// lock-key arguments, nothing here can be set.
		/// </summary>
		/// <summary>
		/// The manager's positions are the Win32 enum, whose values run in the other order, so the
		/// position is mapped by name.
		/// </summary>
		static KeyPosition ToKeyPosition(DevExpress.CodeRush.Win32.KeyPosition position) {
			return position == DevExpress.CodeRush.Win32.KeyPosition.Down ? KeyPosition.Down : KeyPosition.Up;
		}
		public KeyPosition ShiftPosition {
			get { return ToKeyPosition(KeyStateEventsManager.Instance.ShiftPosition); }
		}
		public KeyPosition CtrlPosition {
			get { return ToKeyPosition(KeyStateEventsManager.Instance.CtrlPosition); }
		}
		public KeyPosition AltPosition {
			get { return ToKeyPosition(KeyStateEventsManager.Instance.AltPosition); }
		}
		
		public DateTime ShiftTransition {
			get { return KeyStateEventsManager.Instance.ShiftTransition; }
		}
		public DateTime CtrlTransition {
			get { return KeyStateEventsManager.Instance.CtrlTransition; }
		}
		public DateTime AltTransition {
			get { return KeyStateEventsManager.Instance.AltTransition; }
		}

	}
}
