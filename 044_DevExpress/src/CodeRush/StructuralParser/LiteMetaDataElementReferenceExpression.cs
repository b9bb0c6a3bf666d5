/*
 * Represents a reference to an element by a bare name, with no qualifier, type arguments or
 * children. Visiting, child enumeration and ReplaceChild do nothing, cloning copies only the name
 * on top of the base data, and ReadData and WriteData only defer to the base. The explicit
 * interface members report fixed answers: not generic, no source, not modified, not a
 * multiplication operator and no qualifier, with the full signature equal to the name. A derived
 * class reuses this name handling and adds a qualifying source.
 */
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    [System.Serializable]
    class LiteMetaDataElementReferenceExpression : LiteMetaDataExpression, IElementReferenceExpression
    {

        /// <summary>
        /// May be null when the parameterless constructor is used and nothing assigns Name.
        /// </summary>
        private string _Name;
        public LiteMetaDataElementReferenceExpression()
        {
        }
        public LiteMetaDataElementReferenceExpression(string name)
        {
            _Name = name;
        }
        /// <summary>
        /// Empty because a bare name has no child elements to visit.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
        }
        protected override IEnumerable<IElement> GetAllChildren()
        {
        yield break;
        }
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            LiteMetaDataElementReferenceExpression newSource = source as LiteMetaDataElementReferenceExpression;
            if (newSource == null)
                return;
            // Strings are immutable, so sharing the reference with the source is enough.
            _Name = newSource._Name;
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteMetaDataElementReferenceExpression result = new LiteMetaDataElementReferenceExpression();
            result.CloneDataFrom(this, options);
            return result;
        }
        /// <summary>
        /// No-op: there are no children to replace.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
        }
        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            if (resolver == null)
                return null;
            return resolver.Resolve((IElementReferenceExpression)this);
        }
        /// <summary>
        /// Adds nothing to the base data.
        /// </summary>
        public override void WriteData(System.IO.BinaryWriter writer)
        {
            base.WriteData(writer);
        }
        /// <summary>
        /// Reads only what the base wrote, keeping the stream aligned with WriteData.
        /// </summary>
        public override void ReadData(System.IO.BinaryReader reader)
        {
            base.ReadData(reader);
        }

        public override int ImageIndex
        {
            get { return (int)ElementImageIndex.ElementReferenceExpression; }
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.ElementReferenceExpression; }
        }
        /// <summary>
        /// The setter allows renaming after construction; FullSignature follows the new value.
        /// </summary>
        public override string Name
        {
            get {
                return _Name;
            }
            set {
                _Name = value;
            }
        }

        #region IGenericExpression Members

        bool IGenericExpression.IsGeneric
        {
            get { return false; }
        }

        ITypeReferenceExpressionCollection IGenericExpression.TypeArguments
        {
            // A shared empty collection, returned instead of allocating one per call.
            get { return EmptyLiteElements.EmptyITypeReferenceExpressionCollection; }
        }

        int IGenericExpression.TypeArity
        {
            // Zero, consistent with IsGeneric returning false.
            get { return 0; }
        }

        #endregion

        #region IWithSource Members

        IExpression IWithSource.Source
        {
            // A bare reference has no source; the qualified subclass returns its own source
            // through its own implementation.
            get { return null; }
        }

        #endregion

        #region IElementReferenceExpression Members

        bool IElementReferenceExpression.IsModified
        {
            get { return false; }
        }

        #endregion

        #region IReferenceExpression Members

        string IReferenceExpression.FullSignature
        {
            // With no qualifier, the full signature is just the name, for example a reference
            // named Count reports Count.
            get { return _Name; }
        }

        bool IReferenceExpression.IsMulOperator
        {
            get { return false; }
        }

        IExpression IReferenceExpression.NameQualifier
        {
            get { return null; }
        }

        #endregion
    }
}
