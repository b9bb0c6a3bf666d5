using System;

namespace DevExpress.CodeRush.StructuralParser
{
    /// <summary>
    /// A light type reference that keeps only its name and kind (read back from the element
    /// caches): it has no qualifier, type arguments or element type, and resolves to nothing.
    /// </summary>
    [Serializable]
    class CommonTypeReferenceElement : CommonElement, ITypeReferenceExpression
    {
        public CommonTypeReferenceElement(string name, LanguageElementType elementType) : base(name, elementType)
        {
        }

        #region ITypeReferenceExpression Members
        ITypeReferenceExpression ITypeReferenceExpression.BaseType { get { return null; } }
        bool ITypeReferenceExpression.HasElementType { get { return false; } }
        TypeReferenceType ITypeReferenceExpression.TypeReferenceType { get { return default(TypeReferenceType); } }
        bool ITypeReferenceExpression.IsArrayType { get { return false; } }
        int ITypeReferenceExpression.Rank { get { return 0; } }
        bool ITypeReferenceExpression.IsPointerType { get { return false; } }
        bool ITypeReferenceExpression.IsReferenceType { get { return false; } }
        bool ITypeReferenceExpression.IsNullable { get { return false; } }
        bool ITypeReferenceExpression.IsManaged { get { return false; } }
        bool ITypeReferenceExpression.IsVolatile { get { return false; } }
        bool ITypeReferenceExpression.IsDynamic { get { return false; } }
        bool ITypeReferenceExpression.UsesTypeParameters(IGenericElement generic)
        {
            return false;
        }
        bool ITypeReferenceExpression.IsConst { get { return false; } }
        /// <summary>The type tests answer false, as for the other light elements of the caches.</summary>
        bool ITypeReferenceExpression.Is(string fullTypeName)
        {
            return false;
        }
        bool ITypeReferenceExpression.Is(Type type)
        {
            return false;
        }
        bool ITypeReferenceExpression.Is(ITypeElement type)
        {
            return false;
        }
        bool ITypeReferenceExpression.Is(ISourceTreeResolver resolver, string fullTypeName)
        {
            return false;
        }
        bool ITypeReferenceExpression.IsTypeParameter(IGenericElement generic)
        {
            return false;
        }
        ITypeReferenceExpression ITypeReferenceExpression.GetElementType()
        {
            return null;
        }
        ITypeReferenceExpression ITypeReferenceExpression.CreateArrayReference(int rank)
        {
            return null;
        }
        #endregion

        #region IReferenceExpression Members
        IExpression IReferenceExpression.NameQualifier { get { return null; } }
        bool IReferenceExpression.IsMulOperator { get { return false; } }
        /// <summary>Only the name is kept, so it is the whole signature.</summary>
        string IReferenceExpression.FullSignature { get { return Name; } }
        IExpression IWithSource.Source { get { return null; } }
        bool IGenericExpression.IsGeneric { get { return false; } }
        int IGenericExpression.TypeArity { get { return 0; } }
        ITypeReferenceExpressionCollection IGenericExpression.TypeArguments { get { return null; } }
        bool IExpression.IsStatement { get { return false; } }
        IElement IExpression.Resolve(ISourceTreeResolver resolver)
        {
            return null;
        }
        #endregion
    }
}
