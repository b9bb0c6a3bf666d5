using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The markup between two server code blocks of a page (<c>%&gt; text &lt;%</c>) where it
	/// stands among the statements of the code they split: a comment-like element whose Name is
	/// that text.
	/// </summary>
	[Serializable]
	public class FictiveAspComment : Comment
	{
	}
}
