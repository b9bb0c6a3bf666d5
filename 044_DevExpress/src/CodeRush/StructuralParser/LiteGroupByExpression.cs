/*
 * Represents a query group-by node that holds three separate element lists, group, by and into,
 * each created on first use. Elements are appended through AddGroupElement, AddByElement and
 * AddIntoElement, which reach the lists through the public getters. Cloning, visiting and child
 * enumeration walk the lists in group, by, into order. ReadData reads the base data and then the
 * lists in exactly the order WriteData wrote them.
 */
using System;
using System.IO;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	internal class LiteGroupByExpression : LiteQueryExpressionBase, IGroupByExpression
	{
		IElementCollection _GroupList;
		IElementCollection _ByList;
		IElementCollection _IntoElements;

		public LiteGroupByExpression()
		{ }

		/// <summary>
		/// Each list is deep-cloned only when the source has it, and it is then reparented to this
		/// node. A list that is null in source stays null here, so cloning does not give an unused
		/// clause an empty collection.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteGroupByExpression))
				return;
			LiteGroupByExpression groupByCex = (LiteGroupByExpression)source;
			if (groupByCex._GroupList != null)
			{
				_GroupList = groupByCex._GroupList.DeepClone(options);
				if (_GroupList != null)
					SetParent(_GroupList);
			}
			if (groupByCex._ByList != null)
			{
				_ByList = groupByCex._ByList.DeepClone(options);
				if (_ByList != null)
					SetParent(_ByList);
			}
			if (groupByCex._IntoElements != null)
			{
				_IntoElements = groupByCex._IntoElements.DeepClone(options);
				if (_IntoElements != null)
					SetParent(_IntoElements);
			}
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_GroupList != null)
				LiteModelUtils.VisitNodeList(_GroupList, visitor);
			if (_ByList != null)
				LiteModelUtils.VisitNodeList(_ByList, visitor);
			if (_IntoElements != null)
				LiteModelUtils.VisitNodeList(_IntoElements, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_GroupList != null)
				foreach (IElement child in _GroupList)
					yield return child;
			if (_ByList != null)
				foreach (IElement child in _ByList)
					yield return child;
			if (_IntoElements != null)
				foreach (IElement child in _IntoElements)
					yield return child;
		}
		/// <summary>
		/// Null elements are dropped before the getter runs, so adding null never creates the list.
		/// </summary>
		public void AddGroupElement(LiteElement element)
		{
			if (element == null)
				return;
			LiteElementHelper.AddElement(this, GroupList, element);
		}
		public void AddByElement(LiteElement element)
		{
			if (element == null)
				return;
			LiteElementHelper.AddElement(this, ByList, element);
		}
		public void AddIntoElement(LiteElement element)
		{
			if (element == null)
				return;
			LiteElementHelper.AddElement(this, IntoElements, element);
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteGroupByExpression result = new LiteGroupByExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return null;
		}
		/// <summary>
		/// The lists are searched in group, by, into order, and only the first list that contains
		/// oldElement is changed. If no list contains it, nothing happens.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (LiteElementHelper.Contains(_GroupList, oldElement))
			{
				LiteElementHelper.Replace(_GroupList, oldElement, newElement);
				return;
			}
			else if (LiteElementHelper.Contains(_ByList, oldElement))
			{
				LiteElementHelper.Replace(_ByList, oldElement, newElement);
				return;
			}
			else if (LiteElementHelper.Contains(_IntoElements, oldElement))
				LiteElementHelper.Replace(_IntoElements, oldElement, newElement);
		}
		#region Serialization
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			ReadElements(ref _GroupList, reader, FirstSourceFile);
			ReadElements(ref _ByList, reader, FirstSourceFile);
			ReadElements(ref _IntoElements, reader, FirstSourceFile);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			Write(writer, _GroupList);
			Write(writer, _ByList);
			Write(writer, _IntoElements);
		}
		#endregion
		#region IGroupByExpression Members
		/// <summary>
		/// This getter allocates an empty LiteElementCollection on first access. Simply reading
		/// GroupList through the interface therefore makes the field non-null, and later clones and
		/// serialization carry an empty list rather than none.
		/// </summary>
		public IElementCollection GroupList
		{
			get
			{
				if (_GroupList == null)
					_GroupList = new LiteElementCollection();
				return _GroupList;
			}
		}
		/// <summary>
		/// Created lazily in the same way as GroupList, so reading it also allocates.
		/// </summary>
		public IElementCollection ByList
		{
			get
			{
				if (_ByList == null)
					_ByList = new LiteElementCollection();
				return _ByList;
			}
		}
		public IElementCollection IntoElements
		{
			get
			{
				if (_IntoElements == null)
					_IntoElements = new LiteElementCollection();
				return _IntoElements;
			}
		}
		#endregion
		#region Language Element Overrides
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.GroupByExpression; }
		}
		public override int ImageIndex
		{
			get { return 18; }
		}
		#endregion
	}
}
