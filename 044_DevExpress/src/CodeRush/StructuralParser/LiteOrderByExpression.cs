/*
 * Models a query "orderby" clause as a node holding a lazily created list of ordering expressions.
 * AddOrdering routes each non-null expression through LiteElementHelper.AddElement into that list.
 * The clone, visit, enumerate, replace and read/write members all operate on that single field,
 * which stays null until an ordering is added, cloned or read.
 */
using System;
using System.Collections.Generic;
using System.IO;
namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Represents a "OrderBy" within the source tree.
	/// </summary>
	[Serializable]
	class LiteOrderByExpression : LiteQueryExpressionBase, IOrderByExpression
	{
		private LiteExpressionCollection _OrderingList;

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			// A source of another element type contributes only its base data.
			if(!(source is LiteOrderByExpression))
				return;
			LiteOrderByExpression orderByExpression = (LiteOrderByExpression) source;
			if(orderByExpression._OrderingList != null)
			{
				// DeepClone copies the ordering expressions using the given options; the "as" cast
				// leaves the field null if the result is not a LiteExpressionCollection.
				this._OrderingList = orderByExpression._OrderingList.DeepClone(options) as LiteExpressionCollection;
				this.SetParent(_OrderingList);
			}
		}

		protected override void Accept(IElementVisitor visitor)
		{
			if(_OrderingList != null)
				LiteModelUtils.VisitNodeList(_OrderingList, visitor);
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{
			if(_OrderingList != null)
			{
				// Orderings are yielded in the list's own order, the same order Accept visits
				// them.
				foreach(IElement item in _OrderingList)
					yield return item;
			}
		}

		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteOrderByExpression clone = new LiteOrderByExpression();
			clone.CloneDataFrom(this, options);
			return clone;
		}

		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return null;
		}

		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// Only an element found in the ordering list is replaced; any other element is
			// ignored.
			if(LiteElementHelper.Contains(_OrderingList, oldElement))
				LiteElementHelper.Replace(_OrderingList, oldElement, newElement);
		}

		public void AddOrdering(LiteExpression ordering)
		{
			if(ordering == null)
				return;
			// OrderingList supplies the collection and creates it on the first ordering.
			LiteElementHelper.AddElement(this, OrderingList, ordering);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			// The field is passed by ref so the read collection can be assigned to it directly.
			this.ReadElements(ref _OrderingList, reader, this.FirstSourceFile);
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, this._OrderingList);
		}

		private LiteExpressionCollection OrderingList
		{
			get
			{
				if(_OrderingList == null)
					_OrderingList = new LiteExpressionCollection();
				return _OrderingList;
			}
		}

		#region IOrderByExpression Members

		public IExpressionCollection Orderings
		{
			get
			{
				// With no orderings, the shared empty collection is returned without allocating or
				// assigning the field.
				if(_OrderingList == null)
					return EmptyLiteElements.EmptyIExpressionCollection;
				return _OrderingList;
			}
		}

		#endregion

		#region IExpression Members

		/// <summary>
		/// Implements abstract IExpression.ElementType property
		/// </summary>
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.OrderByExpression; }
		}

		#endregion

		#region IElement Members

		public override int ImageIndex
		{
			// All four clause types shown here report the same QueryExpression image.
			get { return (int)ElementImageIndex.QueryExpression; }
		}

		#endregion
	}
}
