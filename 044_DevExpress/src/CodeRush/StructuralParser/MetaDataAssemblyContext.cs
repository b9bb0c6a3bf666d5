using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.General;

namespace DevExpress.CodeRush.StructuralParser
{
    internal class MetaDataAssemblyContext
    {
        #region Lazy inits
        /// <summary>
        /// Indexed by the first character of a name; the entries for '$', '&lt;' and '?' are true.
        /// </summary>
        private static bool[] _InvalidChars = BuildInvalidChars();        
        #endregion
        
        HybridObjectStorage _Namespaces;
        HybridObjectStorage _Types;
        HybridObjectStorage _ChildNamespaces;
        IMetaDataScope _Scope;
        LiteMetaDataConverter _Converter;
        /// <summary>
        /// When set, IsInvalidType accepts every type, so no name filtering happens.
        /// </summary>
        bool _LoadInvalidTypes;

        /// <summary>
        /// LoadTypes replaces these storages with fresh ones, so each Load starts from empty
        /// indexes.
        /// </summary>
        public MetaDataAssemblyContext(IMetaDataScope scope)
        {
            this._Scope = scope;            
            this._Namespaces = new HybridObjectStorage();
            this._Types = new HybridObjectStorage();
            this._ChildNamespaces = new HybridObjectStorage();
        }


        #region Properties
        IMetaDataScope Scope
        {
            get { return this._Scope; }
        }

        LiteMetaDataConverter Converter
        {
            get { return this._Converter; }
        }

        internal bool LoadInvalidTypes
        {
            get { return this._LoadInvalidTypes; }
            set { this._LoadInvalidTypes = value; }
        }

        public HybridObjectStorage Namespaces
        {
            get { return this._Namespaces; }
        }

        public HybridObjectStorage Types
        {
            get { return this._Types; }
        }

        public HybridObjectStorage ChildNamespaces
        {
            get { return this._ChildNamespaces; }
        }
        #endregion

        #region Static methods
        static bool[] BuildInvalidChars()
        {
            bool[] result = new bool[256];
            result['$'] = true;
            result['<'] = true;
            result['?'] = true;
            return result;
        }
        #endregion
        
        /// <summary>
        /// A null type or a type with no full name counts as visible. Any other type is judged by
        /// the scope's IsInvisibleType.
        /// </summary>
        private bool IsInvisibleType(ITypeInfo type)
        {
            if (type == null)
                return false;

            string fullTypeName = type.FullName;
            if (string.IsNullOrEmpty(fullTypeName))
                return false;

            return this.Scope.IsInvisibleType(fullTypeName);
        }

        private bool IsInvalidType(ITypeInfo type)
        {
            if (this.LoadInvalidTypes)
                return false;

            // A null type counts as invalid unless LoadInvalidTypes is set.
            if (type == null || IsInvalidName(type.NestedName))
                return true;

            // Nested (child) types are also checked by full name, so a generated outer name
            // rejects them too.
            if (type.IsNested && IsInvalidName(type.FullName))
                return true;

            return false;
        }

        /// <summary>
        /// Only the first character decides. Below 256 the table is used, so "&lt;Module&gt;" is
        /// invalid while "_Helper" and "List" are not. Above 255, a letter passes and anything else
        /// fails. A null or empty name is treated as valid.
        /// </summary>
        static bool IsInvalidName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;

            char curChar = name[0];
            if (curChar < _InvalidChars.Length)
                return _InvalidChars[curChar];

            return !char.IsLetter(curChar);
        } 

        /// <summary>
        /// Records name as a child of its parent and then recurses upward. For example, A.B.C adds
        /// A.B.C under A.B, then A.B under A, and stops at A because it has no dot. A name without
        /// a dot is never stored as anyone's child, and duplicates are skipped, so a namespace seen
        /// from many types is stored once.
        /// </summary>
        private void CollectChildNamespace(string name)
        {
            if (name == null || name.Length == 0)
                return;

            int lastIndex = name.LastIndexOf('.');
            if (lastIndex < 0)
                return;

            string parentName = name.Substring(0, lastIndex);

            Hashtable subTable = ChildNamespaces[parentName] as Hashtable;
            if (subTable != null)
            {
                if (!subTable.ContainsKey(name))
                    subTable.Add(name, name);
            }
            else
            {
                subTable = new Hashtable();
                subTable.Add(name, name);
                ChildNamespaces.Add(parentName, subTable);
            }

            this.CollectChildNamespace(parentName);
        }

