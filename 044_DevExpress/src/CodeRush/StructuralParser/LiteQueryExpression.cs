/*
 * Models a query expression node in the lightweight syntax tree; it owns a lazily created list of
 * child elements plus a single translation expression. Children come in through AddChild or
 * ReplaceChild, and the translation is set through SetTranslation, which makes it a child of this
 * node. Cloning copies the base data, deep-clones the list and clones the translation. Binary
 * serialization writes the translation before the child list, so ReadData must read them in that
 * same order. Visiting and child enumeration walk only the list.
 */
using DevExpress.CodeRush.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	internal class LiteQueryExpression : LiteQueryExpressionBase, IQueryExpression, IQueryExpressionBase, IExpression, IElement
	{
		private IElementCollection _ChildrenList;
		private LiteExpression _Translation;
		public LiteQueryExpression()
		{
		}
		#region Helpers
		/// <summary>
		/// Creates the list on first access, so only paths that add elements use it; read paths
		/// check the field instead to avoid allocating.
		/// </summary>
		private IElementCollection ChildrenList
		{
			get
			{
				if (_ChildrenList == null)
					_ChildrenList = new IElementCollection();
				return _ChildrenList;
			}
		}
		#endregion
		/// <summary>
		/// Null clears the translation with no further work; any other value is made a child of
		/// this node.
		/// </summary>
		protected void SetTranslation(LiteExpression expression)
		{
			this._Translation = expression;
			if (_Translation == null)
				return;
			_Translation.SetParent(this);
		}
		#region Overrides
		protected override void Accept(IElementVisitor visitor)
		{
			if (_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_ChildrenList != null)
				foreach (IElement element in _ChildrenList)
					yield return element;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			// Base data has already been copied at this point, so a source of another type yields
			// a partial clone rather than none.
			if (!(source is LiteQueryExpression))
				return;
			LiteQueryExpression cast = (LiteQueryExpression)source;
			if (cast._ChildrenList != null)
			{
				_ChildrenList = cast._ChildrenList.DeepClone(options);
				SetParent(_ChildrenList);
			}
			if(cast._Translation != null)
				SetTranslation(cast._Translation.Clone(options) as LiteExpression);
		}
		/// <summary>
		/// The child list is searched first; the translation is replaced only when oldElement is
		/// not in that list.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (LiteElementHelper.Contains(_ChildrenList, oldElement))
			{
				LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
				return;
			}
			if(this._Translation == oldElement)
				SetTranslation(newElement as LiteExpression);
		}
		public override void AddChild(LiteElement element)
		{
			if (element == null)
				return;
			LiteElementHelper.AddElement(this, ChildrenList, element);
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver.Resolve((IQueryExpression)this);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteQueryExpression clone = new LiteQueryExpression();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override string ToString()
		{
			return "QueryExpression";
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetTranslation((LiteExpression)LiteElement.Read(reader, this.FirstSourceFile));
			this.ReadElements(ref this._ChildrenList, reader, this.FirstSourceFile);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, (LiteElement)this._Translation);
			LiteElement.Write(writer, (ISerializableCollection)this._ChildrenList);
		}
		#endregion
		#region Public Interfaces
		public override IElementCollection CodeChildren
		{
			get
			{
				// Returns a shared empty collection when no list exists, so reading the children
				// never allocates one.
				return (IElementCollection)(_ChildrenList == null ? (IEnumerable<IElement>)EmptyLiteElements.EmptyIElementCollection : this._ChildrenList);
			}
		}
		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.QueryExpression;
			}
		}
		public override int ImageIndex
		{
			get
			{
				return 18;
			}
		}
		public IExpression Translation
		{
			get
			{
				return this._Translation;
			}
			set
			{
				// A value that is not a LiteExpression becomes null and clears the translation.
				SetTranslation(value as LiteExpression);
			}
		}
		#endregion
	}
}
