/*
 * Marks a test method as ignored, with an optional reason. SetReason turns null into an empty
 * string for both the constructors and the setter.
 */
using System;

namespace DevExpress.CodeRush.Core {
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class IgnoreAttribute : Attribute {
		private string _Reason;
		public IgnoreAttribute() {
			SetReason(String.Empty);
		}
		public IgnoreAttribute(string reason) {
			SetReason(reason);
		}
		void SetReason(string value) {
			_Reason = value;
			if (_Reason == null)
				_Reason = String.Empty;
		}
		public string Reason {
			get { return _Reason; }
			set { SetReason(value); }
		}
	}
}
