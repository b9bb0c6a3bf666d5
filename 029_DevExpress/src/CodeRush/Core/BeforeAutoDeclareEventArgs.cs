/*
 * Holds a suggested name and a cancel flag, both writable by handlers so they can rename or
 * cancel; the one-argument constructor starts with Cancel false.
 */
using System;

namespace DevExpress.CodeRush.Core {
	public class BeforeAutoDeclareEventArgs {
		private String _SuggestedName;
		private bool _Cancel;
		public BeforeAutoDeclareEventArgs(String suggestedName)
			: this(suggestedName, false) { }

		public BeforeAutoDeclareEventArgs(String suggestedName, bool cancel) {
			_SuggestedName = suggestedName;
			_Cancel = cancel;
		}
		public String SuggestedName {
			get {
				return _SuggestedName;
			}
			set {
				_SuggestedName = value;
			}
		}
		public bool Cancel {
			get {
				return _Cancel;
			}
			set {
				_Cancel = value;
			}
		}
	}
}
