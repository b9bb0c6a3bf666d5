using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A C++ access declaration in a class (Base::member;): the base member it makes visible
	/// with the access of the label it stands under.
	/// </summary>
	[Serializable]
	public class AccessDeclaration : CodeElement
	{
		public AccessDeclaration(TypeReferenceExpression member)
		{
			Member = member;
			AddDetailNode(member);
			if (member != null)
				Name = member.Name;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.AccessDeclaration; } }
		public TypeReferenceExpression Member { get; private set; }
		public MemberVisibility Visibility { get; set; }
	}
}
