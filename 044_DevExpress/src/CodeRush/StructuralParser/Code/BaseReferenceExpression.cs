using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The base class part of the current instance (base in C#, MyBase in Visual Basic).</summary>
	[Serializable]
	public class BaseReferenceExpression : Expression, IBaseReferenceExpression
	{
		public BaseReferenceExpression()
			: this("base")
		{
		}
		public BaseReferenceExpression(string name)
		{
			Name = name ?? string.Empty;
		}
		public BaseReferenceExpression(string name, SourceRange range)
			: this(name)
		{
			SetRange(range);
			NameRange = range;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.BaseReferenceExpression; } }
	}
}
