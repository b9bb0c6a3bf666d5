/*
 * Event data holding only a Handled flag, which handlers can set and the raiser can read back.
 */
using System;

namespace DevExpress.CodeRush.Core {
	public class CheckSharingAuthorizationEventArgs : EventArgs {
		public bool Handled { get; set; }
	}
}
