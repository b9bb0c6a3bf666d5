/*
 * Base for the analyzers that build the "Depends On", "Used By" and similar branches of a metadata
 * tree, plus the static factory that decides which of those branches an element's node gets.
 * Derived classes implement Analyze and combine the protected helpers. TypeAnalyze scans every
 * method and field of every assembly the initiator supplies and runs predicates such as
 * ExposesInMethod or InstantiatedInMethod on them. The factory methods attach an AnalyzedTreeNode
 * to each result, holding a new analyzer bound to the same initiator, so the tree can be expanded
 * level by level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.ZenmeRix.Decompiler;

namespace CR_DecompilerUI
{
    public abstract class Analyzer
    {
        #region Sub-types
        /// <summary>
        /// Groups the dependencies found in one assembly under a single assembly node, keeping the
        /// list used for duplicate checks in step with the node's children.
        /// </summary>
        protected class DependentAssemblyInfo
        {
            #region Fields
            private DetailsTreeNode _Node;
            private List<IMetaDataInfo> _Dependencies;
            #endregion
            public DependentAssemblyInfo(string assemblyName)
            {
                _Node = new DetailsTreeNode(assemblyName, TreeImageIndex.Assembly);
                _Dependencies = new List<IMetaDataInfo>();
            }
            public void AddDependency(IMetaDataInfo info, TreeNode node)
            {
                _Dependencies.Add(info);
                _Node.AddChild(node);
            }
            public bool ContainsDependency(IMetaDataInfo info)
            {
                return _Dependencies.Contains(info);
            }
            public TreeNode Node { get { return _Node; } }
        }
        /// <summary>
        /// The constructors argument lets one signature serve both ExposesInMethod, which ignores
        /// it, and InstantiatedInMethod, which needs it.
        /// </summary>
        protected delegate bool MethodPredicate(ITypeInfo type, IEnumerable<IMethodInfo> constructors, IMethodInfo method);
        protected delegate bool FieldPredicate(ITypeInfo type, IFieldInfo field);
        #endregion
        #region Constants
        private const string STR_DependsOn = "Depends On";
        private const string STR_UsedBy = "Used By";
        private const string STR_AssignedBy = "Assigned By";
        private const string STR_ExposedBy = "Exposed By";
        private const string STR_InstantiatedBy = "Instantiated By";
        private const string STR_ExtendedBy = "Extended By";
        private const string STR_OverriddenBy = "Overridden By";
        private const string STR_ImplementedBy = "Implemented By";
        private const string STR_DllImports = "Dll Imports";
        #endregion
        #region Fields
        /// <summary>
        /// Source of the assembly list and of resolved infos; it stays null when the parameterless
        /// constructor is used until the Initiator setter runs, and AssemblyInfos then returns
        /// null.
        /// </summary>
        private IAnalyzeInitiator _Initiator;
        #endregion
        #region Helper methods
        /// <summary>
        /// Lazy iterator, so type.Methods is read again each time the sequence is enumerated; a
        /// null type gives an empty sequence rather than an exception.
        /// </summary>
        private IEnumerable<IMethodInfo> GetConstructors(ITypeInfo type)
        {
            if (type == null) yield break;
            IMethodInfo[] methods = type.Methods;
            for (int i = 0; i < methods.Length; i++)
            {
                IMethodInfo method = methods[i];
                if ((method != null) && method.IsConstructor)
                    yield return method;
            }
        }
        #endregion
        #region Public abstract method
        public abstract IEnumerable<TreeNode> Analyze(TreeNode node);
        #endregion
        #region Protected methods
        /// <summary>
        /// In metadata an override reuses its base slot, so it is virtual and hide-by-sig but lacks
        /// the new-slot flag.
        /// </summary>
        protected bool MethodIsOverride(IMethodInfo method)
        {
            if (method == null) return false;
            return method.IsVirtual && method.IsHideBySig && !method.IsNewSlot;
        }
        /// <summary>
        /// True only for a concrete virtual that opens a new slot and is not sealed, that is, the
        /// first declaration of an overridable method.
        /// </summary>
        protected bool MethodIsVirtual(IMethodInfo method)
        {
            if (method == null) return false;
            return method.IsVirtual &&
                method.IsHideBySig && !method.IsAbstract &&
                    method.IsNewSlot && !method.IsFinal;

        }
        protected bool UsesInInstructions(IMetaDataInfo element, int token, IEnumerable<Instruction> instructions)
        {
            if (instructions == null) return false;
            IMemberInfo member = element as IMemberInfo;
            if (member == null) return false;
            ITypeInfo parentType = member.ParentType;
            if (parentType == null) return false;
            foreach (Instruction instruction in instructions)
            {
                if (instruction == null) continue;
                if (instruction.Argument is IMetaDataInfo)
                {
                    IMetaDataInfo argument = instruction.Argument as IMetaDataInfo;
                    // A resolved argument that does not match skips the rest of this iteration, so
                    // the raw-token fallback is tried only for instructions whose argument is not
                    // metadata.
                    if (argument != element)
                        if (!DecompilerHelper.MatchInfos(member, argument))
                            continue;
                    return true;
                }
                else if (!AssemblyItem.IsNilToken(token) && RawArgumentIsEqual(instruction, token))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Operands of any length other than four bytes are not tokens; the four bytes are read as
        /// an Int32 in BitConverter's byte order.
        /// </summary>
        private bool RawArgumentIsEqual(Instruction instruction, int token)
        {
            byte[] rawArgument = instruction.RawArgument;
            if (rawArgument == null) return false;
            if (rawArgument.Length != 4) return false;
            return BitConverter.ToInt32(rawArgument, 0) == token;
        }
        /// <summary>
        /// Matches the type itself, the element type (so Foo matches Foo[]) or a direct generic
        /// argument (so Foo matches List&lt;Foo&gt;); it looks only one level deep, so
        /// List&lt;List&lt;Foo&gt;&gt; does not match Foo.
        /// </summary>
        protected bool UsesInTypeReference(ITypeInfo type, ITypeInfo typeReference)
        {
            if ((type == null) || (typeReference == null)) return false;
            if (TypesAreEqual(type, typeReference)) return true;
            ITypeInfo elementType = typeReference.ElementType;
            if (TypesAreEqual(elementType, type)) return true;
            ITypeInfo[] genericArguments = typeReference.GenericArguments;
            if (genericArguments != null)
                foreach (ITypeInfo info in genericArguments)
                    if (TypesAreEqual(info, type)) return true;
            return false;
        }
        /// <summary>
        /// Lazy search: nothing runs until the caller enumerates. Within each assembly matching
        /// methods come before matching fields, and a null predicate skips that member kind.
        /// </summary>
        protected IEnumerable<TreeNode> TypeAnalyze(ITypeInfo type, MethodPredicate methodPredicate, FieldPredicate fieldPredicate)
        {
            IEnumerable<IAssemblyInfo> assemblyInfos = AssemblyInfos;
            if (assemblyInfos == null)
                yield break;
            // Constructors are gathered only when a method predicate will use them.
            IEnumerable<IMethodInfo> constructors = methodPredicate != null ? GetConstructors(type) : null;
            // Copying into a List takes a snapshot, so changes to the initiator's collection
            // during this long enumeration do not affect the loop.
            foreach (IAssemblyInfo element in new List<IAssemblyInfo>(assemblyInfos))
            {
                if (element == null)
                    continue;
                if (methodPredicate != null)
                {
                    foreach (IMethodInfo method in element.EnumerateAllMethods())
                    {
                        if (methodPredicate(type, constructors, method))
                            yield return CreateAnalyzedMemberNode(method);
                    }
                }
                if (fieldPredicate != null)
                {
                    foreach (IFieldInfo field in element.EnumerateAllFields())
                        if (fieldPredicate(type, field))
                            yield return CreateAnalyzedMemberNode(field);
                }
            }
        }
        /// <summary>
        /// Adds dependency under its assembly's entry in assembliesCache, resolving the assembly
        /// first if needed. The entry is created before the resolved info is checked, so an
        /// assembly can end up listed with no children; the same info is never added twice to one
        /// assembly.
        /// </summary>
        protected void AddDependentElement(IAssemblyItem dependency, string assemblyPath, Dictionary<IAssemblyInfo, Analyzer.DependentAssemblyInfo> assembliesCache)
        {
            if (dependency == null)
                return;
            IAssemblyInfo elementAssembly = dependency.Assembly;
            if (elementAssembly == null) return;
            if (elementAssembly.IsUnresolved)
                elementAssembly = elementAssembly.Resolve();
            if (elementAssembly == null) return;
            Analyzer.DependentAssemblyInfo assmInfo;
            if (assembliesCache.ContainsKey(elementAssembly))
                assmInfo = assembliesCache[elementAssembly];
            else
            {
                assmInfo = new Analyzer.DependentAssemblyInfo(elementAssembly.Name);
                assembliesCache.Add(elementAssembly, assmInfo);
            }
            IMetaDataInfo info = _Initiator.GetResolvedInfo(dependency as IMetaDataInfo, assemblyPath);
            if (info == null) return;
            if (assmInfo.ContainsDependency(info)) return;
            assmInfo.AddDependency(info, CreateAnalyzedMemberNode(info));
        }
        /// <summary>
        /// Returns an empty list for a null method, for members of the global "&lt;Module&gt;"
        /// type, and whenever reading the body throws, so callers can always enumerate the result.
        /// </summary>
        protected List<Instruction> GetInstructions(IMethodInfo method)
        {
            if ((method == null) || (method.ParentType.Name == "<Module>"))
                return new List<Instruction>();
            try
            {
                return method.Instructions;
            }
            catch
            {
                return new List<Instruction>();
            }
        }
        /// <summary>
        /// A field exposes the type when its declared type refers to it as described in
        /// UsesInTypeReference.
        /// </summary>
        protected bool ExposesInField(ITypeInfo type, IFieldInfo field)
        {
            if ((type == null) || (field == null)) return false;
            return UsesInTypeReference(type, field.Type);
        }
        /// <summary>
        /// Checks the return type first, then each parameter type; null parameters are skipped.
        /// </summary>
        protected bool ExposesInMethod(ITypeInfo type, IEnumerable<IMethodInfo> constructors, IMethodInfo method)
        {
            if ((type == null) || (method == null)) return false;
            if (UsesInTypeReference(type, method.ReturnType)) return true;
            IParameterInfo[] parameters = method.Parameters;
            if (parameters != null)
                foreach (IParameterInfo info in parameters)
                    if ((info != null)&&(UsesInTypeReference(type, info.Type))) return true;
            return false;
        }
        /// <summary>
        /// A method instantiates the type when its body references any of the type's constructors;
        /// with no constructors the loop never runs and the result is false.
        /// </summary>
        protected bool InstantiatedInMethod(ITypeInfo type, IEnumerable<IMethodInfo> constructors, IMethodInfo method)
        {
            if (constructors == null) return false;
            if (method == null) return false;
            foreach (IMethodInfo constructor in constructors)
            {
                // The body is fetched once per constructor; with an empty body the check is false.
                List<Instruction> instructions = GetInstructions(method);
                // Token 0 is passed, so the raw-operand fallback applies only if
                // AssemblyItem.IsNilToken does not treat 0 as nil.
                if (UsesInInstructions(constructor, 0, instructions))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Compares by fully qualified name after replacing generic types by their generic
        /// definition where one exists, so List&lt;int&gt; and List&lt;string&gt; compare equal
        /// when both report List&lt;T&gt; as their definition.
        /// </summary>
        protected bool TypesAreEqual(ITypeInfo firstType, ITypeInfo secondType)
        {
            if ((firstType == null) || (secondType == null)) return false;
            if (firstType.IsGeneric) firstType = firstType.GenericDefinition ?? firstType;
            if (secondType.IsGeneric) secondType = secondType.GenericDefinition ?? secondType;
            return firstType.FullyQualifiedName == secondType.FullyQualifiedName;
        }
        protected TreeNode CreateAnalyzedMemberNode(IMetaDataInfo element)
        {
            return CreateAnalyzedMemberNode(element, _Initiator);
        }

        /// <summary>
        /// Linear search by fully qualified name, not by reference, so an equivalent type object
        /// from another load still finds its mapping; without a match the type is returned
        /// unchanged.
        /// </summary>
        private ITypeInfo GetFromCacheIfNeeded(ITypeInfo type, Dictionary<ITypeInfo, ITypeInfo> cache)
        {
            if ((type == null) || (cache == null) || (cache.Keys == null))
                return type;
            foreach (ITypeInfo cachedInfo in cache.Keys)
            {
                if (cachedInfo == null) continue;
                if (cachedInfo.FullyQualifiedName == type.FullyQualifiedName)
                    return cache[cachedInfo];
            }
            return type;
        }
        /// <summary>
        /// Compares parameter lists position by position; only the first list's types are mapped
        /// through cache, so the first list comes from the generic definition. Example: M(T) on
        /// Foo&lt;T&gt; against M(int) on Foo&lt;int&gt; with cache {T→int} compares int with int
        /// and succeeds.
        /// </summary>
        protected bool SignaturesAreEqual(IParameterInfo[] firstParameters, IParameterInfo[] secondParameters, Dictionary<ITypeInfo, ITypeInfo> cache)
        {
            if ((firstParameters == null) || (secondParameters == null)) return false;
            if (firstParameters.Length != secondParameters.Length) return false;
            for (int i = 0; i < firstParameters.Length; i++)
            {
                IParameterInfo first = firstParameters[i];
                IParameterInfo second = secondParameters[i];
                if ((first == null) || (second == null)) return false;
                ITypeInfo firstType = GetFromCacheIfNeeded(first.Type, cache);
                ITypeInfo secondType = second.Type;
                // Two null types count as equal; when only one is null TypesAreEqual returns
                // false.
                if ((firstType != null) || (secondType != null))
                    if (!TypesAreEqual(firstType, secondType)) return false;
            }
            return true;
        }
        /// <summary>
        /// Pairs the definition's generic parameters with the used type's arguments by position,
        /// for example Foo&lt;T,U&gt; and Foo&lt;int,string&gt; give {T→int, U→string}; differing
        /// counts give null instead of a dictionary.
        /// </summary>
        protected Dictionary<ITypeInfo, ITypeInfo> GetGenericArgumentsTypesCache(ITypeInfo definition, ITypeInfo usedType)
        {
            Dictionary<ITypeInfo, ITypeInfo> cache = new Dictionary<ITypeInfo, ITypeInfo>();
            ITypeInfo[] definitionArguments = definition.GenericArguments;
            ITypeInfo[] usedArguments = usedType.GenericArguments;
            if (definitionArguments.Length != usedArguments.Length) return null;
            for (int i = 0; i < definitionArguments.Length; i++)
                cache.Add(definitionArguments[i], usedArguments[i]);
            return cache;
        }
        #endregion
        #region Protected properties
        protected IEnumerable<IAssemblyInfo> AssemblyInfos
        {
            get
            {
                if (_Initiator == null)
                    return null;
                return _Initiator.GetAssemblyInfos();
            }
        }
        #endregion
        #region Constructors
        internal Analyzer() { }
        /// <summary>
        /// The initiator is shared with every analyzer created for child nodes by the factory
        /// methods.
        /// </summary>
        public Analyzer(IAnalyzeInitiator initiator)
        {
            _Initiator = initiator;
        }
        #endregion
        #region Static methods
        /// <summary>
        /// Needs the UI node to be an AssemblyTreeNode for its assembly item and returns null
        /// otherwise; assemblies get only the "Dll Imports" branch.
        /// </summary>
        private static TreeNode CreateAnalyzedAssemblyNode(IAssemblyInfo element, TreeNode treeNode, IAnalyzeInitiator initiator)
        {
            if (element == null) return null;
            AssemblyTreeNode node2 = treeNode as AssemblyTreeNode;
            if (node2 == null) return null;
            AnalyzedAssemblyNode node = new AnalyzedAssemblyNode(node2.AssemblyItem, string.Empty);
            DetailsTreeNode child = new AnalyzedTreeNode(STR_DllImports, new DllImportsAnalyzer(initiator));
            node.AddChild(child);
            return node;
        }
        /// <summary>
        /// Chooses branches by element kind: a property gets only its getter and setter as
        /// children; a field gets "Used By" and "Assigned By"; a type gets "Depends On", "Used By",
        /// "Exposed By", "Instantiated By" and "Extended By"; a method gets "Depends On" and "Used
        /// By", plus one override branch when it can be overridden; any other element gets "Depends
        /// On" and "Used By".
        /// </summary>
        private static TreeNode CreateAnalyzedMemberNode(IMetaDataInfo element, IAnalyzeInitiator initiator)
        {
            if (element == null) return null;
            AnalyzedMemberNode node = new AnalyzedMemberNode(element);
            IPropertyInfo propertyInfo = element as IPropertyInfo;
            // Properties return early, so a property node has no analyzer branches of its own;
            // those sit on its accessor nodes.
            if (propertyInfo != null)
            {
                if (propertyInfo.GetMethod != null)
                {
                    TreeNode getMethodNode = CreateAnalyzedMemberNode(propertyInfo.GetMethod, initiator);
                    node.AddChild(getMethodNode);
                }
                if (propertyInfo.SetMethod != null)
                {
                    TreeNode setMethodNode = CreateAnalyzedMemberNode(propertyInfo.SetMethod, initiator);
                    node.AddChild(setMethodNode);
                }
                return node;
            }
            IFieldInfo fieldInfo = element as IFieldInfo;
            if (!(element is IFieldInfo))
            {
                DetailsTreeNode childNode = new AnalyzedTreeNode(STR_DependsOn, new DependsOnAnalyzer(initiator));
                node.AddChild(childNode);
            }
            
            DetailsTreeNode childNode1 = new AnalyzedTreeNode(STR_UsedBy, new UsedByAnalyzer(initiator));
            node.AddChild(childNode1);
            if (fieldInfo != null)
            {
                DetailsTreeNode childNode2 = new AnalyzedTreeNode(STR_AssignedBy, new AssignedByAnalyzer(initiator));
                node.AddChild(childNode2);
            }
            if (element is ITypeInfo)
            {
                DetailsTreeNode childNode3 = new AnalyzedTreeNode(STR_ExposedBy, new ExposedByAnalyzer(initiator));
                node.AddChild(childNode3);
                DetailsTreeNode childNode4 = new AnalyzedTreeNode(STR_InstantiatedBy, new  InstantiatedInAnalyzer(initiator));
                node.AddChild(childNode4);
                DetailsTreeNode childNode5 = new AnalyzedTreeNode(STR_ExtendedBy, new ExtendedByAnalyzer(initiator));
                node.AddChild(childNode5);
                return node;
            }
            IMethodInfo methodInfo = element as IMethodInfo;
            if (methodInfo != null)
            {
                // Abstract or new-slot virtual methods are the ones other methods can override or
                // implement.
                if (methodInfo.IsAbstract || (methodInfo.IsVirtual && methodInfo.IsNewSlot))
                {
                    ITypeInfo declaredInType = methodInfo.ParentType;
                    // Members of an interface are implemented rather than overridden, so the
                    // branch label and analyzer follow the declaring type.
                    DetailsTreeNode childNode6 = (declaredInType != null) && declaredInType.IsInterface ?
                        new AnalyzedTreeNode(STR_ImplementedBy, new ImplementedByAnalyzer(initiator)) :
                        new AnalyzedTreeNode(STR_OverriddenBy, new OverridenByAnalyzer(initiator));
                    node.AddChild(childNode6);
                    return node;
                }
            }
            return node;
        }
        /// <summary>
        /// Entry point for building a node from a selected element; the result is null when the
        /// element is null, when an assembly comes without an AssemblyTreeNode, or when the created
        /// node does not implement IAnalyzedNode.
        /// </summary>
        public static IAnalyzedNode CreateAnalyzedNode(IMetaDataInfo element, TreeNode treeNode, IAnalyzeInitiator initiator)
        {
            IAssemblyInfo assemblyInfo = element as IAssemblyInfo;
            if (assemblyInfo != null)
                return CreateAnalyzedAssemblyNode(assemblyInfo, treeNode, initiator) as IAnalyzedNode;
            return CreateAnalyzedMemberNode(element, initiator) as IAnalyzedNode;
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// Write-only, so an analyzer built with the parameterless constructor can be given its
        /// initiator later.
        /// </summary>
        public IAnalyzeInitiator Initiator
        {
            set { _Initiator = value; }
        }
        #endregion
    }
}
