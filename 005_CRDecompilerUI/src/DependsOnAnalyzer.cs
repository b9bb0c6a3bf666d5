/*
 * Collects the assemblies that a method or type depends on and yields one tree node per assembly.
 * Analyze dispatches on the node's metadata. A method contributes its return type, parameter
 * types, instruction arguments and attributes. A type contributes each of its methods plus its
 * base type, interfaces and attributes. Every item goes through AddDependentElement into one
 * dictionary keyed by assembly, which is shared for the whole analysis, so it holds at most one
 * entry per assembly. That dictionary is filled eagerly, and only the final wrapping in GetNodes
 * is lazy.
 */
using System.Collections.Generic;
using DevExpress.ZenmeRix.MetaData;

namespace CR_DecompilerUI {
    public class DependsOnAnalyzer : Analyzer {
        internal DependsOnAnalyzer() {}
        public DependsOnAnalyzer(IAnalyzeInitiator initiator) : base(initiator) { }
        /// <summary>
        /// Passes each custom attribute's Method on as an IAssemblyItem, and null attributes are
        /// skipped. If the cast fails, AddDependentElement receives null.
        /// </summary>
        void AnalyzeAttributesDependsOn(IAttributeSupporter attributeSupporter, string assemblyPath, Dictionary<IAssemblyInfo, DependentAssemblyInfo> assembliesCache) {
            if (attributeSupporter == null)
                return;
            var ca = attributeSupporter.GetCustomAttributes(false);
            foreach (var attr in ca) {
                if (attr == null)
                    continue;
                AddDependentElement(attr.Method as IAssemblyItem, assemblyPath, assembliesCache);
            }
        }
        /// <summary>
        /// Skips null cache entries so the caller never receives a null in place of a node.
        /// </summary>
        IEnumerable<TreeNode> GetNodes(IEnumerable<DependentAssemblyInfo> assemblies) {
            if (assemblies == null)
                yield break;
            foreach (var item in assemblies) {
                if (item == null)
                    continue;
                yield return item.Node;
            }
        }
        IEnumerable<TreeNode> AnalyzeTypeDependsOn(ITypeInfo type, string assemblyPath) {
            if (type == null)
                return null;
            // One cache serves every member of the type, so dependencies from different methods
            // merge into one entry per assembly.
            Dictionary<IAssemblyInfo, DependentAssemblyInfo> assembliesCache = new Dictionary<IAssemblyInfo, DependentAssemblyInfo>();
            IMethodInfo[] methods = type.Methods;
            foreach (IMethodInfo method in methods) {
                AnalyzeMethodDependsOn(method, assemblyPath, assembliesCache);
            }
            AddDependentElement(type.BaseType, assemblyPath, assembliesCache);
            ITypeInfo[] ifaces = type.Interfaces;
            foreach (ITypeInfo iface in ifaces) {
                AddDependentElement(iface, assemblyPath, assembliesCache);
            }
            AnalyzeAttributesDependsOn(type, assemblyPath, assembliesCache);
            return GetNodes(assembliesCache.Values);
        }
        /// <summary>
        /// Lazily yields the return type, then each non-null parameter type, then every instruction
        /// argument that is an IAssemblyItem. Duplicates are not removed here, because the assembly
        /// cache absorbs them.
        /// </summary>
        IEnumerable<IAssemblyItem> GetMethodDependcies(IMethodInfo method) {
            if (method == null)
                yield break;
            IAssemblyItem returnType = method.ReturnType;
            if (returnType != null)
                yield return returnType;
            IParameterInfo[] parameters = method.Parameters;
            if (parameters != null)
                foreach (IParameterInfo param in parameters) {
                    if (param == null)
                        continue;
                    IAssemblyItem paramType = param.Type;
                    if (paramType == null)
                        continue;
                    yield return paramType;
                }
            // Signature items are yielded before instructions, so a null instruction list still
            // leaves the return and parameter types in the sequence.
            var instructions = GetInstructions(method);
            if (instructions == null)
                yield break;
            foreach (var item in instructions) {
                if (item == null)
                    continue;
                IAssemblyItem asmItem = item.Argument as IAssemblyItem;
                if (asmItem == null)
                    continue;
                yield return asmItem;
            }
        }
        void AnalyzeMethodDependsOn(IMethodInfo method, string assemblyPath, Dictionary<IAssemblyInfo, DependentAssemblyInfo> assembliesCache) {
            IEnumerable<IAssemblyItem> links = GetMethodDependcies(method);
            if (links == null) return;
            foreach (IAssemblyItem dependsOn in links) {
                AddDependentElement(dependsOn, assemblyPath, assembliesCache);
            }
            AnalyzeAttributesDependsOn(method, assemblyPath, assembliesCache);
        }
        /// <summary>
        /// Creates a fresh cache for each call, so results from separate analyses never mix.
        /// </summary>
        IEnumerable<TreeNode> AnalyzeMethodDependsOn(IMethodInfo method, string assemblyPath) {
            Dictionary<IAssemblyInfo, DependentAssemblyInfo> assembliesCache = new Dictionary<IAssemblyInfo, DependentAssemblyInfo>();
            AnalyzeMethodDependsOn(method, assemblyPath, assembliesCache);
            return GetNodes(assembliesCache.Values);
        }
        /// <summary>
        /// Methods are tested before types. Any other metadata kind, such as a field, gives null,
        /// and Analyze returns that null as it is.
        /// </summary>
        IEnumerable<TreeNode> AnalyzeDependsOn(IMetaDataInfo info, string assemblyPath) {
            IMethodInfo method = info as IMethodInfo;
            if (method != null)
                return AnalyzeMethodDependsOn(method, assemblyPath);
            ITypeInfo type = info as ITypeInfo;
            if (type != null)
                return AnalyzeTypeDependsOn(type, assemblyPath);
            return null;
        }
        public override IEnumerable<TreeNode> Analyze(TreeNode node) {
            if (node == null)
                return null;
            // The node's assembly path is handed down unchanged to every AddDependentElement call.
            return AnalyzeDependsOn(node.Info, node.AssemblyPath);
        }
    }
}