        /// <summary>
        /// The out arrays start empty, not null. Nested types are filtered out of the namespace's
        /// table, so only top-level types are returned. Returns true when the namespace has either
        /// top-level types or child namespaces; a namespace holding only nested types gives false.
        /// </summary>
        private bool GetNamespace(string fullName, bool caseSensitive, out ITypeInfo[] types, out string[] childNamespaces)
        {
            types = new ITypeInfo[0];
            childNamespaces = new string[0];

            object namespaceDictionary = this.Namespaces.Get(fullName, caseSensitive);
            if (namespaceDictionary != null)
            {
                Hashtable typesCollection = (Hashtable)namespaceDictionary;
                ICollection typesInfoCollection = typesCollection.Values;
                ArrayList convetedTypes = new ArrayList();
                IEnumerator iTypesInfo = typesInfoCollection.GetEnumerator();
                while(iTypesInfo.MoveNext())
                {
                    ITypeInfo type = iTypesInfo.Current as ITypeInfo;
                    if (type != null && !type.IsNested)
                        convetedTypes.Add(type);
                }
                types = new ITypeInfo[convetedTypes.Count];
                convetedTypes.CopyTo(types);
            }

            object childNamespacesDictionary = this.ChildNamespaces.Get(fullName, caseSensitive);
            if (childNamespacesDictionary != null)
            {
                ICollection childNamespacesCollection = ((Hashtable)childNamespacesDictionary).Values;
                childNamespaces = new string[childNamespacesCollection.Count];
                childNamespacesCollection.CopyTo(childNamespaces, 0);
            }
            
            return (types.Length != 0 || childNamespaces.Length != 0);
        }
        /// <summary>
        /// Both outs are null when the name isn't indexed. nestedTypes is also null for an indexed
        /// type with no nested types, because TypeInfoWrapper returns null in that case.
        /// </summary>
        private bool GetTypeInfo(string fullName, bool caseSensitive, out ITypeInfo type, out ITypeInfo[] nestedTypes)
        {
            type = null;
            nestedTypes = null;

            object obj = this.Types.Get(fullName, !caseSensitive);
            if (obj != null)
            {
                type = ((TypeInfoWrapper)obj).Type;
                nestedTypes = ((TypeInfoWrapper)obj).NestedTypes;
            }
            return (type != null);
        }

