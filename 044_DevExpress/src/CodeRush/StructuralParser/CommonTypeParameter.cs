/*
 * Describes one type parameter by name and element kind and holds a constraint collection created
 * with the object. The collection is exposed as the concrete CommonConstraintCollection and,
 * through ITypeParameter, as ITypeParameterConstraintCollection. The remaining ITypeParameter
 * members describe an unactivated parameter, with no activated type and invariant direction.
 */
using System;

using ITypeParameter = DevExpress.CodeRush.StructuralParser.ITypeParameter;
using LanguageElementType = DevExpress.CodeRush.StructuralParser.LanguageElementType;
using ITypeReferenceExpression = DevExpress.CodeRush.StructuralParser.ITypeReferenceExpression;
using ITypeParameterConstraintCollection = DevExpress.CodeRush.StructuralParser.ITypeParameterConstraintCollection;
using IElement = DevExpress.CodeRush.StructuralParser.IElement;
using TypeParameterDirection = DevExpress.CodeRush.StructuralParser.TypeParameterDirection;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    class CommonTypeParameter : CommonElement, ITypeParameter
    {
        /// <summary>
        /// Never reassigned here, so both Constraints properties return this same non-null
        /// instance, which is empty until constraints are added.
        /// </summary>
        private CommonConstraintCollection _Constraints = new CommonConstraintCollection();

        public CommonTypeParameter(string name, LanguageElementType elementType) : base(name, elementType)
        {
        }

        bool ITypeParameter.IsActivated
        {
            get { return false; }
        }

        ITypeReferenceExpression ITypeParameter.ActivatedType
        {
            get { return null; }
        }

        public CommonConstraintCollection Constraints
        {
            get { return _Constraints; }
        }

        ITypeParameterConstraintCollection ITypeParameter.Constraints
        {
            get { return _Constraints; }
        }
        /// <summary>
        /// Every instance reports Invariant, whatever name or element type it was created with.
        /// </summary>
        TypeParameterDirection ITypeParameter.Direction
        {
            get { return TypeParameterDirection.Invariant; }
        }
    }
}
