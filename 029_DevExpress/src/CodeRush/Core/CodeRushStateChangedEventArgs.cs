/*
 * Reports a state change as public read-only fields for the old state, the new state and the
 * cause, set once by internal code.
 */
using System;

namespace DevExpress.CodeRush.Core {
	public class CodeRushStateChangedEventArgs : EventArgs {
		public readonly CodeRushState OldState;
		public readonly CodeRushState NewState;
		public readonly CodeRushStateCause Cause;

		internal CodeRushStateChangedEventArgs(CodeRushState oldState, CodeRushState newState, CodeRushStateCause cause) {
			OldState = oldState;
			NewState = newState;
			Cause = cause;
		}
	}
}
