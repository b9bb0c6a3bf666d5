using System;

namespace DevExpress.CodeRush.PlugInCore
{
	/// <summary>
	/// Names a plug-in class for display (its title).
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class PlugInNameAttribute : Attribute
	{
		public PlugInNameAttribute(string name)
		{
			Name = name;
		}
		public string Name { get; }
	}

	/// <summary>
	/// Describes a plug-in class for display.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class PlugInDescriptionAttribute : Attribute
	{
		public PlugInDescriptionAttribute(string description)
		{
			Description = description;
		}
		public string Description { get; }
	}
}
