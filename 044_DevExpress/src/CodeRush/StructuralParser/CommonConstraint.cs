/*
 * A serializable type parameter constraint that only passes its name and element type to
 * CommonElement.
 */
using System;
namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable()]
    class CommonConstraint : CommonElement, ITypeParameterConstraint
    {
        public CommonConstraint(string name, LanguageElementType elementType)
            : base(name, elementType)
        {
        }
    }
}
