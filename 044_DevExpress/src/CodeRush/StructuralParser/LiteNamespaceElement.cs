/*
 * Models a namespace node. Its children sit in one ordered combined list, and each child is also
 * held in one of three typed lists: types, nested namespaces or globals. The Add methods put an
 * element into its typed list and then into the combined list, the Remove methods take it out of
 * both, and AddChild chooses the typed list from the element's runtime type. Visiting,
 * enumeration, serialization and CodeChildren all use the combined list alone; the typed lists are
 * rebuilt from it on read through AddChild and on clone by matching positions. Private properties
 * create lists on first add, while the public getters return EmptyLiteElements placeholders and
 * leave unset lists null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
    [Serializable]
    internal class LiteNamespaceElement : LitePartialElement, INamespaceElement, IElement
    {
        string _Name;
        /// <summary>
        /// Holds every child in insertion order; each typed list below holds a subset of these same
        /// objects.
        /// </summary>
        IElementCollection _ChildrenList;
        LiteTypeElementCollection _TypesList;
        LiteNamespaceElementCollection _NamespacesList;
        IElementCollection _GlobalsList;

        public LiteNamespaceElement()
        {
        }
        public LiteNamespaceElement(string name)
        {
            _Name = name;
        }

        protected override void Accept(IElementVisitor visitor)
        {
            // A null list means nothing has been added yet, so there is nothing to visit.
            if (_ChildrenList != null)
                LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_ChildrenList != null)
                foreach (IElement child in _ChildrenList)
                    yield return child;
        }

        /// <summary>
        /// The combined list is deep-cloned, and the typed lists are refilled with those same
        /// cloned children, so each child is shared by the combined list and its typed list.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (source is LiteNamespaceElement)
            {
                LiteNamespaceElement typedSource = (LiteNamespaceElement)source;
                _Name = typedSource._Name;
                if (typedSource.TypesList != null)
                {
                    _TypesList = new LiteTypeElementCollection();
                    SetParent(_TypesList);
                }
                if (typedSource._NamespacesList != null)
                {
                    _NamespacesList = new LiteNamespaceElementCollection();
                    SetParent(_NamespacesList);
                }
                if (typedSource._GlobalsList != null)
                {
                    _GlobalsList = new IElementCollection();
                    SetParent(_GlobalsList);
                }
                if (typedSource._ChildrenList != null)
                {
                    // Pairing clones with their sources by index assumes DeepClone keeps the count
                    // and order. For example, clone [2] is placed in whichever typed list held
                    // source [2].
                    _ChildrenList = typedSource._ChildrenList.DeepClone(options);
                    SetParent(_ChildrenList);
                    for (int i = 0; i < _ChildrenList.Count; i++)
                    {
                        LiteElement sourceChild = typedSource._ChildrenList[i] as LiteElement;
                        LiteElement clonedChild = _ChildrenList[i] as LiteElement;
                        if (sourceChild == null || clonedChild == null)
                            continue;
                        // The typed lists are checked in a fixed order (types, namespaces,
                        // globals) and the first match wins. A child found in none of them stays
                        // only in the combined list.
                        if (LiteElementHelper.Contains(typedSource._TypesList, sourceChild))
                            LiteElementHelper.AddElement(this, _TypesList, clonedChild);
                        else if (LiteElementHelper.Contains(typedSource._NamespacesList, sourceChild))
                            LiteElementHelper.AddElement(this, _NamespacesList, clonedChild);
                        else if (LiteElementHelper.Contains(typedSource._GlobalsList, sourceChild))
                            LiteElementHelper.AddElement(this, _GlobalsList, clonedChild);
                    }
                }
            }
        }

        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // The element is replaced in the combined list and in at most one typed list, so the
            // combined list and the typed list stay in step.
            if (LiteElementHelper.Contains(_ChildrenList, oldElement))
                LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
            if (LiteElementHelper.Contains(_TypesList, oldElement))
                LiteElementHelper.Replace(_TypesList, oldElement, newElement);
            else
               if (LiteElementHelper.Contains(_NamespacesList, oldElement))
                LiteElementHelper.Replace(_NamespacesList, oldElement, newElement);
            else
               if (LiteElementHelper.Contains(_GlobalsList, oldElement))
                LiteElementHelper.Replace(_GlobalsList, oldElement, newElement);
        }

        /// <summary>
        /// A null type is ignored. A type that is not a LiteElement is also dropped without error.
        /// Both lists are reached through the lazy properties, so they are created here if needed.
        /// </summary>
        public void AddType(ITypeElement type)
        {
            if (type == null)
                return;
            LiteElement liteType = type as LiteElement;
            if (liteType != null)
            {
                LiteElementHelper.AddElement(this, TypesList, liteType);
                LiteElementHelper.AddElement(this, ChildrenList, liteType);
            }
        }
        public void RemoveType(ITypeElement type)
        {
            // There is no explicit null check; a null or non-LiteElement argument makes liteType
            // null, and the method then does nothing.
            LiteElement liteType = type as LiteElement;
            if (liteType != null)
            {
                LiteElementHelper.RemoveElement(_TypesList, liteType);
                LiteElementHelper.RemoveElement(_ChildrenList, liteType);
            }
        }
        public void AddNamespace(LiteNamespaceElement aNamespace)
        {
            if (aNamespace == null)
                return;
            LiteElementHelper.AddElement(this, NamespacesList, aNamespace);
            LiteElementHelper.AddElement(this, ChildrenList, aNamespace);
        }
        public void RemoveNamespace(LiteNamespaceElement aNamespace)
        {
            LiteElementHelper.RemoveElement(_NamespacesList, aNamespace);
            LiteElementHelper.RemoveElement(_ChildrenList, aNamespace);
        }
        public void AddGlobal(LiteElement global)
        {
            if (global == null)
                return;
            LiteElementHelper.AddElement(this, GlobalsList, global);
            LiteElementHelper.AddElement(this, ChildrenList, global);
        }
        public void RemoveGlobal(LiteElement global)
        {
            LiteElementHelper.RemoveElement(_GlobalsList, global);
            LiteElementHelper.RemoveElement(_ChildrenList, global);
        }

        /// <summary>
        /// The order of the checks decides the list: namespaces first, then types, then members and
        /// namespace references as globals. For example, a LiteNamespaceReference goes to the
        /// globals. Any other kind of element is silently not added.
        /// </summary>
        public override void AddChild(LiteElement element)
        {
            if (element is LiteNamespaceElement)
                AddNamespace((LiteNamespaceElement)element);
            else
                if (element is ITypeElement)
                AddType((ITypeElement)element);
            else
                if (element is IMemberElement || element is INamespaceReference)
                AddGlobal(element);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteNamespaceElement result = new LiteNamespaceElement();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // The layout is an Int32 count and then, only when the count is nonzero, one byte that
            // is read and discarded before the children. This must match what LiteElement.Write
            // emits for a collection.
            int count = reader.ReadInt32();
            if (count != 0)
                reader.ReadByte(); // dummy
            for (int child = 0; child < count; ++child)
            {
                // Each child goes through AddChild, so the typed lists are rebuilt from each
                // element's kind. A child AddChild does not recognise is read but not kept.
                LiteElement childElement = LiteElement.Read(reader, FirstFile as SourceFile);
                AddChild(childElement);
            }
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            // Only the combined list is written; typed-list membership is not stored, because
            // reading derives it again from each element's kind.
            LiteElement.Write(writer, _ChildrenList);
        }
        /// <summary>
        /// This and the next three properties create their list on first access and are used by the
        /// Add methods. Reading the fields directly elsewhere avoids creating empty lists.
        /// </summary>
        IElementCollection ChildrenList
        {
            get
            {
                if (_ChildrenList == null)
                    _ChildrenList = new IElementCollection();
                return _ChildrenList;
            }
        }
        LiteTypeElementCollection TypesList
        {
            get
            {
                if (_TypesList == null)
                    _TypesList = new LiteTypeElementCollection();
                return _TypesList;
            }
        }
        LiteNamespaceElementCollection NamespacesList
        {
            get
            {
                if (_NamespacesList == null)
                    _NamespacesList = new LiteNamespaceElementCollection();
                return _NamespacesList;
            }
        }
        IElementCollection GlobalsList
        {
            get
            {
                if (_GlobalsList == null)
                    _GlobalsList = new IElementCollection();
                return _GlobalsList;
            }
        }
        #region INamespaceElement Members

        #region IElement Interface Implementations
        /// <summary>
        /// When no child has been added, this returns the EmptyLiteElements placeholder rather than
        /// creating a list.
        /// </summary>
        public override IElementCollection CodeChildren
        {
            get
            {
                if (_ChildrenList == null)
                    return EmptyLiteElements.EmptyIElementCollection;
                return _ChildrenList;
            }
        }

        public override string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.Namespace; }
        }

        public override int ImageIndex
        {
            get { return 32; }
        }
        #endregion

        #region INamespaceElement Interface Implementations
        public INamespaceElementCollection Namespaces
        {
            get
            {
                if (_NamespacesList == null)
                    return EmptyLiteElements.EmptyINamespaceElementCollection;
                return _NamespacesList;
            }
        }

        public ITypeElementCollection Types
        {
            get
            {
                if (_TypesList == null)
                    return EmptyLiteElements.EmptyITypeElementCollection;
                return _TypesList;
            }
        }

        /// <summary>
        /// The iterator runs lazily, so namespaces added before the caller starts enumerating are
        /// included; it yields nothing while the list is null.
        /// </summary>
        public IEnumerable<IElement> AllNamespaces
        {
            get
            {
                if (_NamespacesList != null)
                    foreach (IElement child in _NamespacesList)
                        yield return child;
            }
        }

        public IEnumerable<IElement> AllTypes
        {
            get
            {
                if (_TypesList != null)
                    foreach (IElement child in _TypesList)
                        yield return child;
            }
        }

        /// <summary>
        /// Like Types and Namespaces, this never returns null.
        /// </summary>
        public IElementCollection Globals
        {
            get
            {
                if (_GlobalsList == null)
                    return EmptyLiteElements.EmptyIElementCollection;
                return _GlobalsList;
            }
        }
        #endregion

        #endregion
    }
}
