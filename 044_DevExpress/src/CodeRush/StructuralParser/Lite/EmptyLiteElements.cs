using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The shared empty collections that lite elements hand out while a list of theirs is still
	/// unset, so that readers never get null and no list is allocated for an element without items.
	/// They are never written to.
	/// </summary>
	static partial class EmptyLiteElements
	{
		public static readonly IElementCollection EmptyIElementCollection = new IElementCollection();
		public static readonly IEnumerable<IElement> EmptyIEnumerable = new IElement[0];
		public static readonly IExpressionCollection EmptyIExpressionCollection = new LiteExpressionCollection();
		public static readonly IAttributeElementCollection EmptyIAttributeElementCollection = new LiteAttributeElementCollection();
		public static readonly IMemberElementCollection EmptyIMemberElementCollection = new LiteMemberElementCollection();
		public static readonly INamespaceElementCollection EmptyINamespaceElementCollection = new LiteNamespaceElementCollection();
		public static readonly IParameterElementCollection EmptyIParameterElementCollection = new LiteParameterElementCollection();
		public static readonly ITypeElementCollection EmptyITypeElementCollection = new LiteTypeElementCollection();
		public static readonly ITypeParameterConstraintCollection EmptyITypeParameterConstraintCollection = new LiteTypeParameterConstraintCollection();
		public static readonly ITypeReferenceExpressionCollection EmptyITypeReferenceExpressionCollection = new LiteTypeReferenceExpressionCollection();
		public static readonly IProjectElementCollection EmptyIProjectElementCollection = new LiteProjectElementCollection();
		public static readonly ISourceFileCollection EmptyISourceFileCollection = new LiteSourceFileCollection();
		public static readonly TextRangeCollection EmptyTextRangeCollection = new TextRangeCollection();
	}
}
