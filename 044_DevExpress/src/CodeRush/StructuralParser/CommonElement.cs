/*
 * A minimal IElement node that holds only a name, an element type, a parent and a child
 * collection, exposed through setter methods and read-write properties. The explicitly implemented
 * IElement members return fixed values: null for elements, most collections and files, false for
 * flags, String.Empty for names, -1 for the image index and TextRange.Empty for ranges. Accept
 * does nothing. Code that reads this node through IElement therefore sees an element with no
 * files, ranges, siblings or enclosing members, whatever Parent or Children hold.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.Common;
using IElement = DevExpress.CodeRush.StructuralParser.IElement;
using IElementModifier = DevExpress.CodeRush.StructuralParser.IElementModifier;
using IElementVisitor = DevExpress.CodeRush.StructuralParser.IElementVisitor;
using IAssemblyModel = DevExpress.CodeRush.StructuralParser.IAssemblyModel;
using IElementCollection = DevExpress.CodeRush.StructuralParser.IElementCollection;
using ISourceFile = DevExpress.CodeRush.StructuralParser.ISourceFile;
using ISourceFileCollection = DevExpress.CodeRush.StructuralParser.ISourceFileCollection;
using ISolutionElement = DevExpress.CodeRush.StructuralParser.ISolutionElement;
using IEventElement = DevExpress.CodeRush.StructuralParser.IEventElement;
using LanguageElementType = DevExpress.CodeRush.StructuralParser.LanguageElementType;
using IMemberElement = DevExpress.CodeRush.StructuralParser.IMemberElement;
using IMethodElement = DevExpress.CodeRush.StructuralParser.IMethodElement;
using INamespaceElement = DevExpress.CodeRush.StructuralParser.INamespaceElement;
using IPropertyElement = DevExpress.CodeRush.StructuralParser.IPropertyElement;
using ITextRangeCollection = DevExpress.CodeRush.StructuralParser.ITextRangeCollection;
using ITypeElement = DevExpress.CodeRush.StructuralParser.ITypeElement;
using IProjectElement = DevExpress.CodeRush.StructuralParser.IProjectElement;
using LanguageElement = DevExpress.CodeRush.StructuralParser.LanguageElement;
using ElementCloneOptions = DevExpress.CodeRush.StructuralParser.ElementCloneOptions;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    class CommonElement : IElement, IElementModifier
    {
        string _Name;
        LanguageElementType _ElementType;
        IElement _Parent;
        /// <summary>
        /// Created with the node, so Children and AllChildren never see null; no method in this
        /// class adds to it, so it fills only through the collection that Children returns.
        /// </summary>
        IElementCollection _Children = new IElementCollection();

        public CommonElement(string name, LanguageElementType elementType)
        {
            _Name = name;
            _ElementType = elementType;
        }

        public void ReplaceChild(IElement oldNode, IElement newNode)
        {
        }

        /// <summary>
        /// A null parent is ignored, so SetParent cannot detach the node; the Parent setter assigns
        /// any value, including null, and is the way to clear the link.
        /// </summary>
        public void SetParent(IElement parent)
        {
            if (parent != null)
                _Parent = parent;
        }

        /// <summary>
        /// Same effect as the Name setter; null is stored as given.
        /// </summary>
        public void SetName(string name)
        {
            _Name = name;
        }

        void IElementModifier.InsertChild(int index, IElement child)
        {
            // dummy
        }

        public void SetFakeNode(bool isFakeNode)
        {
            // dummy
        }

        #region Properties
        /// <summary>
        /// Parent, ElementType and Name are plain read-write properties over the fields; Parent is
        /// the stored link, while the derived parents on IElement such as ParentType and
        /// ParentMethod stay null.
        /// </summary>
        public IElement Parent
        {
            get { return _Parent; }
            set { _Parent = value; }
        }

        public IElementCollection Children
        {
            get { return _Children; }
        }

        /// <summary>
        /// Yields only the direct children in collection order, not grandchildren; the iterator
        /// reads _Children lazily as it is enumerated.
        /// </summary>
        public IEnumerable<IElement> AllChildren
        {
            get
            {
                foreach(IElement child in _Children)
                    yield return child;
            }
        }

        /// <summary>
        /// Virtual and false in this class; EditorBrowsable(Never) only hides it from editor
        /// completion lists.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool IsTypeDeclaration
        {
            get { return false; }
        }

        public LanguageElementType ElementType
        {
            get { return _ElementType; }
            set { _ElementType = value; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        #endregion

        /// <summary>
        /// No visitor callback is made for this node or its children.
        /// </summary>
        void IElement.Accept(IElementVisitor visitor)
        {
        }

        IElement IElement.Clone()
        {
            return null;
        }

        IElement IElement.Clone(ElementCloneOptions options)
        {
            return null;
        }

        IElementCollection IElement.FindAllReferences()
        {
            return null;
        }

        IElementCollection IElement.FindAllReferences(IElement scope)
        {
            return null;
        }

        IElement IElement.FindChildByName(string name)
        {
            return null;
        }

        IElement IElement.GetDeclaration()
        {
            return null;
        }

        IElement IElement.GetDeclaration(bool restore)
        {
            return null;
        }

        /// <summary>
        /// Returns null even when Parent is set, so parent lookups by element type through IElement
        /// find nothing.
        /// </summary>
        IElement IElement.GetParent(LanguageElementType type, params LanguageElementType[] types)
        {
            return null;
        }

        IElement IElement.GetParentStatementOrVariable()
        {
            return null;
        }

        /// <summary>
        /// Returns false even when element is the Parent assigned to this node.
        /// </summary>
        bool IElement.IsParentedBy(IElement element)
        {
            return false;
        }

        LanguageElement IElement.ToLanguageElement()
        {
            return null;
        }

        IAssemblyModel IElement.AssemblyModel
        {
            get { return null; }
        }

        /// <summary>
        /// Returns the shared empty collection rather than Children, so code children read through
        /// IElement are empty even when Children has entries.
        /// </summary>
        IElementCollection IElement.CodeChildren
        {
            get { return IElementCollection.Empty; }
        }

        ISourceFileCollection IElement.Files
        {
            get { return null; }
        }

        /// <summary>
        /// FirstFile and Files are both null, so this node belongs to no source file.
        /// </summary>
        ISourceFile IElement.FirstFile
        {
            get { return null; }
        }

        string IElement.FullName
        {
            get { return String.Empty; }
        }

        int IElement.ImageIndex
        {
            get { return -1; }
        }

        bool IElement.InReferencedAssembly
        {
            get { return false; }
        }

        bool IElement.IsFakeNode
        {
            get { return false; }
        }

        bool IElement.IsMember
        {
            get { return false; }
        }

        bool IElement.IsNestedType
        {
            get { return false; }
        }

        ITextRangeCollection IElement.NameRanges
        {
            get { return null; }
        }

        IElement IElement.NextSibling
        {
            get { return null; }
        }

        IEventElement IElement.ParentEvent
        {
            get { return null; }
        }

        bool IElement.CompletesPrevious
        {
            get { return false; }
        }

        IMemberElement IElement.ParentMember
        {
            get { return null; }
        }

        IMethodElement IElement.ParentMethod
        {
            get { return null; }
        }

        IElement IElement.ParentMethodOrAccessor
        {
            get { return null; }
        }

        IElement IElement.ParentMethodOrPropertyOrEvent
        {
            get { return null; }
        }

        INamespaceElement IElement.ParentNamespace
        {
            get { return null; }
        }

        IPropertyElement IElement.ParentProperty
        {
            get { return null; }
        }

        ITypeElement IElement.ParentType
        {
            get { return null; }
        }

        IElement IElement.PreviousSibling
        {
            get { return null; }
        }

        ITextRangeCollection IElement.Ranges
        {
            get { return null; }
        }

        string IElement.RootNamespaceFullName
        {
            get { return String.Empty; }
        }

        ISolutionElement IElement.Solution
        {
            get { return null; }
        }

        IProjectElement IElement.Project
        {
            get { return null; }
        }

        /// <summary>
        /// Both ranges are TextRange.Empty, so this node reports no position in any file.
        /// </summary>
        TextRange IElement.FirstRange
        {
            get { return TextRange.Empty; }
        }

        TextRange IElement.FirstNameRange
        {
            get { return TextRange.Empty; }
        }
    }
}
