using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The current instance (this in C#, Me in Visual Basic); the name is the keyword.</summary>
	[Serializable]
	public class ThisReferenceExpression : Expression, IThisReferenceExpression
	{
		public ThisReferenceExpression()
			: this("this")
		{
		}
		public ThisReferenceExpression(string name)
		{
			Name = name ?? string.Empty;
		}
		public ThisReferenceExpression(string name, SourceRange range)
			: this(name)
		{
			SetRange(range);
			NameRange = range;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ThisReferenceExpression; } }
	}
}
