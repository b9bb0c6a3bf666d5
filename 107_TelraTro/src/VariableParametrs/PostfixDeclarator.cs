/*
 * Holds one postfix part of a declarator: type kind, range, const/volatile/managed flags, array
 * rank and expressions, based target and GC reference kind. The flags start false, MemberType
 * starts as None, ArrayRank as 1, and ArrayCollection as an empty collection.
 */
namespace TelraTro.VariableParametrs {
	using DevExpress.CodeRush.StructuralParser;

	public class PostfixDeclarator {
		public TypeReferenceType  TypeValue;
		public SourceRange   RangeValue;
		public bool IsConst;
		public bool IsVolatile;
		public bool IsManaged;
		public CppDeclaratorType MemberType;
		public int ArrayRank = 1;
		public bool IsNullArray;
		public ExpressionCollection ArrayCollection;
		public TypeReferenceExpression BasedTarget;
		public GCReferenceType GCType;

		public PostfixDeclarator()
		{
			IsConst    = false;
			IsVolatile = false;
			IsManaged = false;
			MemberType = CppDeclaratorType.None;
			TypeValue = default(TypeReferenceType);
			IsNullArray = false;
			ArrayCollection = new ExpressionCollection();
		}
	}
}
