/*
 * Builds the tree node for one metadata type and the code element that shows the type's outline.
 * Children are loaded lazily: the nested types, fields, methods, properties and events are each
 * found by scanning the assembly item's descriptors for entries whose parent token matches this
 * type's token, and each list is cached and sorted on first access. The Methods list must be built
 * before Properties or Events, because building it fills the accessor table that those two read to
 * attach getters, setters and add/remove methods. GetElement separately renders the type into a
 * language element: members are grouped under heading comments and shown without bodies, and every
 * element is recorded in the cache against its metadata.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.ZenmeRix.Decompiler;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Base;
using DevExpress.CodeRush.Common;
using DevExpress.Refactor;
using DevExpress.CodeRush.VSCore;
using DevExpress.ZenmeRix.Collections;

namespace CR_DecompilerUI
{
    class TypeTreeNode : DetailsTreeNode
    {
        /// <summary>
        /// Type name compared against by IsModuleClass; a type with this name yields no language
        /// element from GetElement.
        /// </summary>
        const string STR_ModuleClassName = "<Module>";

        DetailsTreeNode _BaseTypes;
        DetailsTreeNode _DerivedTypes;
        AssemblyItem _AssemblyItem;
        ITypeInfo _Type;
        TypeDescriptor _TypeDescriptor;
        List<TreeNode> _Fields;
        List<TreeNode> _Methods;
        /// <summary>
        /// Maps an accessor method's info to its MethodTreeNode. It is filled only as a side effect
        /// of the Methods getter, and Properties and Events look up getters, setters and add/remove
        /// methods here.
        /// </summary>
        Hashtable _Accessors;
        List<TreeNode> _Properties;
        List<TreeNode> _Events;
        List<TreeNode> _NestedTypes;
        /// <summary>
        /// Null until IsModuleClass is first read, then caches the name comparison.
        /// </summary>
        bool? _IsModuleClass;
        public TypeTreeNode(ITypeInfo type, TypeDescriptor typeDescriptor, AssemblyItem assemblyItem) :
            base(type.GetDisplayText(DisplayTextOptions.NameOnly),
                 IconHelper.GetTypeIconIndex(type),
                 TypeChildCollector)
        {
            _Type = type;
            _TypeDescriptor = typeDescriptor;
            _AssemblyItem = assemblyItem;
            // The base and derived type group nodes are created up front because
            // TypeChildCollector yields them first, ahead of any member list.
            _BaseTypes = GetBaseTypesNode();
            _DerivedTypes = GetDerivedTypesNode();
            // Sorting is turned off so the children keep the grouping order TypeChildCollector
            // produces.
            this.SortChildren = false;
        }
        /// <summary>
        /// Picks the node class from the runtime kind of the metadata. Any kind other than field,
        /// method, property or event throws InvalidOperationException, so EnumerateMembers must
        /// only be fed those four descriptor kinds.
        /// </summary>
        static TreeNode CreateMemberTreeNode(MemberDescriptor memberDescriptor, IMetaDataInfo memberInfo)
        {
            if (memberInfo is IFieldInfo)
                return new FieldTreeNode(memberDescriptor, (IFieldInfo)memberInfo);
            if (memberInfo is IMethodInfo)
                return new MethodTreeNode(memberDescriptor, (IMethodInfo)memberInfo);
            if (memberInfo is IPropertyInfo)
                return new PropertyTreeNode(memberDescriptor, (IPropertyInfo)memberInfo);
            if (memberInfo is IEventInfo)
                return new EventTreeNode(memberDescriptor, (IEventInfo)memberInfo);
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Scans every type in the assembly item and keeps those whose parent token is this type's
        /// token. The whole assembly is walked once per first access, and the NestedTypes getter
        /// caches the result.
        /// </summary>
        IEnumerable<TreeNode> EnumerateNestedTypes()
        {
            foreach (TypeDescriptor descriptor in _AssemblyItem.EnumerateTypes())
            {
                if (descriptor.ParentToken != _TypeDescriptor.Token)
                    continue;
                ITypeInfo type = (ITypeInfo)_AssemblyItem.Assembly.FindInfoByToken(descriptor.Token, null, 0);
                yield return new TypeTreeNode(type, descriptor, _AssemblyItem);
            }
        }
        /// <summary>
        /// Keeps only descriptors owned by this type and resolves each one to metadata through the
        /// owning parent token. A null input yields nothing, and a token that resolves to null is
        /// skipped rather than raising the exception in CreateMemberTreeNode.
        /// </summary>
        static IEnumerable<TreeNode> EnumerateMembers(TypeTreeNode typeTreeNode, IEnumerable<MemberDescriptor> enumeratedMembers)
        {
            if (enumeratedMembers == null)
                yield break;
            foreach (MemberDescriptor descriptor in enumeratedMembers)
            {
                if (descriptor.ParentToken != typeTreeNode._TypeDescriptor.Token)
                    continue;
                IMetaDataInfo info = typeTreeNode._AssemblyItem.Assembly.FindInfoByToken(descriptor.Token, null, descriptor.ParentToken);
                if (info == null)
                    continue;
                yield return CreateMemberTreeNode(descriptor, info);
            }
        }
        /// <summary>
        /// Child collector passed to the base constructor. The yield order fixes the display order:
        /// base types, derived types, nested types, fields, methods, properties, events. Methods is
        /// evaluated before Properties and Events, which is what makes _Accessors available to
        /// them. Nodes that are not TypeTreeNode get no children.
        /// </summary>
        static IEnumerable<TreeNode> TypeChildCollector(TreeNode info)
        {
            var interfacesNode = info as TypeTreeNode;
            if (interfacesNode != null)
            {
                yield return interfacesNode._BaseTypes;
                yield return interfacesNode._DerivedTypes;
                foreach (var nestedType in interfacesNode.NestedTypes)
                    yield return nestedType;
                foreach (var field in interfacesNode.Fields)
                    yield return field;
                foreach (var method in interfacesNode.Methods)
                    yield return method;
                foreach (var property in interfacesNode.Properties)
                    yield return property;
                foreach (var evt in interfacesNode.Events)
                    yield return evt;
            }
        }

        /// <summary>
        /// Splits method nodes by whether their info lists any associated property or event. Plain
        /// methods are returned, and accessors are moved into the new table keyed by their
        /// IMethodInfo, so accessors never show as separate method children.
        /// </summary>
        List<TreeNode> FilterAccessors(IEnumerable<TreeNode> methods, out Hashtable accessors)
        {
            List<TreeNode> actualMethods = new List<TreeNode>();
            accessors = DictionaryFactory.CreateAdaptiveHash();
            foreach (TreeNode node in methods)
            {
                IMethodInfo methodInfo = (IMethodInfo)node.Info;
                if ((methodInfo.Properties == null || methodInfo.Properties.Length == 0) &&
                    (methodInfo.Events == null || methodInfo.Events.Length == 0))
                    actualMethods.Add(node);
                else
                    accessors.Add(methodInfo, node);
            }
            return actualMethods;
        }
        void AttachPropertyAccessors(List<TreeNode> members)
        {
            foreach (TreeNode member in members)
            {
                PropertyTreeNode property = member as PropertyTreeNode;
                if (property != null)
                {
                    IPropertyInfo info = (IPropertyInfo)property.Info;
                    // The getter is only looked up when the property is readable; a table miss
                    // gives null and leaves the property without a getter.
                    MethodTreeNode getter = info.CanRead ? (MethodTreeNode)_Accessors[info.GetMethod] : null;
                    MethodTreeNode setter = info.CanWrite ? (MethodTreeNode)_Accessors[info.SetMethod] : null;
                    if (getter != null)
                        property.SetGetter(getter);
                    if (setter != null)
                        property.SetSetter(setter);
                }
            }
        }
        void AttachEventAccessors(List<TreeNode> members)
        {
            foreach (TreeNode member in members)
            {
                EventTreeNode evt = member as EventTreeNode;
                if (evt != null)
                {
                    IEventInfo info = (IEventInfo)evt.Info;
                    // Add and remove methods are looked up only when the event declares them;
                    // unmatched ones stay unset.
                    MethodTreeNode add = info.AddMethod != null ? (MethodTreeNode)_Accessors[info.AddMethod] : null;
                    MethodTreeNode remove = info.RemoveMethod != null ? (MethodTreeNode)_Accessors[info.RemoveMethod] : null;
                    if (info.FireMethod != null)
                    {
                        MethodTreeNode fire = (MethodTreeNode)_Accessors[info.FireMethod];
                    }
                    if (add != null)
                        evt.SetAddMethod(add);
                    if (remove != null)
                        evt.SetRemoveMethod(remove);
                }
            }
        }
        /// <summary>
        /// Invokes the collector with this node itself, so TypeChildCollector receives the
        /// TypeTreeNode and can read its cached lists. With no collector it returns null instead of
        /// an empty sequence.
        /// </summary>
        protected override IEnumerable<TreeNode> CallCollector()
        {
            if (_Collector == null)
                return null;
            return _Collector(this);
        }
        protected override LanguageElement GetElement(ParserLanguageID languageID, InstructionProcessor processor, out ElementsCache cache)
        {
            // The cache is created before the module check, so callers get an empty cache even
            // when the result is null.
            cache = new ElementsCache();

            if (IsModuleClass) return null;
            
            // The cache is passed to every helper as a dictionary from generated element to source
            // metadata, and each step below adds its elements to it.
            LanguageElement type = MetaDataHelper.GetLanguageElement(_Type, languageID, (Dictionary<LanguageElement, IMetaDataInfo>)cache);
            
            DoVBSpecificChangesIfNeeded(type, languageID, cache);

            AddNestedTypes(type, languageID, "Types", cache);

            // Enum fields get an empty heading text, which makes AddNodes skip the heading comment
            // for them.
            AddNodes(type, _Type.Fields, _Type.IsEnum ? String.Empty : "Fields", cache, languageID);

            // This filter uses the method's own getter, setter and add/remove flags, unlike
            // FilterAccessors in the tree, which uses the method's property and event lists.
            IEnumerable<IMetaDataInfo> filteredMethods = GetNotProperyAccessorsAndNotEventAddRemoveMethods(_Type.Methods);
            AddNodes(type, filteredMethods, "Methods", cache, languageID);
            
            AddNodes(type, _Type.Properties, "Properties", cache, languageID);
            
            AddNodes(type, _Type.Events, "Events", cache, languageID);

            // Runs last so it covers every member already added to the type.
            if (_Type.IsInterface)
                ClearAccessSpecifiers(type);

            return type;

        }
        /// <summary>
        /// Shows accessors as bodiless declarations ending in a semicolon. Each accessor element is
        /// mapped in the cache to its get or set method info, but only when the property info is
        /// known.
        /// </summary>
        void ProcessProperty(ElementsCache cache, IPropertyInfo propertyInfo, Property property)
        {
            if (property == null)
                return;
            property.SetIndexedPropertyNameWithoutImplementsQualifier();

            if (property.HasGetter)
            {
                property.Getter.GenerateCodeBlock = false;
                property.Getter.HasEndingSemicolon = true;
                if (propertyInfo != null)
                    cache.Add(property.Getter, propertyInfo.GetMethod);
            }
            if (property.HasSetter)
            {
                property.Setter.GenerateCodeBlock = false;
                property.Setter.HasEndingSemicolon = true;
                if (propertyInfo != null)
                    cache.Add(property.Setter, propertyInfo.SetMethod);
            }
        }
        /// <summary>
        /// Same treatment as ProcessProperty for add, remove and raise. The remover is registered
        /// in the cache even when it is not an EventRemove, in which case only its body flags are
        /// left unchanged.
        /// </summary>
        void ProcessEvent(ElementsCache cache, IEventInfo nodeInfo, DevExpress.CodeRush.StructuralParser.Event node)
        {
            if (node == null)
                return;
            node.GenerateAccessors = false;
            if (node.Adder != null)
            {
                node.Adder.GenerateCodeBlock = false;
                node.Adder.HasEndingSemicolon = true;
                if (nodeInfo != null)
                    cache.Add(node.Adder, nodeInfo.AddMethod);
            }
            if (node.Remover != null)
            {
                EventRemove remove = node.Remover as EventRemove;
                if (remove != null)
                {
                    remove.GenerateCodeBlock = false;
                    remove.HasEndingSemicolon = true;
                }
                if (nodeInfo != null)
                    cache.Add(node.Remover as LanguageElement, nodeInfo.RemoveMethod);
            }
            if (node.Raise != null)
            {
                node.Raise.GenerateCodeBlock = false;
                node.Raise.HasEndingSemicolon = true;
                if (nodeInfo != null)
                    cache.Add(node.Raise, nodeInfo.FireMethod);
            }
        }
        /// <summary>
        /// Visual Basic methods keep their generated code block; all other languages get the
        /// signature only.
        /// </summary>
        void ProcessMethod(Method method, ParserLanguageID languageID)
        {
            if (method != null && languageID != ParserLanguageID.VisualBasic)
            {
                method.GenerateCodeBlock = false;
            }
        }
        /// <summary>
        /// Sets shouldReturn only when both arguments are methods, so a mixed pair falls through to
        /// the next comparison. It orders by name, then by parameter count. Example: Foo(int)
        /// against Foo(int, int) gives Sign(1 - 2) = -1, so the overload with fewer parameters
        /// comes first.
        /// </summary>
        int Compare(IMethodInfo x, IMethodInfo y, out bool shouldReturn)
        {
            shouldReturn = false;
            if (x == null || y == null)
                return 0;
            shouldReturn = true;
            int res;
            res = String.Compare(x.Name, y.Name);
            if (res != 0)
                return res;
            return Math.Sign(x.Parameters.Length - y.Parameters.Length);
        }
        /// <summary>
        /// Indexed properties sort before parameterless ones regardless of name. Example: Item with
        /// one parameter against Count with none returns -1. Two properties of the same kind are
        /// then ordered by name.
        /// </summary>
        int Compare(IPropertyInfo x, IPropertyInfo y, out bool shouldReturn)
        {
            shouldReturn = false;
            if (x == null || y == null)
                return 0;
            shouldReturn = true;
            if (x.Parameters.Length != 0 && y.Parameters.Length == 0)
                return -1;
            if (y.Parameters.Length != 0 && x.Parameters.Length == 0)
                return 1;
            int res;
            res = String.Compare(x.Name, y.Name);
            if (res != 0)
                return res;
            return 0;
        }
        /// <summary>
        /// Visual Basic only. When a delegate's return type reference maps in the cache to
        /// System.Void, that reference is removed from the delegate, its detail nodes and the
        /// cache, so the delegate has no return type.
        /// </summary>
        void DoVBSpecificChangesIfNeeded(LanguageElement element, ParserLanguageID languageID, ElementsCache cache)
        {
            if (languageID != ParserLanguageID.VisualBasic)
                return;
            
            DelegateDefinition delegateDef = element as DelegateDefinition;
            if (delegateDef == null)
                return; 
            
            TypeReferenceExpression typeReference = delegateDef.MemberTypeReference;
            if (typeReference == null)
                return;
            
            if (!cache.ContainsKey(typeReference))
                return;
            
            ITypeInfo typeInfo = cache[typeReference] as ITypeInfo;
            if (typeInfo == null || typeInfo.FullName != "System.Void")
                return;

            delegateDef.MemberTypeReference = null;
            delegateDef.RemoveDetailNode(typeReference);
            cache.Remove(typeReference);
        }
        void AddNestedTypes(LanguageElement type, ParserLanguageID languageID, String commentText, ElementsCache cache)
        {
            // Reading NestedTypes here forces the lazy list to be built before the _NestedTypes
            // field is used below.
            if (NestedTypes == null)
                return;
            
            // The heading comment is added only when at least one nested type exists.
            if (_NestedTypes != null && _NestedTypes.Count > 0 && !String.IsNullOrEmpty(commentText))
            {
                Comment comment = new Comment();
                comment.Name = commentText;
                type.AddNode(comment);
            }
            foreach (TypeTreeNode nested in _NestedTypes)
            {
                if (nested != null)
                {
                    TypeDeclaration newType = MetaDataHelper.GetTypeDeclaration(nested.Info as ITypeInfo, languageID, (Dictionary<LanguageElement, IMetaDataInfo>)cache) as TypeDeclaration;
                    
                    if (newType != null)
                    {
                        // Nested types are shown as declarations without their bodies.
                        newType.GenerateCodeBlock = false;
                        newType.HasEndingSemicolon = false;
                        AddMemberSurroundedIfNeed(type, newType);
                        cache.Add(newType, nested.Info);
                    }
                }
            }
        }
        void AddNodes(LanguageElement type, IEnumerable<IMetaDataInfo> nodes, String commentText, ElementsCache cache, ParserLanguageID languageID)
        {
            if (nodes == null)
                return;
            // Sorts a copy so the caller's sequence is left untouched. Mixed kinds fall back to a
            // plain name comparison.
            List<IMetaDataInfo> nodeList = new List<IMetaDataInfo>(nodes);
            nodeList.Sort(delegate(IMetaDataInfo x, IMetaDataInfo y)
            {
                bool shouldReturn;
                int res;

                res = Compare(x as IMethodInfo, y as IMethodInfo, out shouldReturn);
                if (shouldReturn)
                    return res;

                res = Compare(x as IPropertyInfo, y as IPropertyInfo, out shouldReturn);
                if (shouldReturn)
                    return res;

                return String.Compare(x.Name, y.Name);
            });
            // Ensures the heading is emitted once, just before the first member that actually
            // produced an element, so a group with no elements gets no heading.
            bool commentAdded = false;
           
            foreach (IMetaDataInfo node in nodeList)
            {
                if (node != null)
                {
                    LanguageElement newElement = MetaDataHelper.GetLanguageElement(node, languageID, (Dictionary<LanguageElement, IMetaDataInfo>)cache);
                    
                    if (newElement != null)
                    {
                        ProcessProperty(cache, node as IPropertyInfo, newElement as Property);
                        ProcessMethod(newElement as Method, languageID);
                        ProcessEvent(cache, node as IEventInfo, newElement as DevExpress.CodeRush.StructuralParser.Event);
                        if (!String.IsNullOrEmpty(commentText) && !commentAdded)
                        {
                            // A line break separates this group's heading from anything already in
                            // the type.
                            if (type.NodeCount > 0)
                                type.AddNode(new SnippetCodeElement("\r\n"));
                            
                            Comment comment = new Comment();
                            comment.Name = commentText;
                            type.AddNode(comment);
                            commentAdded = true;
                        }
                        SetAttributesParent(type, newElement as IHasAttributes);
                        AddMemberSurroundedIfNeed(type, newElement);
                        cache.Add(newElement, node);
                    }
                }
            }
        }

        /// <summary>
        /// Lazily drops null entries and property and event accessor methods, so accessors appear
        /// only inside their property or event.
        /// </summary>
        IEnumerable<IMetaDataInfo> GetNotProperyAccessorsAndNotEventAddRemoveMethods(IMethodInfo[] methods)
        {
            if (methods == null)
                yield break;
            foreach(IMethodInfo method in methods)
            {
                if (method == null)
                    continue;

                // do not display property getters and setters, nor event accessors
                if (method.IsPropertyGetter || method.IsPropertySetter || method.IsEventAddOn || method.IsEventRemoveOn)
                    continue;
                
                yield return method;
            }
             
        }

        /// <summary>
        /// Only direct child members are changed: the Public flag is cleared and default visibility
        /// is set, so interface members carry no explicit access modifier. Deeper nodes are
        /// untouched.
        /// </summary>
        void ClearAccessSpecifiers(LanguageElement type)
        {
            if (type == null)
                return;

            foreach (Object i in type.Nodes)
            {
                Member member = i as Member;
                if (member != null)
                {
                    member.AccessSpecifiers.SetSpecifierValue(AccessSpecifiersFlags.Public, false);
                    member.IsDefaultVisibility = true;
                }
            }
        }

        /// <summary>
        /// Built and sorted once on first read and then reused; the same list object is returned
        /// afterwards.
        /// </summary>
        public List<TreeNode> NestedTypes
        {
            get
            {
                if (_NestedTypes != null)
                    return _NestedTypes;
                _NestedTypes = new List<TreeNode>(EnumerateNestedTypes());
                _NestedTypes.Sort(new TreeNodeComparer());
                return _NestedTypes;
            }
        }
        public List<TreeNode> Fields
        {
            get
            {
                if (_Fields != null)
                    return _Fields;
                _Fields = new List<TreeNode>(EnumerateMembers(this, _AssemblyItem.EnumerateFields()));
                _Fields.Sort(new TreeNodeComparer());
                return _Fields;
            }
        }
        /// <summary>
        /// Besides caching the method list, this getter stores the accessor table in _Accessors as
        /// a side effect. Reading Properties or Events first would find _Accessors still unset.
        /// </summary>
        public List<TreeNode> Methods
        {
            get
            {
                if (_Methods != null)
                    return _Methods;

                var enumeratedMethods = EnumerateMembers(this, _AssemblyItem.EnumerateMethods());
                var methodsCollection = new List<TreeNode>(enumeratedMethods);

                var filteredMethods =
                    FilterAccessors(methodsCollection, out _Accessors);

                _Methods = filteredMethods;
                _Methods.Sort(new TreeNodeComparer());
                return _Methods;
            }
        }
        public List<TreeNode> Properties
        {
            get
            {
                if (_Properties != null)
                    return _Properties;
                // Properties and events are enumerated with this type's descriptor passed in;
                // fields and methods are enumerated assembly-wide and then filtered by parent
                // token.
                _Properties = new List<TreeNode>(EnumerateMembers(this, _AssemblyItem.EnumerateProperties(_TypeDescriptor)));
                AttachPropertyAccessors(_Properties);
                _Properties.Sort(new TreeNodeComparer());
                return _Properties;
            }
        }
        public List<TreeNode> Events
        {
            get
            {
                if (_Events != null)
                    return _Events;
                _Events = new List<TreeNode>(EnumerateMembers(this, _AssemblyItem.EnumerateEvents(_TypeDescriptor)));
                AttachEventAccessors(_Events);
                _Events.Sort(new TreeNodeComparer());
                return _Events;
            }
        }
        /// <summary>
        /// Write-only: it hands the collector to the derived types node, which is created without
        /// one.
        /// </summary>
        public ChildCollector DerivedTypesCollector
        {
            set
            {
                _DerivedTypes.Collector = value;
            }
        }
        public bool IsModuleClass
        {
            get
            {
                if (!_IsModuleClass.HasValue)
                    _IsModuleClass = _Type.Name == STR_ModuleClassName;
                return _IsModuleClass.Value;
            }
        }
        DetailsTreeNode GetBaseTypesNode()
        {
            // The base types group keeps base class then interfaces in the order GetBaseTypesNodes
            // builds them.
            DetailsTreeNode result = new DetailsTreeNode("Base Types", 84, GetBaseTypesNodes) { SortChildren = false };
            result.SetParent(this);
            return result;
        }
        DetailsTreeNode GetDerivedTypesNode()
        {
            DetailsTreeNode result = new DetailsTreeNode("Derived Types", 85) { SortChildren = false };
            result.SetParent(this);
            return result;
        }

        /// <summary>
        /// Returns null when there is no node or the node carries no type info. Otherwise the base
        /// class, if any, comes first, followed by the deduplicated interfaces.
        /// </summary>
        static IEnumerable<TreeNode> GetBaseTypesNodes(TreeNode node)
        {
            if (node == null)
                return null;

            ITypeInfo typeInfo = node.Info as ITypeInfo;

            if (typeInfo == null)
                return null;

            List<TreeNode> nodes = new List<TreeNode>();

            if (typeInfo.BaseType != null)
                nodes.Add(new BaseTypeReferenceTreeNode(typeInfo.BaseType));

            IEnumerable<TypeReferenceTreeNode> interfaceNodes = GetBaseInterfacesNodes(typeInfo);

            if (interfaceNodes != null)
                foreach(var i in interfaceNodes)
                    nodes.Add(i);
            
            return nodes;
        }

        /// <summary>
        /// Skips any interface already recorded, either listed earlier or inherited by one listed
        /// earlier. Example: for IList, ICollection, IEnumerable, where IList inherits the other
        /// two, only IList is yielded. If ICollection were listed before IList, both would be
        /// yielded, because the check depends on array order.
        /// </summary>
        public static IEnumerable<TypeReferenceTreeNode> GetBaseInterfacesNodes(ITypeInfo type)
        {
            if (type != null)
            {
                ITypeInfo[] interfaces = type.Interfaces;
                if (interfaces != null)
                {
                    Dictionary<string, ITypeInfo> duplicateInterfacesCache = new Dictionary<string, ITypeInfo>();

                    foreach (ITypeInfo i in interfaces)
                    {
                        if (String.IsNullOrEmpty(i.FullyQualifiedName) || i == null ||
                            duplicateInterfacesCache.ContainsKey(i.FullyQualifiedName))
                            continue;
                        AddInterfacesToCache(duplicateInterfacesCache, i);
                        yield return new BaseTypeReferenceTreeNode(i);
                    }
                }
            }
        }
        /// <summary>
        /// Records an interface and, recursively, every interface it inherits, keyed by fully
        /// qualified name. Stopping on a name already present visits each interface once even when
        /// several paths lead to it.
        /// </summary>
        static void AddInterfacesToCache(Dictionary<string, ITypeInfo> cache, ITypeInfo @interface)
        {
            if (cache == null || @interface == null)
                return;
            string name = @interface.FullyQualifiedName;
            if (cache.ContainsKey(name))
                return;
            cache.Add(@interface.FullyQualifiedName, @interface);
            foreach (ITypeInfo i in @interface.Interfaces)
                AddInterfacesToCache(cache, i);
        }
        public override IMetaDataInfo Info
        {
            get
            {
                return _Type;
            }
        }
        /// <summary>
        /// Children are loaded on every read before the base collection is returned.
        /// </summary>
        public override IEnumerable<TreeNode> Children
        {
            get
            {
                LoadChildren();
                return base.Children;
            }
        }
        public TypeDescriptor Descriptor
        {
            get
            {
                return _TypeDescriptor;
            }
            // The setter is protected, so only this class and derived classes can replace the
            // descriptor whose token drives member and nested type lookup.
            protected set
            {
                _TypeDescriptor = value;
            }
        }
    }
}
