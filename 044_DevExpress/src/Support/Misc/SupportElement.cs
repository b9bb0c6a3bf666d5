using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// An element that supports the code without being part of it: comments and preprocessor
	/// directives. Code that rewrites or compares a tree strips these first.
	/// </summary>
	[Serializable]
	public abstract class SupportElement : CodeElement
	{
	}
}
