using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A statement that is only its ';'.</summary>
	[Serializable]
	public class EmptyStatement : Statement
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.EmptyStatement; } }
	}
}
