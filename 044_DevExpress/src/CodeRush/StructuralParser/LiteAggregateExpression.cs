/*
 * Represents an aggregate query expression as a node of the lite source tree. On top of the
 * from-expression data of its base class, it keeps two child lists: query operators and into
 * elements. Both lists start null and are created on the first add through private lazy getters,
 * while the public getters hand out shared empty collections instead, so reading never allocates.
 * Cloning, visiting, child enumeration and binary reading and writing each handle the base data
 * first, then the operator list, then the into list. ReadData must consume the lists in the same
 * order WriteData emits them.
 */
using System;
using System.Collections.Generic;
using System.IO;
namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    class LiteAggregateExpression : LiteFromExpression, IAggregateExpression
    {
        /// <summary>
        /// Null until the first AddQueryOperator, so any code touching the field directly must
        /// allow for null; the into list follows the same rule.
        /// </summary>
        LiteExpressionCollection _QueryOperatorsList;
        IElementCollection _IntoElementsList;
        public LiteAggregateExpression()
        {
        }
        /// <summary>
        /// Copies base data, then deep-clones each non-null list and attaches it to this element
        /// through SetParent, so the copy does not share child nodes with the source. A source of
        /// another type gets only the base data copied.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteAggregateExpression))
                return;
            LiteAggregateExpression sourceExp = (LiteAggregateExpression)source;
            if (sourceExp._QueryOperatorsList != null)
            {
                _QueryOperatorsList = sourceExp._QueryOperatorsList.DeepClone(options) as LiteExpressionCollection;
                SetParent(_QueryOperatorsList);
            }
            if (sourceExp._IntoElementsList != null)
            {
                _IntoElementsList = sourceExp._IntoElementsList.DeepClone(options);
                SetParent(_IntoElementsList);
            }
        }

        /// <summary>
        /// Visits the base part first, then every operator, then every into element; a list that
        /// was never created is skipped.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
            base.Accept(visitor);
            if (_QueryOperatorsList != null)
                LiteModelUtils.VisitNodeList(_QueryOperatorsList, visitor);
            if (_IntoElementsList != null)
                LiteModelUtils.VisitNodeList(_IntoElementsList, visitor);
        }
        /// <summary>
        /// Calling a base member directly inside an iterator body gives unverifiable code in C#, so
        /// GetAllChildren reaches the base enumeration through this ordinary method.
        /// </summary>
        private IEnumerable<IElement> GetBaseAllChildren()
        {
            return base.GetAllChildren();
        }
        /// <summary>
        /// Yields children lazily in the same order Accept visits them: base children, then
        /// operators, then into elements.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren()
        {
            foreach (IElement child in GetBaseAllChildren())
                yield return child;
            if (_QueryOperatorsList != null)
                foreach (IElement node in _QueryOperatorsList)
                    yield return node;
            if (_IntoElementsList != null)
                foreach (IElement node in _IntoElementsList)
                    yield return node;
        }
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteAggregateExpression result = new LiteAggregateExpression();
            result.CloneDataFrom(this, options);
            return result;
        }
        /// <summary>
        /// Always returns null, whatever resolver is passed.
        /// </summary>
        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            return null;
        }
        /// <summary>
        /// Looks in the operator list first, then the into list, and hands anything found in
        /// neither to the base class, so only the first list holding oldElement is changed.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (LiteElementHelper.Contains(_QueryOperatorsList, oldElement))
                LiteElementHelper.Replace(_QueryOperatorsList, oldElement, newElement);
            else if (LiteElementHelper.Contains(_IntoElementsList, oldElement))
                LiteElementHelper.Replace(_IntoElementsList, oldElement, newElement);
            else
                base.ReplaceChild(oldElement, newElement);
        }

        /// <summary>
        /// A null expression is ignored; the private getter creates the list on first use, and
        /// AddElement receives this element as the owner.
        /// </summary>
        public void AddQueryOperator(LiteExpression expression)
        {
            if (expression == null)
                return;
            LiteElementHelper.AddElement(this, QueryOperatorsList, expression);
        }
        public void AddQueryOperators(LiteExpressionCollection expressions)
        {
            if (expressions == null)
                return;
            foreach (LiteExpression expression in expressions)
                AddQueryOperator(expression);
        }
        public void AddQueryOperators(LiteExpression[] expressions)
        {
            if (expressions == null)
                return;
            foreach (LiteExpression expression in expressions)
                AddQueryOperator(expression);
        }
        public void AddIntoElement(LiteElement element)
        {
            if (element == null)
                return;
            LiteElementHelper.AddElement(this, IntoElementsList, element);
        }
        /// <summary>
        /// Each item is cast with as, so an element that is not a LiteElement becomes null and is
        /// then dropped by AddIntoElement.
        /// </summary>
        public void AddIntoElements(IElementCollection elements)
        {
            if (elements == null)
                return;
            foreach (IElement element in elements)
                AddIntoElement(element as LiteElement);
        }
        /// <summary>
        /// Reads base data, then the operator list, then the into list, mirroring WriteData;
        /// changing the order in one method but not the other misreads the stream.
        /// </summary>
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            ReadElements(ref _QueryOperatorsList, reader, FirstSourceFile);
            ReadElements(ref _IntoElementsList, reader, FirstSourceFile);
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            LiteElement.Write(writer, _QueryOperatorsList);
            LiteElement.Write(writer, _IntoElementsList);
        }
        private LiteExpressionCollection QueryOperatorsList
        {
            get
            {
                if (_QueryOperatorsList == null)
                    _QueryOperatorsList = new LiteExpressionCollection();
                return _QueryOperatorsList;

            }
        }
        private IElementCollection IntoElementsList
        {
            get
            {
                if (_IntoElementsList == null)
                    _IntoElementsList = new IElementCollection();
                return _IntoElementsList;
            }
        }
        #region Properties
        /// <summary>
        /// A null list yields the shared empty collection, so callers can enumerate without a null
        /// check while the field stays null.
        /// </summary>
        public IExpressionCollection QueryOperators
        {
            get
            {
                if (_QueryOperatorsList == null)
                    return EmptyLiteElements.EmptyIExpressionCollection;
                return _QueryOperatorsList;
            }
        }
        public IElementCollection IntoElements
        {
            get
            {
                if (_IntoElementsList == null)
                    return EmptyLiteElements.EmptyIElementCollection;
                return _IntoElementsList;
            }
        }
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.AggregateExpression; }
        }
        public override int ImageIndex
        {
            get { return 18; }
        }
        #endregion
    }
}
