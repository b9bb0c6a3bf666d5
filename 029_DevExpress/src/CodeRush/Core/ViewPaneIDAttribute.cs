using System;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// The unique ID a view pane class is registered and found under.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public sealed class ViewPaneIDAttribute : Attribute {
		readonly string _ID;
		public ViewPaneIDAttribute(string id) {
			_ID = id;
		}
		public string ID {
			get { return _ID; }
		}
	}
}
