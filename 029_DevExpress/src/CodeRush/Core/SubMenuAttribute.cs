using System;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// The submenu a tool window's menu button is placed in; empty for the main menu.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class SubMenuAttribute : Attribute {
		readonly string _Name;
		public SubMenuAttribute(string name) {
			_Name = name ?? string.Empty;
		}
		public string Name {
			get { return _Name; }
		}
	}
}
