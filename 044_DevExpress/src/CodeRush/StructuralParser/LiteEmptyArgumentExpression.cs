/*
 * A leaf expression with no data of its own. Visiting, child enumeration and ReplaceChild do
 * nothing, and Resolve hands this element to the resolver or returns null when no resolver is
 * given.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.StructuralParser
{
	class LiteEmptyArgumentExpression : LiteExpression, IEmptyArgumentExpression
	{
		#region LiteExpression implementation

		protected override void Accept(IElementVisitor visitor)
		{
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{
			yield break;
		}

		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
		}

		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;

			return resolver.Resolve(this);
		}

		#endregion

		#region Public Properties

		public override int ImageIndex
		{
			get
			{
				return 18;
			}
		}

		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.EmptyArgumentExpression;
			}
		}
		
		#endregion
	}
}
