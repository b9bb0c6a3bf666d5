/*
 * Represents a constraint that names a type, holding one type reference as its only child.
 * SetTypeReference is the single place the field is assigned, and it gives the reference this
 * element as parent. The constructor, cloning, replacement and reading all go through it.
 * Serialization stores base data and then the reference, and reading passes this element's
 * FirstSourceFile to LiteElement.Read.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal class LiteNamedTypeParameterConstraintElement : LiteTypeParameterConstraintElement, INamedTypeParameterConstraint
    {
        /// <summary>
        /// Null when no type reference was given. It is exposed read-only through TypeReference.
        /// </summary>
        private LiteTypeReferenceExpression _TypeReference;

        public LiteNamedTypeParameterConstraintElement()
            : base()
        {

        }

        public LiteNamedTypeParameterConstraintElement(LiteTypeReferenceExpression typeReference)
            : base()
        {

            this.SetTypeReference(typeReference);
        }

        protected override void Accept(IElementVisitor visitor)
        {
            // Only the reference is visited. With none set, the visitor is not called.
            if (_TypeReference != null)
                visitor.Visit(_TypeReference);
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            // Yields zero or one child, matching what Accept visits.
            if (_TypeReference != null)
                yield return _TypeReference;
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null) return;
            base.CloneDataFrom(source, options);
            // A source of another class gives only its base data.
            if (!(source is LiteNamedTypeParameterConstraintElement))
                return;
            LiteNamedTypeParameterConstraintElement sourceElement = (LiteNamedTypeParameterConstraintElement)source;
            // The reference is cloned with the same options rather than assigned directly.
            if (sourceElement._TypeReference != null)
                this.SetTypeReference(sourceElement._TypeReference.Clone(options) as LiteTypeReferenceExpression);
        }

        protected void SetTypeReference(LiteTypeReferenceExpression expression)
        {
            _TypeReference = expression;
            if (_TypeReference != null)
                _TypeReference.SetParent(this);
        }

        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // Replaces only when oldElement is the current reference. A newElement that is not a
            // LiteTypeReferenceExpression clears the field.
            if (_TypeReference == oldElement)
                this.SetTypeReference(newElement as LiteTypeReferenceExpression);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteNamedTypeParameterConstraintElement clone = new LiteNamedTypeParameterConstraintElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }

        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            LiteElement.Write(writer, _TypeReference);

        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // Must mirror WriteData: base data first, then the reference.
            this.SetTypeReference((LiteTypeReferenceExpression)LiteElement.Read(reader,FirstSourceFile));

        }
        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.NamedTypeParameterConstraint;
            }
        }

        public override int ImageIndex
        {
            get
            {
                return 58;
            }
        }
        public ITypeReferenceExpression TypeReference
        {
            get
            {
                return _TypeReference;
            }
        }
    }
}
