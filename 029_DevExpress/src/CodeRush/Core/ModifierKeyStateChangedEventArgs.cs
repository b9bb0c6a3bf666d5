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
		public KeyPosition ShiftPosition {
			get { return KeyStateEventsManager.Instance.ShiftPosition; }
		}
		public KeyPosition CtrlPosition {
			get { return KeyStateEventsManager.Instance.CtrlPosition; }
		}
		public KeyPosition AltPosition {
			get { return KeyStateEventsManager.Instance.AltPosition; }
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
