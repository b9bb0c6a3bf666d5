using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A C++ using declaration (using std::cout;): Expression is the name it brings in.</summary>
	[Serializable]
	public class UsingDeclaration : CodeElement
	{
		Expression _Expression;

		public override LanguageElementType ElementType { get { return LanguageElementType.UsingDeclaration; } }
		public Expression Expression
		{
			get { return _Expression; }
			set
			{
				if (_Expression != null)
					RemoveDetailNode(_Expression);
				_Expression = value;
				AddDetailNode(value);
			}
		}
	}
}
