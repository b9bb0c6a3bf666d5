using System;

namespace Refactor_AnonymousTypes
{
	/// <summary>
	/// Names the embedded icon (a resource of the refactoring core) that the plug-in shows for its
	/// providers.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class IconFileAttribute : Attribute
	{
		public IconFileAttribute(string fileName)
		{
			FileName = fileName;
		}

		public string FileName { get; }
	}
}
