/*
 * Represents a query from-clause node that owns a list of in-expressions and supports cloning,
 * visiting, child enumeration, child replacement and binary serialization. Expressions enter only
 * through AddInExpression, which goes through the private InExpressionsList getter and so creates
 * the collection on first use; a node with no in-expressions keeps the field null. Readers use
 * InExpressions, which returns a shared empty collection instead of allocating one. ReadData and
 * WriteData handle the base data first and then the list, so both must keep that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	internal class LiteFromExpression : LiteQueryExpressionBase, IFromExpression
	{
		LiteExpressionCollection _InExpressionsList;

		public LiteFromExpression()
		{ }

		/// <summary>
		/// Copies the base data even when source is another element type, but copies the list only
		/// when source is a from-expression that has one. The cloned list is reparented so that its
		/// items belong to this node and not to source.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteFromExpression))
				return;
			LiteFromExpression fromExpression = (LiteFromExpression)source;
			if (fromExpression._InExpressionsList != null)
			{
				_InExpressionsList = fromExpression._InExpressionsList.DeepClone(options) as LiteExpressionCollection;
				SetParent(_InExpressionsList);
			}
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_InExpressionsList != null)
				LiteModelUtils.VisitNodeList(_InExpressionsList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_InExpressionsList != null)
				foreach (IElement child in _InExpressionsList)
					yield return child;
		}
		/// <summary>
		/// Builds an empty node and then fills it through CloneDataFrom, so every copying rule
		/// lives in that one method.
		/// </summary>
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteFromExpression result = new LiteFromExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return null;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (LiteElementHelper.Contains(_InExpressionsList, oldElement))
				LiteElementHelper.Replace(_InExpressionsList, oldElement, newElement);
		}

		/// <summary>
		/// A null expression is ignored, so no empty list is created for it.
		/// </summary>
		public void AddInExpression(LiteExpression expression)
		{
			if (expression == null)
				return;
			LiteElementHelper.AddElement(this, InExpressionsList, expression);
		}
		#region Serialization
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			ReadElements(ref _InExpressionsList, reader, FirstSourceFile);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			Write(writer, _InExpressionsList);
		}
		#endregion
		private LiteExpressionCollection InExpressionsList
		{
			get
			{
				if (_InExpressionsList == null)
					_InExpressionsList = new LiteExpressionCollection();
				return _InExpressionsList;
			}
		}
		#region IFromExpression Members
		public IExpressionCollection InExpressions
		{
			get
			{
				if (_InExpressionsList == null)
					return EmptyLiteElements.EmptyIExpressionCollection;
				return _InExpressionsList;
			}
		}
		#endregion
		#region Language Element Overrides
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.FromExpression; }
		}
		public override int ImageIndex
		{
			get { return 18; }
		}
		#endregion
	}
}
