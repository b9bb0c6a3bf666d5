using System;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// The title a tool window is shown and listed under; every tool window class carries one.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class TitleAttribute : Attribute {
		readonly string _Title;
		public TitleAttribute(string title) {
			_Title = title;
		}
		public string Title {
			get { return _Title; }
		}
	}
}
