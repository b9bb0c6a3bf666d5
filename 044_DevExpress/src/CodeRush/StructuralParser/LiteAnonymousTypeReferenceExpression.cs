/*
 * Represents a type reference that points at an anonymous type element, holding that element and a
 * name. It has no children: visiting, replacing children and adding type arguments all do nothing.
 * Resolve returns the stored element directly instead of consulting the resolver. Only the name is
 * written to and read from the binary stream.
 */
using System;
using System.IO;
using System.ComponentModel;
namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    class LiteAnonymousTypeReferenceExpression : LiteTypeReferenceExpression, IAnonymousTypeReferenceExpression
    {
        string _Name;
        IAnonymousTypeElement _AnonymousType;
        public LiteAnonymousTypeReferenceExpression()
        {
        }
        /// <summary>
        /// The name is copied once here, so Name and anonymousType.Name can differ if either is set
        /// afterwards; a null argument throws at the Name access.
        /// </summary>
        public LiteAnonymousTypeReferenceExpression(IAnonymousTypeElement anonymousType)
        {
            _Name = anonymousType.Name;
            _AnonymousType = anonymousType;
        }
        protected override void Accept(IElementVisitor visitor)
        {
        }
        /// <summary>
        /// Copies the name and the same anonymous type reference, so the source and the copy share
        /// one element rather than each holding a clone.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteAnonymousTypeReferenceExpression))
                return;
            LiteAnonymousTypeReferenceExpression sourceReference = (LiteAnonymousTypeReferenceExpression)source;
            _Name = sourceReference._Name;
            _AnonymousType = sourceReference._AnonymousType;
        }
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
        }
        /// <summary>
        /// A null resolver gives null; any other resolver is not called, and the stored element is
        /// returned as it is.
        /// </summary>
        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            if (resolver == null)
                return null;
            return _AnonymousType;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteAnonymousTypeReferenceExpression result = new LiteAnonymousTypeReferenceExpression();
            result.CloneDataFrom(this, options);
            return result;
        }
        public override void AddTypeArgument(ITypeReferenceExpression argument)
        {
        }
        /// <summary>
        /// Only the name is restored from the stream; AnonymousType keeps its current value, which
        /// for an instance made by the parameterless constructor is null.
        /// </summary>
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            _Name = reader.ReadString();
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            writer.Write(_Name);
        }
        #region Properties
        public override string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public IAnonymousTypeElement AnonymousType
        {
            get { return _AnonymousType; }
            set { _AnonymousType = value; }
        }
        #endregion
    }
}
