/*
 * Models a statement that calls a method. It holds a source expression for the call target and an
 * optional list of argument expressions. Visiting, child enumeration, cloning and binary
 * serialization all handle the source first and the arguments after it, and ReadData must mirror
 * WriteData in that order. The argument list is created only when AddArgument is first called;
 * until then readers get a shared empty collection. Name and the generic information are derived
 * from the source rather than stored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    #region LiteMethodCallStatement
    [Serializable]
    class LiteMethodCallStatement : LiteStatement, IMethodCallStatement
    {
        private LiteExpression _Source;
        private LiteExpressionCollection _ArgumentsList;

        public LiteMethodCallStatement() { }
        public LiteMethodCallStatement(LiteExpression source)
        {
            SetSource(source);
        }
        protected override void Accept(IElementVisitor visitor)
        {
            if (_Source != null)
                visitor.Visit(_Source);
            if (_ArgumentsList != null)
                LiteModelUtils.VisitNodeList(_ArgumentsList, visitor);
        }
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_Source != null)
                yield return _Source;
            if (_ArgumentsList != null)
                foreach (IElement child in _ArgumentsList)
                    yield return child;
        }
        protected void SetSource(LiteExpression source)
        {
            _Source = source;
            if (_Source == null)
                return;
            _Source.SetParent(this);
        }
        /// <summary>
        /// The cloned source goes through SetSource so it gets this statement as parent. The
        /// argument list is deep-cloned as a whole, so the copy never shares argument nodes with
        /// the original.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteMethodCallStatement))
                return;
            LiteMethodCallStatement src = (LiteMethodCallStatement)source;

            if (src._Source != null)
                SetSource(src._Source.Clone(options) as LiteExpression);
            if (src._ArgumentsList != null)
            {
                _ArgumentsList = src._ArgumentsList.DeepClone(options) as LiteExpressionCollection;
                SetParent(_ArgumentsList);
            }
        }
        /// <summary>
        /// Only the source or an argument held in the list is replaced. An element that is neither
        /// leaves the statement unchanged, since the base implementation is not called.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (_Source == oldElement)
                SetSource(newElement as LiteExpression);
            else if (LiteElementHelper.Contains(_ArgumentsList, oldElement))
                LiteElementHelper.Replace(_ArgumentsList, oldElement, newElement);
        }
        /// <summary>
        /// Null arguments are ignored; the first real argument makes ArgumentsList allocate the
        /// collection.
        /// </summary>
        public void AddArgument(LiteExpression argument)
        {
            if (argument == null)
                return;
            LiteElementHelper.AddElement(this, ArgumentsList, argument);
        }
        public void RemoveArgument(LiteExpression argument)
        {
            LiteElementHelper.RemoveElement(_ArgumentsList, argument);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteMethodCallStatement result = new LiteMethodCallStatement();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            SetSource((LiteExpression)Read(reader, FirstSourceFile));
            ReadElements<LiteExpressionCollection>(ref _ArgumentsList, reader, FirstSourceFile);
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _Source);
            Write(writer, _ArgumentsList);
        }
        /// <summary>
        /// Allocates the list on demand for writers only; Arguments reads the field directly, so
        /// querying a call with no arguments never allocates.
        /// </summary>
        private LiteExpressionCollection ArgumentsList
        {
            get
            {
                if (_ArgumentsList == null)
                    _ArgumentsList = new LiteExpressionCollection();
                return _ArgumentsList;
            }
        }
        public override LanguageElementType ElementType { get { return LanguageElementType.MethodCallStatement; } }
        public override int ImageIndex { get { return (int)ElementImageIndex.IntellisenseEnumerationMemberMethod; } }
        /// <summary>
        /// Reports the source's name: a source named Foo gives Foo, and no source gives an empty
        /// string. Assignments are ignored.
        /// </summary>
        public override string Name
        {
            get { return Source != null ? Source.Name : String.Empty; }
            set { }
        }
        #region IMethodCallStatement Members
        public IExpression Source { get { return _Source; } }
        /// <summary>
        /// True only when the source is a LiteGenericExpression with at least one type argument,
        /// because TypeArguments otherwise returns an empty collection.
        /// </summary>
        public bool IsGeneric { get { return TypeArguments != null && TypeArguments.Count > 0; } }

        public ITypeReferenceExpressionCollection TypeArguments
        {
            get
            {
                // The is test is false for null, so this also covers the case with no source.
                if (Source != null && Source is LiteGenericExpression)
                    return ((LiteGenericExpression)Source).TypeArguments;
                return EmptyLiteElements.EmptyITypeReferenceExpressionCollection;
            }
        }
        public int TypeArity { get { return 0; } }
        #endregion
        #region IWithArguments Members

        public IExpressionCollection Arguments
        {
            get
            {
                if (_ArgumentsList == null)
                    return EmptyLiteElements.EmptyIExpressionCollection;
                return _ArgumentsList;
            }
        }

        /// <summary>
        /// Explicit IWithArguments member that forwards to Arguments, so both views return the same
        /// collection or the same empty placeholder.
        /// </summary>
        IExpressionCollection IWithArguments.Args
        {
            get
            {
                return Arguments;
            }
        }
        #endregion
    }
    #endregion
}
