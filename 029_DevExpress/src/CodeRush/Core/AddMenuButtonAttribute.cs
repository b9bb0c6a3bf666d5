using System;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Whether a menu button opens the tool window; without the attribute the tool window's default holds.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class AddMenuButtonAttribute : Attribute {
		readonly bool _AddMenuButton;
		public AddMenuButtonAttribute(bool addMenuButton) {
			_AddMenuButton = addMenuButton;
		}
		public bool AddMenuButton {
			get { return _AddMenuButton; }
		}
	}
}
