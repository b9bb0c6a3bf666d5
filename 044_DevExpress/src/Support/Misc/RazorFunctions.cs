using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A Razor @functions { } block: the members declared in it are its detail nodes and belong to the page's class.</summary>
	[Serializable]
	public class RazorFunctions : AspCodeEmbedding
	{
		public RazorFunctions()
		{
			IsRazorEmbedding = true;
			IsFunctionsEmbedding = true;
		}
	}
}
