/*
 * An object collection initializer keeps all data and behavior of the object initializer
 * expression it derives from, changing only its element type and the type Clone creates.
 */
using DevExpress.CodeRush.Common;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser
{
	class LiteObjectCollectionInitializer : LiteObjectInitializerExpression
	{
		public LiteObjectCollectionInitializer()
		{

		}

		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.ObjectCollectionInitializer;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteObjectCollectionInitializer literal = new LiteObjectCollectionInitializer();
			literal.CloneDataFrom(this, options);
			return literal;
		}
	}
}
