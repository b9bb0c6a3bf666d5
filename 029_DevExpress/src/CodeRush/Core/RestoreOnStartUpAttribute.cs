using System;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Whether a tool window left open is opened again when the IDE starts.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class RestoreOnStartUpAttribute : Attribute {
		readonly bool _Restore;
		public RestoreOnStartUpAttribute(bool restore) {
			_Restore = restore;
		}
		public bool Restore {
			get { return _Restore; }
		}
	}
}
