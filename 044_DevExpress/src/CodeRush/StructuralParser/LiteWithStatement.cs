/*
 * A with statement is modelled as a node holding a target expression and a lazily created list of
 * child elements. The expression is set through SetExpression, which makes this statement its
 * parent, and children arrive through AddChild using the ChildrenList property. Visiting and
 * enumeration both yield the expression first and then the children. Serialization writes the base
 * data, then the expression, then the child list, and ReadData restores them in the same order.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal class LiteWithStatement : LiteStatement, IWithStatement {
		LiteExpression _Expression;
		IElementCollection _ChildrenList;
		public LiteWithStatement() {
		}
		public LiteWithStatement(LiteExpression expression) {
			SetExpression(expression);
		}
		protected override void Accept(IElementVisitor visitor) {
			if (_Expression != null)
				visitor.Visit(_Expression);
			if (_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_Expression != null)
				yield return _Expression;
			if (_ChildrenList != null)
				foreach (IElement child in _ChildrenList)
					yield return child;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteWithStatement))
				return;
			LiteWithStatement sourceStatement = (LiteWithStatement)source;
			if (sourceStatement._Expression != null)
				SetExpression(sourceStatement._Expression.Clone(options) as LiteExpression);
			if (sourceStatement._ChildrenList != null) {
				_ChildrenList = sourceStatement._ChildrenList.DeepClone(options);
				// SetParent receives the cloned list so that its elements are attached to this
				// statement instead of the source.
				SetParent(_ChildrenList);
			}
		}
		public override void AddChild(LiteElement element) {
			if (element == null)
				return;
			LiteElementHelper.AddElement(this, ChildrenList, element);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// Replacing the expression returns early, so the child list is searched only when the
			// expression was not the old element.
			if (_Expression == oldElement) {
				SetExpression(newElement as LiteExpression);
				return;
			}
			if (LiteElementHelper.Contains(_ChildrenList, oldElement))
				LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
		}
		public void SetExpression(LiteExpression expression) {
			_Expression = expression;
			if (_Expression != null)
				_Expression.SetParent(this);
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteWithStatement clone = new LiteWithStatement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
			// The expression must be read before the children to match the order used by
			// WriteData.
			SetExpression((LiteExpression)LiteElement.Read(reader, FirstSourceFile));
			ReadElements(ref _ChildrenList, reader, FirstSourceFile);
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
			LiteElement.Write(writer, _Expression);
			LiteElement.Write(writer, _ChildrenList);
		}
		IElementCollection ChildrenList {
			get {
				// The list is created on first use, so a statement without children allocates
				// nothing.
				if (_ChildrenList == null)
					_ChildrenList = new IElementCollection();
				return _ChildrenList;
			}
		}
		public override IElementCollection CodeChildren {
			get {
				// With no list, callers receive a shared empty collection, and no list is
				// allocated.
				if (_ChildrenList == null)
					return EmptyLiteElements.EmptyIElementCollection;
				return _ChildrenList;
			}
		}
		public IExpression Expression { get { return _Expression; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.With; } }
		public override int ImageIndex { get { return 58; } }
	}
}
