/*
 * Gives a named element with visibility a type parameter list, and exposes that list both as the
 * concrete collection for code that fills it and, through IGenericElement, as
 * ITypeParameterCollection. The other IGenericElement members return fixed values: no generic
 * template, not activated and not generic.
 */
using System;

using IGenericElement = DevExpress.CodeRush.StructuralParser.IGenericElement;
using ITypeParameterCollection = DevExpress.CodeRush.StructuralParser.ITypeParameterCollection;
using LanguageElementType = DevExpress.CodeRush.StructuralParser.LanguageElementType;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    class CommonElementWithTypeParameters : CommonVisibilityElement, IGenericElement
    {
        /// <summary>
        /// Created with the object and never reassigned, so both TypeParameters properties return
        /// this same non-null instance, which is empty until filled.
        /// </summary>
        private CommonTypeParameterCollection _TypeParameters = new CommonTypeParameterCollection();

        public CommonElementWithTypeParameters(string name, LanguageElementType elementType) : base(name, elementType)
        {
        }

        public CommonTypeParameterCollection TypeParameters
        {
            get { return _TypeParameters; }
        }

        ITypeParameterCollection IGenericElement.TypeParameters
        {
            get { return _TypeParameters; }
        }

        IGenericElement IGenericElement.GenericTemplate
        {
            get { return null; }
        }

        bool IGenericElement.IsActivatedGeneric
        {
            get { return false; }
        }

        /// <summary>
        /// Returns false however many type parameters the collection holds.
        /// </summary>
        bool IGenericElement.IsGeneric
        {
            get { return false; }
        }
    }
}
