/*
 * Represents a method that can also be handed out as a delegate element, with a name, an element
 * kind, type parameters from the base class, a parameter list and a type reference. Parameters
 * arrive through AddParameter and the type through the Type setter, and Parameters and Type return
 * them unchanged. Every other member of the interfaces it implements returns a fixed null, false,
 * empty string, Unknown or empty collection. This covers the type hierarchy queries Is,
 * DescendsFrom, GetBaseType, GetDescendants and FindMember, so callers get no resolution results
 * and must check for null where an element or collection is returned.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Common;

using IMethodElement = DevExpress.CodeRush.StructuralParser.IMethodElement;
using IWithParameters = DevExpress.CodeRush.StructuralParser.IWithParameters;
using IParameterSetter = DevExpress.CodeRush.StructuralParser.IParameterSetter;
using IParameterElementCollection = DevExpress.CodeRush.StructuralParser.IParameterElementCollection;
using ITypeReferenceExpression = DevExpress.CodeRush.StructuralParser.ITypeReferenceExpression;
using IElementCollection = DevExpress.CodeRush.StructuralParser.IElementCollection;
using IHasType = DevExpress.CodeRush.StructuralParser.IHasType;
using ITypeReferenceExpressionCollection = DevExpress.CodeRush.StructuralParser.ITypeReferenceExpressionCollection;
using IMemberElementCollection = DevExpress.CodeRush.StructuralParser.IMemberElementCollection;
using IElementFilter = DevExpress.CodeRush.StructuralParser.IElementFilter;
using ISourceTreeResolver = DevExpress.CodeRush.StructuralParser.ISourceTreeResolver;
using MethodTypeEnum = DevExpress.CodeRush.StructuralParser.MethodTypeEnum;
using IBaseVariable = DevExpress.CodeRush.StructuralParser.IBaseVariable;
using IExpressionCollection = DevExpress.CodeRush.StructuralParser.IExpressionCollection;
using IExpression = DevExpress.CodeRush.StructuralParser.IExpression;
using ITypeParameterCollection = DevExpress.CodeRush.StructuralParser.ITypeParameterCollection;
using ITypeParameter = DevExpress.CodeRush.StructuralParser.ITypeParameter;
using ITypeParameterConstraintCollection = DevExpress.CodeRush.StructuralParser.ITypeParameterConstraintCollection;
using TypeParameterDirection = DevExpress.CodeRush.StructuralParser.TypeParameterDirection;
using ITypeElement = DevExpress.CodeRush.StructuralParser.ITypeElement;
using IMemberElement = DevExpress.CodeRush.StructuralParser.IMemberElement;
using IAttributeElementCollection = DevExpress.CodeRush.StructuralParser.IAttributeElementCollection;
using IGenericElement = DevExpress.CodeRush.StructuralParser.IGenericElement;
using LanguageElementType = DevExpress.CodeRush.StructuralParser.LanguageElementType;
using IElement = DevExpress.CodeRush.StructuralParser.IElement;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
	class CommonMethod : CommonElementWithTypeParameters, IMethodElement, IParameterSetter, IDelegateElement
    {
        /// <summary>
        /// Holds the type only when a CommonTypeReferenceElement was assigned, and is null until
        /// then.
        /// </summary>
        CommonTypeReferenceElement _Type;
        /// <summary>
        /// Created with the object, so Parameters never returns null and returns an empty
        /// collection before any AddParameter call.
        /// </summary>
        CommonParameterCollection _Parameters = new CommonParameterCollection();

        public CommonMethod(string name, LanguageElementType elementType) : base(name, elementType)
        {
        }

        /// <summary>
        /// Null arguments are ignored, so this method never adds a null entry.
        /// </summary>
        public void AddParameter(CommonParameter parameter)
        {
            if (parameter != null)
                _Parameters.Add(parameter);
        }

        #region IWithParameters, IParameterSetter...
        public IParameterElementCollection Parameters
        {
            get { return _Parameters; }
        }

        public ITypeReferenceExpression Type
        {
            get { return _Type; }
            // Any ITypeReferenceExpression that is not a CommonTypeReferenceElement is stored as
            // null by the `as` cast.
            set { _Type = value as CommonTypeReferenceElement; }
        }
        #endregion

        /// <summary>
        /// Returns null rather than an element, as do SecondaryAncestors and Members below, so
        /// callers must test for null before using the result.
        /// </summary>
        public ITypeReferenceExpression PrimaryAncestor
        {
            get { return null; }
        }

        public ITypeReferenceExpressionCollection SecondaryAncestors
        {
            get { return null; }
        }

        public IMemberElementCollection Members
        {
            get { return null; }
        }

        public bool IsTypeParameter
        {
            get { return false; }
        }

        /// <summary>
        /// Each of the four GetAllDescendants overloads returns null whatever resolver or scope is
        /// passed, null included, and never returns an empty array.
        /// </summary>
        public ITypeElement[] GetAllDescendants()
        {
            return null;
        }

        public ITypeElement[] GetAllDescendants(IElement scope)
        {
            return null;
        }

        public ITypeElement[] GetAllDescendants(ISourceTreeResolver resolver)
        {
            return null;
        }

        public ITypeElement[] GetAllDescendants(ISourceTreeResolver resolver, IElement scope)
        {
            return null;
        }

        /// <summary>
        /// Both GetBaseType overloads and both GetBaseTypes overloads return null, with or without
        /// a resolver.
        /// </summary>
        public ITypeElement GetBaseType()
        {
            return null;
        }

        public ITypeElement GetBaseType(ISourceTreeResolver resolver)
        {
            return null;
        }

        public ITypeElement[] GetBaseTypes()
        {
            return null;
        }

        public ITypeElement[] GetBaseTypes(ISourceTreeResolver resolver)
        {
            return null;
        }

        public ITypeElement[] GetDescendants()
        {
            return null;
        }

        public ITypeElement[] GetDescendants(IElement scope)
        {
            return null;
        }

        public ITypeElement[] GetDescendants(ISourceTreeResolver resolver)
        {
            return null;
        }

        public ITypeElement[] GetDescendants(ISourceTreeResolver resolver, IElement scope)
        {
            return null;
        }

        /// <summary>
        /// Overrides the inherited Is and returns false for any name, so this element never matches
        /// a type test that goes through the base class.
        /// </summary>
        public override bool Is(string fullTypeName)
        {
            return false;
        }

        public override bool Is(ITypeElement parentElement)
        {
            return false;
        }

        public override bool Is(System.Type type)
        {
            return false;
        }

        public override bool Is(ISourceTreeResolver resolver, string fullTypeName)
        {
            return false;
        }

        /// <summary>
        /// Unlike the four overrides above, this overload and the next are new members of this
        /// class, and they also return false for every input.
        /// </summary>
        public bool Is(ISourceTreeResolver resolver, ITypeElement parentElement)
        {
            return false;
        }

        public bool Is(ISourceTreeResolver resolver, System.Type type)
        {
            return false;
        }

        /// <summary>
        /// All six DescendsFrom overloads return false, whatever name, element, Type or resolver is
        /// given.
        /// </summary>
        public bool DescendsFrom(string fullTypeName)
        {
            return false;
        }

        public bool DescendsFrom(ITypeElement parentElement)
        {
            return false;
        }

        public bool DescendsFrom(System.Type type)
        {
            return false;
        }

        public bool DescendsFrom(ISourceTreeResolver resolver, string fullTypeName)
        {
            return false;
        }

        public bool DescendsFrom(ISourceTreeResolver resolver, ITypeElement parentElement)
        {
            return false;
        }

        public bool DescendsFrom(ISourceTreeResolver resolver, System.Type type)
        {
            return false;
        }

        /// <summary>
        /// Returns null even when searchInAncestors is true or a filter is supplied, as do the
        /// other FindMember overloads.
        /// </summary>
        public IMemberElement FindMember(string name)
        {
            return null;
        }

        public IMemberElement FindMember(string name, bool searchInAncestors)
        {
            return null;
        }

        public IMemberElement FindMember(string name, IElementFilter filter, bool searchInAncestors)
        {
            return null;
        }

        /// <summary>
        /// Every FindMembers overload returns null instead of an empty collection, so iterating the
        /// result without a check throws.
        /// </summary>
        public IMemberElementCollection FindMembers(string name)
        {
            return null;
        }

        public IMemberElementCollection FindMembers(ISourceTreeResolver resolver, string name)
        {
            return null;
        }

        public IMemberElementCollection FindMembers(string name, bool searchInAncestors)
        {
            return null;
        }

        public IMemberElementCollection FindMembers(string name, IElementFilter filter, bool searchInAncestors)
        {
            return null;
        }

        public bool IsAsynchronous
        {
            get { return false; }
        }

        /// <summary>
        /// Returns false whatever the parameters are, and the resolver overload below does the
        /// same.
        /// </summary>
        public bool IsExtensionMethod()
        {
            return false;
        }

        public bool IsExtensionMethod(ISourceTreeResolver resolver)
        {
            return false;
        }

        public bool IsSerializationConstructor
        {
            get { return false; }
        }

        public bool IsMainProcedure()
        {
            return false;
        }

        public bool IsInitializeComponent()
        {
            return false;
        }

        /// <summary>
        /// Returns false whatever name or element type was passed to the constructor, as do
        /// IsDestructor and IsTypeInitializer.
        /// </summary>
        public bool IsConstructor
        {
            get { return false; }
        }

        public bool IsDestructor
        {
            get { return false; }
        }

        public bool IsTypeInitializer
        {
            get { return false; }
        }

        public bool HasImplicitVariable
        {
            get { return false; }
        }

        /// <summary>
        /// Returns Unknown for every instance, which agrees with the constructor, destructor and
        /// initializer flags all being false.
        /// </summary>
        public MethodTypeEnum MethodType
        {
            get { return MethodTypeEnum.Unknown; }
        }

        /// <summary>
        /// Returns null, in line with HasImplicitVariable above being false.
        /// </summary>
        public IBaseVariable ImplicitVariable
        {
            get { return null; }
        }

        public bool IsMemberFunctionConst
        {
            get { return false; }
        }

        public bool IsClassOperator
        {
            get { return false; }
        }

        public bool IsImplicitCast
        {
            get { return false; }
        }

        public bool IsExplicitCast
        {
            get { return false; }
        }

        public bool IsWebMethod
        {
            get { return false; }
        }

        /// <summary>
        /// Returns null, as does ImplementsExpressions, rather than an empty expression collection.
        /// </summary>
        public IExpressionCollection HandlesExpressions
        {
            get { return null; }
        }

        public IExpressionCollection ImplementsExpressions
        {
            get { return null; }
        }

        /// <summary>
        /// Returns an empty, non-null string, as does Alias, so string operations on the result
        /// need no null check.
        /// </summary>
        public string Lib
        {
            get { return ""; }
        }

        public string Alias
        {
            get { return ""; }
        }

        /// <summary>
        /// Returns null, so attribute lookups on this element must check for null first.
        /// </summary>
        public IAttributeElementCollection Attributes
        {
            get { return null; }
        }

        /// <summary>
        /// Returns the shared Empty collection rather than null, so enumerating it is safe, unlike
        /// the null collections above.
        /// </summary>
        public IElementCollection DelegateMethods
        {
            get { return IElementCollection.Empty; }
        }

        /// <summary>
        /// Hidden from editor member lists by EditorBrowsableState.Never, but still public and
        /// callable, and it returns false.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsXamlMarkupExtension
        {
            get { return false; }
        }
    }
}