        private bool GetMetaDataItem(string fullName, LanguageElementType elementType, bool caseSensitive, out MetaDataItem item)
        {
            item = null;
            // The element type picks the lookup: Namespace searches the namespace indexes, and
            // every other element type searches only the type index.
            if (elementType == LanguageElementType.Namespace)
            {
                ITypeInfo[] types;
                string[] childNamespaces;
                if (this.GetNamespace(fullName, caseSensitive, out types, out childNamespaces))
                {
                    item = new MetaDataItem(types, childNamespaces);
                    return true;
                }
            }
            else
            {
                ITypeInfo type;
                ITypeInfo[] nestedTypes;
                if (this.GetTypeInfo(fullName, caseSensitive, out type, out nestedTypes))
                {
                    item = new MetaDataItem(type, nestedTypes);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Without an element type, the type index is tried first, so a name present as both a type
        /// and a namespace yields the type.
        /// </summary>
        private bool GetMetaDataItem(string fullName, bool caseSensitive, out MetaDataItem item)
        {
            item = null;

            ITypeInfo type;
            ITypeInfo[] nestedTypes;
            if (this.GetTypeInfo(fullName, caseSensitive, out type, out nestedTypes))
            {
                item = new MetaDataItem(type, nestedTypes);
                return true;
            }

            ITypeInfo[] types;
            string[] childNamespaces;
            if (this.GetNamespace(fullName, caseSensitive, out types, out childNamespaces))
            {
                item = new MetaDataItem(types, childNamespaces);
                return true;
            }
            return false;
        }
        /// <summary>
        /// The indexes only confirm that the namespace has content. The element itself comes from
        /// LiteModelUtils.RequestMetaDataNamespace on the collector.
        /// </summary>
        private INamespaceElement BuildNamespace(IElementCollection collector, string fullName, bool caseSensitive)
        {
            ITypeInfo[] types;
            string[] childNamespaces;
            if (this.GetNamespace(fullName, caseSensitive, out types, out childNamespaces))
            {
                return (INamespaceElement)LiteModelUtils.RequestMetaDataNamespace(collector, fullName);
            }
            return null;
        }
        /// <summary>
        /// For a type with nested types, an element already in the collector under the same full
        /// name is returned instead of converting again. Otherwise the converter builds a new
        /// element, so Converter must be set.
        /// </summary>
        private IElement BuildType(IElementCollection collector, string fullName, bool caseSensitive)
        {
            ITypeInfo type;
            ITypeInfo[] nestedTypes;
            if (!this.GetTypeInfo(fullName, caseSensitive, out type, out nestedTypes))
                return null;

            if (type == null)
                return null;

            if (nestedTypes != null && nestedTypes.Length != 0)
            {
                ITypeElement typeElement = LiteModelUtils.FindElementByFullName(collector, fullName, caseSensitive) as ITypeElement;
                if (typeElement != null)
                    return typeElement;
            }

            return this.Converter.BuildType(collector, type);
        }

        /// <summary>
        /// Tries a type first and then a namespace. An empty name, or any exception along the way,
        /// yields null.
        /// </summary>
        private IElement BuildNewElement(IElementCollection collector, string fullName, bool caseSensitive)
        {
            if (fullName == null || fullName.Length == 0)
                return null;

            try
            {
                IElement resultElement = this.BuildType(collector, fullName, caseSensitive);
                if (resultElement != null)
                    return resultElement;

                INamespaceElement resultNamespace = this.BuildNamespace(collector, fullName, caseSensitive);
                if (resultNamespace != null)
                    return resultNamespace;
            }
            catch
            {

            }
            return null;
        }        



        /// <summary>
        /// Fills all three indexes in one pass over the module's types. Invalid types are skipped
        /// entirely. Invisible types stay out of the type index but still enter the namespace
        /// indexes.
        /// </summary>
        private void LoadTypes()
        {
            this._Namespaces = new HybridObjectStorage();
            this._Types = new HybridObjectStorage();
            this._ChildNamespaces = new HybridObjectStorage();

            if (this.Scope == null)
                return;

            IModuleInfo module = this.Scope.Module;
            ITypeInfo[] metaDataTypes = module.Types;

            foreach (ITypeInfo type in metaDataTypes)
            {
                if (type == null || this.IsInvalidType(type))
                {
                    continue;
                }

                if (!this.IsInvisibleType(type))
                {
                    string typeName = type.FullName;
                    // Nested types are keyed by MetaDataUtils.GetFullTypeName, and so is a nested
                    // parent, so the parent key here matches the key that parent gets on its own
                    // pass. The parent's wrapper is created on demand, even before or without that
                    // pass, and the nested type is appended to it.
                    if (type.IsNested)
                    {
                        typeName = MetaDataUtils.GetFullTypeName(type);
                        ITypeInfo parentType = type.ParentType;
                        string parentName = parentType.FullName;
                        if (parentType.IsNested)
                        {
                            parentName = MetaDataUtils.GetFullTypeName(parentType);
                        }
                        if (parentName == null)
                        {
                            parentName = string.Empty;
                        }
                        object parentInfoObject = this._Types[parentName];
                        TypeInfoWrapper parentInfo = null;
                        if (parentInfoObject == null)
                        {
                            parentInfo = new TypeInfoWrapper(parentType);
                            this._Types.Add(parentName, parentInfo);
                        }
                        else
                        {
                            parentInfo = (TypeInfoWrapper)parentInfoObject;
                        }
                        parentInfo.AddNestedType(type);
                    }
                    if (typeName == null)
                    {
                        typeName = string.Empty;
                    }
                    // The wrapper is added only if the key is absent, so a wrapper created earlier
                    // for a parent keeps the nested types already added to it. A later type with
                    // the same key is not stored.
                    object typeInfoObject = this._Types[typeName];
                    if (typeInfoObject == null)
                    {
                        this._Types.Add(typeName, new TypeInfoWrapper(type));
                    }
                }

                string fileNamespace = type.Namespace;
                if (fileNamespace == null)
                {
                    fileNamespace = string.Empty;
                }

                // Within a namespace, types are keyed by simple name and the first one wins.
                // Nested types are stored here too; GetNamespace filters them out.
                Hashtable namespaceTable = null;
                object namespaceObject = this._Namespaces[fileNamespace];
                if (namespaceObject != null)
                {
                    namespaceTable = (Hashtable)namespaceObject;
                    namespaceObject = namespaceTable[type.Name];
                    if (namespaceObject == null)
                    {
                        namespaceTable.Add(type.Name, type);
                    }
                }
                else
                {
                    namespaceTable = new Hashtable();
                    namespaceTable.Add(type.Name, type);
                    this._Namespaces.Add(fileNamespace, namespaceTable);
                }

                // An empty namespace is ignored by CollectChildNamespace, so global types add no
                // child entries.
                this.CollectChildNamespace(fileNamespace);
            }
        }
        /// <summary>
        /// Each name is built as a type and then given its members. A failure on one name is logged
        /// and the loop goes on with the next.
        /// </summary>
        private void SetTypes(IElementCollection rootElements, string[] names, bool caseSensitive)
        {
            if (names == null)
                return;

            for (int i = 0, count = names.Length; i < count; i++)
            {
                try
                {
                    string elementName = names[i];
                    if (string.IsNullOrEmpty(elementName))
                        continue;

                    IElement element = this.BuildType(rootElements, elementName, caseSensitive);
                    BuildChildren(elementName, element);
                }
                catch (Exception exception)
                {
                    Log.SendException(exception);
                }
            }
        }
        /// <summary>
        /// Empty names are skipped. The names come from the namespace index, and one holding only
        /// nested types fails the check in BuildNamespace and gets no element.
        /// </summary>
        private void SetNamespaces(IElementCollection rootElements, string[] names, bool caseSensitive)
        {
            if (names == null)
                return;

            for (int i = 0, count = names.Length; i < count; i++)
            {
                string elementName = names[i];
                if (string.IsNullOrEmpty(elementName))
                    continue;
                this.BuildNamespace(rootElements, elementName, caseSensitive);
            }
        }

        /// <summary>
        /// Only a LiteMetaDataTypeElement whose name resolves to a type item gets children;
        /// namespaces and other elements are left as they are. The item supplies the members, with
        /// accessor-named methods already left out by MetaDataItem.
        /// </summary>
        private void BuildChildren(string fullName, IElement element)
        {
            LiteElement liteElement = element as LiteElement;
            if (liteElement == null)
                return;

            MetaDataItem mataDataItem;
            if (!this.GetMetaDataItem(fullName, liteElement.ElementType, true, out mataDataItem))
                return;

            if (mataDataItem.IsNamespace)
                return;

            LiteMetaDataTypeElement typeElement = liteElement as LiteMetaDataTypeElement;
            if (typeElement == null)
                return;

            LiteMetaDataConverter converter = this.Converter;
            converter.BuildTypeChildren(typeElement, mataDataItem.Type, mataDataItem.Members, null);
        }

        public void Load(IElementCollection rootElements)
        {
            try
            {
                if (ParserServices.HasDecompilerService)
                    ParserServices.DecompilerService.InitCaching();

                this._Converter = new LiteMetaDataConverter(new GlobalStringStorage());
                this.LoadTypes();
                const bool caseSensitive = true;
                // Namespaces are requested before any type is built. Both name lists come from the
                // freshly filled indexes.
                string[] names = this.Namespaces.GetAllNames(caseSensitive);
                this.SetNamespaces(rootElements, names, caseSensitive);

                names = this.Types.GetAllNames(caseSensitive);
                this.SetTypes(rootElements, names, caseSensitive);
                
            }
            finally
            {
                if (ParserServices.HasDecompilerService)
                    ParserServices.DecompilerService.StopCaching();

                this._Converter = null;
            }
        }
    }
}
