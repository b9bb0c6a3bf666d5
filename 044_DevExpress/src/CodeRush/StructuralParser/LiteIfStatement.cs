/*
 * Models an if statement with an optional condition expression and a lazily created collection of
 * child statements. The condition is always stored through SetCondition, so its parent is set to
 * this statement, and children are added through ChildrenList with LiteElementHelper. Visiting,
 * child enumeration and serialization handle the condition before the children, and ReadData reads
 * them in the order WriteData writes them. The else branch is not held as a child; ElseStatement
 * finds it as the next sibling.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    [System.Serializable]
    class LiteIfStatement : LiteConditionalStatement, IIfStatement
    {
        private LiteExpression _Condition;
        private IElementCollection _ChildrenList;
        public LiteIfStatement()
            : base()
        {
        }
        public LiteIfStatement(LiteExpression condition)
        {
            SetCondition(condition);
        }
        protected override void Accept(IElementVisitor visitor)
        {
            if (_Condition != null)
                visitor.Visit(_Condition);
            if (_ChildrenList != null)
                LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
        }
        protected override IEnumerable<IElement> GetAllChildren()
        {
            // The condition comes first when present, so the first child is the condition only if
            // it is not null.
            if (_Condition != null)
                yield return _Condition;
            if (_ChildrenList != null)
                foreach (IElement item in _ChildrenList)
                    yield return item;
        }
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;

            base.CloneDataFrom(source, options);
            if (!(source is LiteIfStatement))
                return;

            var src = source as LiteIfStatement;
            if (src._Condition != null)
                SetCondition(src._Condition.Clone(options) as LiteExpression);
            if (src._ChildrenList != null)
            {
                _ChildrenList = src._ChildrenList.DeepClone(options);
                SetParent(_ChildrenList);
            }
        }
        public override void AddChild(LiteElement element)
        {
            if (element == null)
                return;
            LiteElementHelper.AddElement(this, ChildrenList, element);
        }
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // The condition is checked first; a replacement that is not a LiteExpression becomes
            // null through the cast and clears the condition.
            if (_Condition == oldElement)
                SetCondition(newElement as LiteExpression);
            else if (LiteElementHelper.Contains(_ChildrenList, oldElement))
                LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
        }

        public void SetCondition(LiteExpression condition)
        {
            // Passing null clears the condition without changing the old expression's parent.
            _Condition = condition;
            if (_Condition != null)
                _Condition.SetParent(this);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            var clone = new LiteIfStatement();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // The direct cast throws if the stored element is not a LiteExpression; the condition
            // is read before the children to match WriteData.
            SetCondition((LiteExpression)Read(reader, FirstSourceFile));
            ReadElements<IElementCollection>(ref _ChildrenList, reader, FirstSourceFile);
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _Condition);
            Write(writer, _ChildrenList);
        }

        #region Helpers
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
        public IExpression Condition
        {
            get { return _Condition; }
        }
        public IStatement ElseStatement
        {
            get
            {
                // Only the immediately following sibling is considered: an if followed by an
                // else-if returns that else-if, and any other next element, or none, gives null.
                IElement next = NextSibling;
                if (next is IElseStatement)
                    return (next as IElseStatement);
                if (next is IElseIfStatement)
                    return (next as IElseIfStatement);
                return null;
            }
        }
        public bool HasElseStatement
        {
            // Evaluates ElseStatement on each call, so the answer follows the current sibling
            // order.
            get { return ElseStatement != null; }
        }
        public override IElementCollection CodeChildren
        {
            get
            {
                if (_ChildrenList == null)
                    return EmptyLiteElements.EmptyIElementCollection;
                return _ChildrenList;
            }
        }
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.IfStatement; }
        }
        public override int ImageIndex
        {
            get { return 25; }
        }
    }
}
