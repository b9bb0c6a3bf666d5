using System;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Marks an options page whose settings can also be changed from the quick settings; the mark
	/// passes to the page's subclasses.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public sealed class QuickSettingsSupportedAttribute : Attribute {
	}
}
