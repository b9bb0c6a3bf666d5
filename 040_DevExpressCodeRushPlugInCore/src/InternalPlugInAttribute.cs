using System;

namespace DevExpress.CodeRush.PlugInCore
{
	/// <summary>
	/// Marks a plug-in class as one of the program's own (internal) plug-ins.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class InternalPlugInAttribute : Attribute
	{
	}
}
