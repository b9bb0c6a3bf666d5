using System;

namespace DevExpress.CodeRush.StructuralParser
{
    /// <summary>
    /// A light member that keeps only its name, kind and visibility (read back from the element
    /// caches); every modifier answers false, and the type tests answer false too.
    /// </summary>
    [Serializable]
    class CommonVisibilityElement : CommonElement, IMemberElement
    {
        MemberVisibility _Visibility = MemberVisibility.Unknown;

        public CommonVisibilityElement(string name, LanguageElementType elementType) : base(name, elementType)
        {
        }

        public MemberVisibility Visibility
        {
            get { return _Visibility; }
            set { _Visibility = value; }
        }

        /// <summary>No body is kept, so none is reported.</summary>
        public bool HasDelimitedBlock
        {
            get { return false; }
        }

        public virtual bool Is(string fullTypeName)
        {
            return false;
        }
        public virtual bool Is(ITypeElement parentElement)
        {
            return false;
        }
        public virtual bool Is(Type type)
        {
            return false;
        }
        public virtual bool Is(ISourceTreeResolver resolver, string fullTypeName)
        {
            return false;
        }

        #region IMemberElement Members
        bool IMemberElement.IsDefaultVisibility { get { return false; } }
        bool IMemberElement.IsAbstract { get { return false; } }
        bool IMemberElement.IsVirtual { get { return false; } }
        bool IMemberElement.IsOverride { get { return false; } }
        bool IMemberElement.IsNew { get { return false; } }
        bool IMemberElement.IsStatic { get { return false; } }
        bool IMemberElement.IsSealed { get { return false; } }
        bool IMemberElement.IsExtern { get { return false; } }
        bool IMemberElement.IsPartial { get { return false; } }
        bool IMemberElement.IsReadOnly { get { return false; } }
        bool IMemberElement.IsIterator { get { return false; } }
        bool IMemberElement.IsExplicitInterfaceMember { get { return false; } }
        IExpressionCollection IMemberElement.Implements { get { return null; } }
        IExpression IMemberElement.NameQualifier { get { return null; } }
        IAttributeElementCollection IHasAttributes.Attributes { get { return null; } }
        #endregion
    }
}
