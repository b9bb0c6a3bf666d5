/*
 * Models a member that has a parameter list and a type, so that one object can be handed out as an
 * event, a property or any element with parameters. Parameters are appended through AddParameter
 * and read back through Parameters, and the type is kept only when it is a
 * CommonTypeReferenceElement. Every accessor, initializer, attribute and indexing query answers
 * with null, false or an empty collection.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
	class CommonMemberWithParameters : CommonVisibilityElement, IWithParameters, IParameterSetter, IHasType, IEventElement, IPropertyElement
    {
        CommonTypeReferenceElement _Type;
        CommonParameterCollection _Parameters = new CommonParameterCollection();

        public CommonMemberWithParameters(string name, LanguageElementType elementType) : base(name, elementType)
        {
        }

        /// <summary>
        /// A null argument is skipped silently, so this method never adds a null entry to the
        /// collection.
        /// </summary>
        public void AddParameter(CommonParameter parameter)
        {
            if (parameter != null)
                _Parameters.Add(parameter);
        }

        public IParameterElementCollection Parameters
        {
            get { return _Parameters; }
        }

        public ITypeReferenceExpression Type
        {
            get { return _Type; }
            // The `as` cast stores null for any ITypeReferenceExpression that is not a
            // CommonTypeReferenceElement, so reading Type back can return null after a non-null
            // assignment.
            set { _Type = value as CommonTypeReferenceElement; }
        }

        public IMethodElement AddMethod
        {
            get { return null; }
        }

        public IMethodElement RemoveMethod
        {
            get { return null; }
        }

        public IMethodElement RaiseMethod
        {
            get { return null; }
        }

        public IExpression Initializer
        {
            get { return null; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public IElementCollection ImplicitElements
        {
            // Returns the shared Empty collection rather than null, so it can be enumerated
            // without a null check, unlike Attributes below.
            get { return IElementCollection.Empty; }
        }

        public IAttributeElementCollection Attributes
        {
            get { return null; }
        }

        public bool IsIndexed
        {
            get { return false; }
        }

        public bool IsAutoImplemented
        {
            get { return false; }
        }

        public IMethodElement GetMethod
        {
            get { return null; }
        }

        public IMethodElement SetMethod
        {
            get { return null; }
        }

        /// <summary>
        /// The setter discards the assigned value, so the getter still returns null after any
        /// assignment.
        /// </summary>
        public IExpression Initialize
        {
            get { return null; }
            set {  }
        }
    }
}
