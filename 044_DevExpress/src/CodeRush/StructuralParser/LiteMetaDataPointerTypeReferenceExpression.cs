/*
 * Represents a pointer type reference that wraps one base type reference. The base type is its
 * only child: visiting, enumeration, replacement, cloning and serialization all act on that single
 * slot, and each assignment goes through SetBaseType. Cloning deep-copies the base type when one
 * exists, and serialization appends the base type after the inherited data. IsPointerType and
 * TypeReferenceType always report a pointer.
 */
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
    [System.Serializable]
    class LiteMetaDataPointerTypeReferenceExpression : LiteMetaDataTypeReferenceExpression
    {
        /// <summary>
        /// Typed as the interface, so it can hold type references that are not LiteMetaDataElement
        /// instances.
        /// </summary>
        private ITypeReferenceExpression _BaseType;
        public LiteMetaDataPointerTypeReferenceExpression()
        {
        }
        /// <summary>
        /// For example, a pointer built over a reference to int reports that int reference as
        /// BaseType.
        /// </summary>
        public LiteMetaDataPointerTypeReferenceExpression(LiteMetaDataTypeReferenceExpression baseType)
        {
            SetBaseType(baseType);
        }
        /// <summary>
        /// Matched by reference; a replacement that is not an ITypeReferenceExpression leaves the
        /// slot null.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (_BaseType == oldElement)
                SetBaseType(newElement as ITypeReferenceExpression);
        }
        protected override void Accept(IElementVisitor visitor)
        {
            if (_BaseType != null)
                visitor.Visit(_BaseType);
        }
        protected override IEnumerable<IElement> GetAllChildren()
        {
        if (_BaseType != null)
          yield return _BaseType;
        }
        /// <summary>
        /// Stores the reference first and then parents it only if it implements IElementModifier;
        /// other implementations are stored without being re-parented.
        /// </summary>
        protected void SetBaseType(ITypeReferenceExpression baseType)
        {
            _BaseType = baseType;
            if (baseType == null)
                return;
            IElementModifier asElementModifier = baseType as IElementModifier;
            if (asElementModifier != null)
                asElementModifier.SetParent(this);
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteMetaDataPointerTypeReferenceExpression))
                return;

            LiteMetaDataPointerTypeReferenceExpression pointerSource = (LiteMetaDataPointerTypeReferenceExpression)source;
            // When the source has no base type the slot keeps its empty state from the fresh
            // clone.
            if (pointerSource._BaseType != null)
                SetBaseType(pointerSource._BaseType.Clone(options) as ITypeReferenceExpression);
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteMetaDataPointerTypeReferenceExpression result = new LiteMetaDataPointerTypeReferenceExpression();
            result.CloneDataFrom(this, options);
            return result;
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // Mirrors WriteData: the inherited data first, then the base type element.
            SetBaseType(LiteMetaDataElement.Read(reader) as ITypeReferenceExpression);
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            // A base type that is not a LiteMetaDataElement reaches Write as null.
            Write(writer, _BaseType as LiteMetaDataElement);
        }
        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            if (resolver == null)
                return null;
            // Resolves as a generic type reference; the pointer kind is reported through
            // TypeReferenceType.
            return resolver.Resolve((ITypeReferenceExpression)this);
        }

        public override void AddTypeArgument(ITypeReferenceExpression argument)
        {
            // ignored: a pointer only refers to a type that may itself have type arguments
        }

        public override ITypeReferenceExpression BaseType
        {
            get { return _BaseType; }
        }
        public override bool IsPointerType
        {
            get { return true; }
        }

        public override TypeReferenceType TypeReferenceType
        {
            get { return TypeReferenceType.Pointer; }
        }
    }
}
