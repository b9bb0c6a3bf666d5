/*
 * Loads one assembly's metadata scope and, while the load runs, records a descriptor for each
 * type, namespace, method, field, property and event row reported by the ScopeManager row-loaded
 * events. Types and members are keyed by metadata token, and namespaces by namespace hash code.
 * Load must run first: it sets the assembly and the root tree node. The stored descriptors then
 * let the code build the chain from a namespace or type down to any member, walk the tree along
 * that chain in FindTreeNode, and match source elements to metadata by name in
 * FindAppropriateInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.ZenmeRix.Collections;
using DevExpress.ZenmeRix.Decompiler;

namespace CR_DecompilerUI
{
    public class AssemblyItem
    {
        /// <summary>
        /// Location the scope is loaded from; the scope constructor copies it from scope.Location.
        /// </summary>
        private string _Path;
        /// <summary>
        /// Root node set by Load: an AssemblyTreeNode on success, a FailedAssemblyTreeNode when
        /// loading throws, and unchanged when the loader returns no assembly.
        /// </summary>
        private TreeNode _Tree;
        private IMetaDataScope _Scope;
        private PostLoadAction _PostAction;
        /// <summary>
        /// Set in Load's finally block, so it marks that a load was attempted, including one that
        /// failed.
        /// </summary>
        private bool _IsLoaded;
        /// <summary>
        /// One namespace descriptor per distinct namespace hash code, added the first time a type
        /// row with that hash arrives.
        /// </summary>
        private IDictionary _Namespaces = DictionaryFactory.CreateAdaptiveHash();
        /// <summary>
        /// Descriptor tables keyed by metadata token, filled only by the row-loaded handlers while
        /// events are subscribed.
        /// </summary>
        private IDictionary _Types = DictionaryFactory.CreateAdaptiveHash();
        private IDictionary _Methods = DictionaryFactory.CreateAdaptiveHash();
        private IDictionary _Events = DictionaryFactory.CreateAdaptiveHash();
        private IDictionary _Fields = DictionaryFactory.CreateAdaptiveHash();
        private IDictionary _Properties = DictionaryFactory.CreateAdaptiveHash();
        private IAssemblyInfo _Assembly;
        /// <summary>
        /// Type that most recently owned a looked-up event or property; checked before the full
        /// scan, so repeated lookups for members of one type skip the scan.
        /// </summary>
        private TypeDescriptor _LastTypeDescriptor;

        public AssemblyItem(string path)
            : this(path, null)
        {
        }
        public AssemblyItem(string path, PostLoadAction postAction)
        {
            _Path = path;
            _PostAction = postAction;
        }
        /// <summary>
        /// Keeps the given scope, so LoadAssembly uses it instead of reading the file at Location
        /// again.
        /// </summary>
        public AssemblyItem(IMetaDataScope scope) : this(scope.Location, null)
        {
            _Scope = scope;
        }
        /// <summary>
        /// Must be paired with UnsubscribeEvents; LoadAssembly does this in try/finally so the
        /// handlers are attached only for the duration of its own load.
        /// </summary>
        internal void SubscribeEvents()
        {
            ScopeManager.EventDefRowLoaded += new EventDefRowLoadedEventHandler(ScopeManager_EventDefRowLoaded);
            ScopeManager.FieldDefRowLoaded += new FieldDefRowLoadedEventHandler(ScopeManager_FieldDefRowLoaded);
            ScopeManager.MethodDefRowLoaded += new MethodDefRowLoadedEventHandler(ScopeManager_MethodDefRowLoaded);
            ScopeManager.PropertyDefRowLoaded += new PropertyDefRowLoadedEventHandler(ScopeManager_PropertyDefRowLoaded);
            ScopeManager.TypeDefRowLoaded += new TypeDefRowLoadedEventHandler(ScopeManager_TypeDefRowLoaded);
        }
        internal void UnsubscribeEvents()
        {
            ScopeManager.EventDefRowLoaded -= new EventDefRowLoadedEventHandler(ScopeManager_EventDefRowLoaded);
            ScopeManager.FieldDefRowLoaded -= new FieldDefRowLoadedEventHandler(ScopeManager_FieldDefRowLoaded);
            ScopeManager.MethodDefRowLoaded -= new MethodDefRowLoadedEventHandler(ScopeManager_MethodDefRowLoaded);
            ScopeManager.PropertyDefRowLoaded -= new PropertyDefRowLoadedEventHandler(ScopeManager_PropertyDefRowLoaded);
            ScopeManager.TypeDefRowLoaded -= new TypeDefRowLoadedEventHandler(ScopeManager_TypeDefRowLoaded);
        }
        /// <summary>
        /// The node receives this item rather than the assembly info; a null assembly gives a null
        /// node.
        /// </summary>
        private TreeNode BuildTree(IAssemblyInfo assemblyInfo, string assemblyPath)
        {
            if (assemblyInfo == null)
                return null;
            return new AssemblyTreeNode(this, assemblyPath);
        }
        /// <summary>
        /// Path is the owning type's path followed by the field's own descriptor.
        /// </summary>
        private IEnumerable<IDescriptor> CalculatePathToField(int token, IFieldInfo fieldInfo)
        {
            ITypeInfo parent = fieldInfo.ParentType;
            foreach (IDescriptor node in CalculateTreeNodesPath(parent))
                yield return node;
            yield return (IDescriptor)_Fields[token];
        }
        /// <summary>
        /// Accessors sit under their property or event, so a getter's path is the path of the first
        /// listed property (its type chain, then the property) followed by the getter; only index 0
        /// of Properties or Events is used.
        /// </summary>
        private IEnumerable<IDescriptor> CalculatePathToMethod(int token, IMethodInfo methodInfo)
        {
            if (methodInfo.IsPropertyGetter || methodInfo.IsPropertySetter)
            {
                IPropertyInfo property = methodInfo.Properties[0];
                foreach (IDescriptor node in CalculateTreeNodesPath(property))
                    yield return node;
            }
            else if (methodInfo.IsEventAddOn || methodInfo.IsEventFire || methodInfo.IsEventRemoveOn)
            {
                IEventInfo eventInfo = methodInfo.Events[0];
                foreach (IDescriptor node in CalculateTreeNodesPath(eventInfo))
                    yield return node;
            }
            else
            {
                ITypeInfo parent = methodInfo.ParentType;
                foreach (IDescriptor node in CalculateTreeNodesPath(parent))
                    yield return node;
            }
            yield return (IDescriptor)_Methods[token];
        }
        private IEnumerable<IDescriptor> CalculatePathToProperty(int token, IPropertyInfo propertyInfo)
        {
            ITypeInfo parent = propertyInfo.ParentType;
            foreach (IDescriptor node in CalculateTreeNodesPath(parent))
                yield return node;
            yield return (IDescriptor)_Properties[token];
        }
        private IEnumerable<IDescriptor> CalculatePathToEvent(int token, IEventInfo eventInfo)
        {
            ITypeInfo parent = eventInfo.ParentType;
            foreach (IDescriptor node in CalculateTreeNodesPath(parent))
                yield return node;
            yield return (IDescriptor)_Events[token];
        }
        /// <summary>
        /// Yields nothing if the token has no type descriptor. A top-level type (nil parent token)
        /// starts with its namespace; a nested type recurses through ParentType. Example: Inner
        /// nested in Outer in namespace N gives N, Outer, Inner.
        /// </summary>
        private IEnumerable<IDescriptor> CalculatePathToType(int token, ITypeInfo typeInfo)
        {
            TypeDescriptor typeDescriptor = (TypeDescriptor)_Types[token];
            if (typeDescriptor == null)
                yield break;
            if (IsNilToken(typeDescriptor.ParentToken))
                yield return (IDescriptor)_Namespaces[typeDescriptor.NamespaceHashCode];
            ITypeInfo parent = typeInfo.ParentType;
            if (parent != null)
            {
                foreach (IDescriptor node in CalculateTreeNodesPath(parent))
                    yield return node;
            }

            yield return typeDescriptor;
        }
        /// <summary>
        /// Info is passed by ref, so the type tests below see whatever GetToken leaves in it. Kinds
        /// are tested in the order method, field, property, event, type; any other kind yields an
        /// empty path.
        /// </summary>
        internal IEnumerable<IDescriptor> CalculateTreeNodesPath(IMetaDataInfo info)
        {
            int token = _Assembly.GetToken(ref info, true);
            IMethodInfo methodInfo = info as IMethodInfo;
            if (methodInfo != null)
            {
                foreach (IDescriptor path in CalculatePathToMethod(token, methodInfo))
                    yield return path;
            }
            else
            {
                IFieldInfo fieldInfo = info as IFieldInfo;
                if (fieldInfo != null)
                {
                    foreach (IDescriptor path in CalculatePathToField(token, fieldInfo))
                        yield return path;
                }
                else
                {
                    IPropertyInfo propertyInfo = info as IPropertyInfo;
                    if (propertyInfo != null)
                    {
                        foreach (IDescriptor path in CalculatePathToProperty(token, propertyInfo))
                            yield return path;
                    }
                    else
                    {
                        IEventInfo eventInfo = info as IEventInfo;
                        if (eventInfo != null)
                        {
                            foreach (IDescriptor path in CalculatePathToEvent(token, eventInfo))
                                yield return path;
                        }
                        else
                        {
                            ITypeInfo typeInfo = info as ITypeInfo;
                            if (typeInfo != null)
                            {
                                foreach (IDescriptor path in CalculatePathToType(token, typeInfo))
                                    yield return path;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Namespace, type and member nodes carry descriptors; any other node, such as the assembly
        /// root, gives null.
        /// </summary>
        internal static IDescriptor GetDescriptor(TreeNode node)
        {
            NamespaceTreeNode namespaceNode = node as NamespaceTreeNode;
            if (namespaceNode != null)
                return namespaceNode.Descriptor;
            TypeTreeNode typeNode = node as TypeTreeNode;
            if (typeNode != null)
                return typeNode.Descriptor;
            MemberTreeNode memberNode = node as MemberTreeNode;
            if (memberNode != null)
                return memberNode.Descriptor;
            return null;
        }
        /// <summary>
        /// Event and property descriptors receive this item, while field, method and type
        /// descriptors are built from the row arguments alone. IDictionary.Add rejects a key
        /// already present, so a repeated token fails here.
        /// </summary>
        private void ScopeManager_EventDefRowLoaded(object sender, EventDefRowLoadedEventArgs ea)
        {
            MemberDescriptor descriptor = new EventDescriptor(ea, this);
            _Events.Add(descriptor.Token, descriptor);
        }
        private void ScopeManager_FieldDefRowLoaded(object sender, FieldDefRowLoadedEventArgs ea)
        {
            MemberDescriptor descriptor = new FieldDescriptor(ea);
            _Fields.Add(descriptor.Token, descriptor);
        }
        private void ScopeManager_MethodDefRowLoaded(object sender, MethodDefRowLoadedEventArgs ea)
        {
            MemberDescriptor descriptor = new MethodDescriptor(ea);
            _Methods.Add(descriptor.Token, descriptor);
        }
        private void ScopeManager_PropertyDefRowLoaded(object sender, PropertyDefRowLoadedEventArgs ea)
        {
            MemberDescriptor descriptor = new PropertyDescriptor(ea, this);
            _Properties.Add(descriptor.Token, descriptor);
        }
        /// <summary>
        /// The namespace descriptor reuses the type's hash code as its key, which is the key
        /// CalculatePathToType and GetParentDescriptor later look up.
        /// </summary>
        private void ScopeManager_TypeDefRowLoaded(object sender, TypeDefRowLoadedEventArgs ea)
        {
            TypeDescriptor typeDescriptor = new TypeDescriptor(ea);
            _Types.Add(typeDescriptor.Token, typeDescriptor);
            if (!_Namespaces.Contains(typeDescriptor.NamespaceHashCode))
            {
                NamespaceDescriptor namespaceDescriptor = new NamespaceDescriptor(ea.Namespace, typeDescriptor.NamespaceHashCode);
                _Namespaces.Add(namespaceDescriptor.NamespaceHashCode, namespaceDescriptor);
            }

        }
        /// <summary>
        /// The subscription window covers only the scope load and the Assembly read. An exception
        /// propagates to the caller after the handlers are detached, and no scope yields null.
        /// </summary>
        public IAssemblyInfo LoadAssembly()
        {
            try
            {
                SubscribeEvents();
                if (_Scope == null)
                    _Scope = AssemblyResolver.Instance.LoadScopeFromFile(_Path);
                if (_Scope == null)
                    return null;
                return _Scope.Assembly;
            }
            finally
            {
                UnsubscribeEvents();
            }
        }
        /// <summary>
        /// _Assembly is cleared first, so a failed attempt cannot leave an earlier assembly in
        /// place.
        /// </summary>
        public void Load()
        {
            try
            {
                _Assembly = null;
                try
                {
                    _Assembly = LoadAssembly();
                }
                catch (Exception e)
                {
                    // On failure _Assembly stays null and the tree shows the error message instead
                    // of content.
                    _Tree = new FailedAssemblyTreeNode(_Path, e.Message);
                    return;
                }
                if (_Assembly != null)
                {
                    _Tree = BuildTree(_Assembly, _Path);
                }
            }
            finally
            {
                _IsLoaded = true;
            }
        }
        public void Clear() { }
        public IAssemblyInfo Assembly
        {
            get { return _Assembly; }
        }
        /// <summary>
        /// Reads through _Scope rather than _Assembly, so it has a value whenever a scope is set,
        /// even before Load; otherwise it returns an empty string.
        /// </summary>
        public string AssemblyFullName
        {
            get
            {
                if (_Scope == null)
                    return String.Empty;
                IAssemblyInfo assembly = _Scope.Assembly;
                if (assembly == null)
                    return String.Empty;
                return assembly.FullName;
            }
        }
        /// <summary>
        /// Same fallbacks as AssemblyFullName: an empty string when there is no scope or assembly.
        /// </summary>
        public string AssemblyName
        {
            get
            {
                if (_Scope == null)
                    return String.Empty;
                IAssemblyInfo assembly = _Scope.Assembly;
                if (assembly == null)
                    return String.Empty;
                return assembly.Name;
            }
        }
        public PostLoadAction PostLoadAction
        {
            get { return _PostAction; }
        }
        public bool IsLoaded
        {
            get { return _IsLoaded; }
        }
        public TreeNode Tree
        {
            get { return _Tree; }
        }
        public IMetaDataScope Scope
        {
            get { return _Scope; }
            // Internal setter; a scope assigned before Load is reused by LoadAssembly instead of
            // reloading from FilePath.
            internal set { _Scope = value; }
        }
        public string FilePath
        {
            get { return _Path; }
        }
        /// <summary>
        /// Enumeration order follows the dictionary's own ordering, not metadata row order.
        /// </summary>
        internal IEnumerable<NamespaceDescriptor> EnumerateNamespaces()
        {
            foreach (NamespaceDescriptor descriptor in _Namespaces.Values)
                yield return descriptor;
        }
        internal IEnumerable<TypeDescriptor> EnumerateTypes()
        {
            foreach (TypeDescriptor descriptor in _Types.Values)
                yield return descriptor;
        }
        internal IEnumerable<MemberDescriptor> EnumerateFields()
        {
            foreach (MemberDescriptor descriptor in _Fields.Values)
                yield return descriptor;
        }
        internal IEnumerable<MemberDescriptor> EnumerateMethods()
        {
            foreach (MemberDescriptor descriptor in _Methods.Values)
                yield return descriptor;
        }
        internal IEnumerable<MemberDescriptor> EnumerateProperties()
        {
            foreach (MemberDescriptor descriptor in _Properties.Values)
                yield return descriptor;
        }
        /// <summary>
        /// Yields the type's property descriptors in the order of its token array; an empty
        /// sequence if the array is null. A token with no loaded descriptor throws
        /// InvalidOperationException partway through enumeration.
        /// </summary>
        internal IEnumerable<MemberDescriptor> EnumerateProperties(TypeDescriptor typeDescriptor)
        {
            if (typeDescriptor.Properties == null)
                yield break;
            int[] arrayOfTokens = typeDescriptor.Properties;
            for (int i = 0; i < arrayOfTokens.Length; i++)
            {
                int token = arrayOfTokens[i];
                MemberDescriptor descriptor = (MemberDescriptor)_Properties[token];
                if (descriptor == null)
                    throw new InvalidOperationException();
                yield return descriptor;
            }
        }
        internal IEnumerable<MemberDescriptor> EnumerateEvents()
        {
            foreach (MemberDescriptor descriptor in _Events.Values)
                yield return descriptor;
        }
        /// <summary>
        /// Same contract as the typed EnumerateProperties, applied to the type's event tokens.
        /// </summary>
        internal IEnumerable<MemberDescriptor> EnumerateEvents(TypeDescriptor typeDescriptor)
        {
            if (typeDescriptor.Events == null)
                yield break;
            int[] arrayOfTokens = typeDescriptor.Events;
            for (int i = 0; i < arrayOfTokens.Length; i++)
            {
                int token = arrayOfTokens[i];
                MemberDescriptor descriptor = (MemberDescriptor)_Events[token];
                if (descriptor == null)
                    throw new InvalidOperationException();
                yield return descriptor;
            }
        }
        /// <summary>
        /// Walks down from _Tree, so a successful Load is required. For each path step it takes the
        /// first child whose descriptor is the same instance (interface == compares references); if
        /// none matches, the node stays put and the next step searches from there. The final
        /// MatchInfos check rejects any node reached by such a partial walk.
        /// </summary>
        public TreeNode FindTreeNode(IMetaDataInfo info)
        {
            IEnumerable<IDescriptor> pathToNode = CalculateTreeNodesPath(info);
            TreeNode node = _Tree;
            foreach (IDescriptor descriptor in pathToNode)
            {
                foreach (TreeNode child in node.Children)
                {
                    IDescriptor childDescriptor = GetDescriptor(child);
                    if (childDescriptor != null && descriptor == childDescriptor)
                    {
                        node = child;
                        break;
                    }
                }
            }
            if (DecompilerHelper.MatchInfos(node.Info, info))
                return node;
            return null;
        }
        /// <summary>
        /// The kind checks do not stop early, so an element implementing several interfaces uses
        /// the last matching table; enum elements search the field table. The cheap name comparison
        /// filters first, then the token lookup and MatchInfoAndElement confirm; the first
        /// confirmed info wins.
        /// </summary>
        public IMetaDataInfo FindAppropriateInfo(IElement element)
        {
            IEnumerable<IDescriptor> descriptors = null;
            if (element is ITypeElement)
                descriptors = EnumerateTypes();
            if (element is IMethodElement)
                descriptors = EnumerateMethods();
            if (element is IEventElement)
                descriptors = EnumerateEvents();
            if (element is IPropertyElement)
                descriptors = EnumerateProperties();
            if (element is IFieldElement || element is IEnumElement)
                descriptors = EnumerateFields();
            if (descriptors == null)
                return null;
            foreach (IDescriptor descriptor in descriptors)
            {
                if (descriptor.Name == element.Name)
                {
                    IMetaDataInfo info = Assembly.FindInfoByToken(descriptor.Token, null, 0);
                    if (DecompilerHelper.MatchInfoAndElement(info, element))
                        return info;
                }
            }
            return null;
        }
        /// <summary>
        /// The low 24 bits of a metadata token hold the row index and the high byte the table, so
        /// 0x02000000 is nil while 0x02000001 is not.
        /// </summary>
        public static bool IsNilToken(int token) { return (token & 0xFFFFFF) == 0; }
        /// <summary>
        /// Returns 0 when no loaded type lists the event, which IsNilToken treats as nil.
        /// </summary>
        internal int FindParentTokenForEvent(int eventToken)
        {
            if ((_LastTypeDescriptor != null) && _LastTypeDescriptor.HasEvent(eventToken))
                return _LastTypeDescriptor.Token;
            foreach (TypeDescriptor typeDescriptor in EnumerateTypes())
                if (typeDescriptor.HasEvent(eventToken))
                {
                    _LastTypeDescriptor = typeDescriptor;
                    return typeDescriptor.Token;
                }
            return 0;
        }
        /// <summary>
        /// Same cache-then-scan lookup as FindParentTokenForEvent, for properties.
        /// </summary>
        internal int FindParentTokenForProperty(int propertyToken)
        {
            if ((_LastTypeDescriptor != null) && _LastTypeDescriptor.HasProperty(propertyToken))
                return _LastTypeDescriptor.Token;
            foreach (TypeDescriptor typeDescriptor in EnumerateTypes())
                if (typeDescriptor.HasProperty(propertyToken))
                {
                    _LastTypeDescriptor = typeDescriptor;
                    return typeDescriptor.Token;
                }
            return 0;
        }
        /// <summary>
        /// Members map to their owning type through ParentToken. Nested types map to their
        /// enclosing type, and top-level types map to their namespace. A missing key comes back as
        /// null, the same convention CalculatePathToType relies on.
        /// </summary>
        internal IDescriptor GetParentDescriptor(IMetaDataDescriptor descriptor)
        {
            TypeDescriptor typeDescriptor = descriptor as TypeDescriptor;
            if (typeDescriptor == null)
                return _Types[descriptor.ParentToken] as IDescriptor;
            if (!IsNilToken(typeDescriptor.ParentToken))
                return _Types[descriptor.ParentToken] as IDescriptor;
            return _Namespaces[typeDescriptor.NamespaceHashCode] as IDescriptor;
        }
        /// <summary>
        /// Recurses up the parent chain, appending each metadata parent's name. Example: for a
        /// member of Inner nested in Outer, the result is qualifier(Outer) + ".Outer" + ".Inner".
        /// Recursion stops at a parent that is not an IMetaDataDescriptor, returning its Name, or
        /// at a missing parent, returning an empty string.
        /// </summary>
        internal string GetNameQualifier(IMetaDataDescriptor descriptor)
        {
            IDescriptor parent = GetParentDescriptor(descriptor);
            IMetaDataDescriptor metaDataDescriptor = parent as IMetaDataDescriptor;
            if (metaDataDescriptor != null)
                return String.Format("{0}.{1}", GetNameQualifier(metaDataDescriptor), metaDataDescriptor.Name);
            if (parent == null)
                return string.Empty;
            return parent.Name;
        }
        /// <summary>
        /// Delegates to the loaded assembly, so it needs a Load that produced one.
        /// </summary>
        public int GetMetaDataFlags(int token)
        {
            return _Assembly.GetMetaDataFlags(token);
        }
    }
}
