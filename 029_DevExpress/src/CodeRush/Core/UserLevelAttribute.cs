using System;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// The user level an options page is meant for; OptionsPageType reads it from the page's class.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public sealed class UserLevelAttribute : Attribute {
		readonly UserLevel _Level;
		public UserLevelAttribute(UserLevel level) {
			_Level = level;
		}
		public UserLevel Level {
			get { return _Level; }
		}
	}
}
