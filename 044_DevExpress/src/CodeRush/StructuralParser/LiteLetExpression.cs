/*
 * Models a query "let" clause as a node with a single lazily created list of declaration elements.
 * AddDeclaration places each non-null element in that list through LiteElementHelper and makes
 * this node its parent. Cloning, visiting, enumeration, replacement and the binary read/write pair
 * all work on that one field, which stays null until a declaration is added, cloned or read.
 */
using System;
using System.Collections.Generic;
using System.IO;
namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Represents a "let" expression within the source tree.
	/// </summary>
	[Serializable]
	class LiteLetExpression : LiteQueryExpressionBase, ILetExpression
	{
		private LiteElementCollection _Declarations;

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteLetExpression))
				return;
			LiteLetExpression letExpression = (LiteLetExpression) source;
			// The field is read directly, since DeclarationList creates an empty list on the source
			// when it has none.
			if(letExpression._Declarations != null)
			{
				_Declarations = LiteModelUtils.CloneLiteElementCollection(letExpression._Declarations);
				// The clone helper's result is checked before parenting, so a null result leaves
				// the field null.
				if(_Declarations != null)
					this.SetParent(_Declarations);
			}
		}

		protected override void Accept(IElementVisitor visitor)
		{
			if(_Declarations != null)
				LiteModelUtils.VisitNodeList(_Declarations, visitor);
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{
			if(_Declarations != null)
			{
				foreach(IElement element in _Declarations)
					yield return element;
			}
		}

		public void AddDeclaration(LiteElement element)
		{
			if(element == null)
				return;
			// The list comes from DeclarationList, which creates it when the first declaration
			// arrives.
			LiteElementHelper.AddElement(this, DeclarationList, element);
			element.SetParent(this);
		}

		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteLetExpression clone = new LiteLetExpression();
			clone.CloneDataFrom(this, options);
			return clone;
		}

		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return null;
		}

		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// Only an element found in the declaration list is replaced; any other element leaves
			// the node unchanged.
			if(LiteElementHelper.Contains(_Declarations, oldElement))
				LiteElementHelper.Replace(_Declarations, oldElement, newElement);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			// ReadElements receives the field by ref so it can assign the collection read from the
			// stream.
			this.ReadElements(ref _Declarations, reader, this.FirstSourceFile);
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, this._Declarations);
		}

		private LiteElementCollection DeclarationList
		{
			get
			{
				if(_Declarations == null)
					_Declarations = new LiteElementCollection();
				return _Declarations;
			}
		}

		#region ILetExpression Members

		public IElementCollection Declarations
		{
			get
			{
				// An empty let returns a new collection on each call and does not store it, so
				// anything added to that collection does not become part of this node.
				if(_Declarations == null)
					return new LiteElementCollection();
				return _Declarations;
			}
		}

		#endregion

		#region IExpression Members

		/// <summary>
		/// Implements abstract IExpression.ElementType property
		/// </summary>
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.LetExpression; }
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
