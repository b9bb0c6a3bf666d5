/*
 * Extends the join clause with a lazily created list of "into" elements that comes after
 * everything the base join holds. Each override runs the base join logic first and then handles
 * the into list, except ReplaceChild, which searches the into list first and falls back to the
 * base. Serialization appends the into list after the base fields, so ReadData and WriteData must
 * keep it in that trailing position.
 */
using System;
using System.Collections.Generic;
using System.IO;
namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Represents a "join ... in ... on ... equals ... into ... " expression within the source tree.
	/// </summary>
	[Serializable]
	class LiteJoinIntoExpression : LiteJoinExpression, IJoinIntoExpression
	{
		private LiteElementCollection _IntoElements;

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			// A plain LiteJoinExpression source leaves the into list null.
			if(!(source is LiteJoinIntoExpression))
				return;
			LiteJoinIntoExpression intoExpression = (LiteJoinIntoExpression) source;
			if(intoExpression._IntoElements != null)
			{
				this._IntoElements = LiteModelUtils.CloneLiteElementCollection(intoExpression._IntoElements);
				this.SetParent(_IntoElements);
			}
		}

		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if(_IntoElements != null)
				LiteModelUtils.VisitNodeList(_IntoElements, visitor);
		}

		/// <summary>
		/// Gives the iterator below an ordinary method through which it reaches the base children.
		/// </summary>
		IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{
			// Base children come first, in the order in expression, equals list, join list,
			// followed by the into elements.
			foreach(IElement element in GetBaseAllChildren())
				yield return element;
			if(_IntoElements != null)
			{
				foreach(IElement element in _IntoElements)
					yield return element;
			}
		}

		public void AddIntoElement(LiteElement element)
		{
			if(element == null)
				return;
			// IntoElementsList allocates the collection on the first add.
			IntoElementsList.Add(element);
			element.SetParent(this);
		}

		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteJoinIntoExpression clone = new LiteJoinIntoExpression();
			clone.CloneDataFrom(this, options);
			return clone;
		}

		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return null;
		}

		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// An old element found in the into list is replaced there, and the base lists are not
			// searched.
			if(LiteElementHelper.Contains(_IntoElements, oldElement))
			{
				LiteElementHelper.Replace(_IntoElements, oldElement, newElement);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			// Read after all base fields, matching WriteData, which writes the into list last.
			this.ReadElements(ref _IntoElements, reader, this.FirstSourceFile);
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, this._IntoElements);
		}

		private LiteElementCollection IntoElementsList
		{
			get
			{
				if(_IntoElements == null)
					_IntoElements = new LiteElementCollection();
				return _IntoElements;
			}
		}

		#region IExpression Members

		/// <summary>
		/// Implements abstract IExpression.ElementType property
		/// </summary>
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.JoinIntoExpression; }
		}

		#endregion

		#region IJoinIntoExpression Members

		public IElementCollection IntoElements
		{
			get
			{
				// Returns the shared empty collection when nothing was added, without allocating.
				if(_IntoElements == null)
					return EmptyLiteElements.EmptyIElementCollection;
				return _IntoElements;
			}
		}

		#endregion

		#region IElement Members

		public override int ImageIndex
		{
			get { return (int)ElementImageIndex.QueryExpression; }
		}

		#endregion
	}
}
