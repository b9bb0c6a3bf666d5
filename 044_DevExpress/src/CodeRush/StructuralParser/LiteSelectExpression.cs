/*
 * Models a select expression that holds a list of returned elements, created on the first
 * addition. AddReturnedElement and ReplaceChild maintain that list, Accept and GetAllChildren walk
 * it, and cloning deep-clones it and makes the copies children of the new node. Serialization
 * writes the list after the base data, and ReadData reads it back from the same position. Resolve
 * yields null, so resolution gives no target for this node.
 */
using System;
using System.IO;
using System.Collections.Generic;
namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	internal class LiteSelectExpression : LiteQueryExpressionBase, ISelectExpression, IQueryExpressionBase, IExpression, IElement
	{
		private IElementCollection _ReturnedElementList;
		public LiteSelectExpression()
		{
		}
		#region Helpers
		private IElementCollection ReturnedElementList
		{
			get
			{
				if (this._ReturnedElementList == null)
					this._ReturnedElementList = new LiteElementCollection();
				return this._ReturnedElementList;
			}
		}
		#endregion
		#region Public
		/// <summary>
		/// Null elements are ignored; all others go into the lazily created list through
		/// LiteElementHelper.AddElement, with this node as owner.
		/// </summary>
		public void AddReturnedElement(LiteElement element)
		{
			if (element == null)
				return;
			LiteElementHelper.AddElement(this, this.ReturnedElementList, element);
		}
		#endregion
		#region Overrides
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			// A source that is not a select expression still has its base data copied before this
			// return.
			if (!(source is LiteSelectExpression))
				return;
			LiteSelectExpression cast = (LiteSelectExpression)source;
			// Only a list that already exists on the source is cloned; the later null check
			// guards against DeepClone returning null.
			if (cast._ReturnedElementList != null)
			{
				this._ReturnedElementList = cast._ReturnedElementList.DeepClone(options);
				if (this._ReturnedElementList != null)
					SetParent(_ReturnedElementList);
			}
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_ReturnedElementList != null)
				LiteModelUtils.VisitNodeList(_ReturnedElementList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_ReturnedElementList != null)
				foreach (IElement element in _ReturnedElementList)
					yield return element;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteSelectExpression clone = new LiteSelectExpression();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return null;
		}
		/// <summary>
		/// Does nothing when the list is absent or does not contain oldElement.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (LiteElementHelper.Contains(this._ReturnedElementList, oldElement))
				LiteElementHelper.Replace(this._ReturnedElementList, oldElement, newElement);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			this.ReadElements(ref this._ReturnedElementList, reader, this.FirstSourceFile);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, (ISerializableCollection)this._ReturnedElementList);
		}
		#endregion
		#region Public Interfaces
		public IElementCollection ReturnedElements
		{
			get
			{
				// When no list exists, this returns a fresh empty collection that is not stored,
				// so adding to the result leaves this node unchanged; use AddReturnedElement
				// instead.
				return this._ReturnedElementList ?? new LiteElementCollection();
			}
		}
		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.SelectExpression;
			}
		}
		public override int ImageIndex
		{
			get
			{
				return 18;
			}
		}
		#endregion
	}
}
