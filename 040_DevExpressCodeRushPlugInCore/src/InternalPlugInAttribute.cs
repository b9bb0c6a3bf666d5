using System;

namespace DevExpress.CodeRush.PlugInCore
{
	/// <summary>
	/// Marks a plug-in class as one of the product's own (shipped with it, not a user's).
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class InternalPlugInAttribute : Attribute
	{
	}
}
