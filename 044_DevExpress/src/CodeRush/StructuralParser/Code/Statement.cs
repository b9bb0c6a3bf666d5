using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A statement of the full model. Its own parts (a condition, the returned value) are its
	/// detail nodes; the statements of its body, for statements that have one, are its child nodes.
	/// </summary>
	[Serializable]
	public abstract class Statement : CodeElement, IStatement
	{
		protected Statement()
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Statement; } }
	}
}
