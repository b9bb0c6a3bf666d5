/*
 * Finds the overrides of a given method across the loaded assemblies. Analyze takes the node's
 * method and passes each assembly in a snapshot of AssemblyInfos to FindOverrides. There, a
 * candidate from EnumeratePossibleOverrides is kept only if MethodIsOverride accepts it and its
 * declaring type has the base method's type on its base-class chain. Its parameters must also
 * match under the generic-argument mapping between the base type and that ancestor.
 * ImplementedByAnalyzer derives from this class and replaces Analyze with its own interface
 * search.
 */
using System.Collections.Generic;
using DevExpress.ZenmeRix.MetaData;

namespace CR_DecompilerUI {
    public class OverridenByAnalyzer : Analyzer {
        internal OverridenByAnalyzer() { }

        public OverridenByAnalyzer(IAnalyzeInitiator initiator)
            : base(initiator) { }

        /// <summary>
        /// Recursively walks the BaseType chain, starting from the type's parent rather than the
        /// type itself, and returns null at the top. A generic base is compared through its generic
        /// definition, so Base&lt;int&gt; is returned when searching by the name of Base&lt;T&gt;.
        /// </summary>
        ITypeInfo GetAncestor(ITypeInfo type, string fullyQualifiedName) {
            if(type == null)
                return null;

            ITypeInfo baseType = type.BaseType;
            if(baseType == null)
                return null;
            if(baseType.IsGeneric && baseType.GenericDefinition != null && baseType.GenericDefinition.FullyQualifiedName == fullyQualifiedName)
                return baseType;
            if(baseType.FullyQualifiedName == fullyQualifiedName)
                return baseType;
            return GetAncestor(baseType, fullyQualifiedName);
        }
        IEnumerable<IMethodInfo> FindOverrides(IAssemblyInfo info, IMethodInfo baseMethod) {
            ITypeInfo baseType = baseMethod.ParentType;
            if(baseType == null)
                yield break;

            string baseName = baseType.FullyQualifiedName;
            foreach(IMethodInfo derivedMethod in info.EnumeratePossibleOverrides(baseMethod)) {
                if(!MethodIsOverride(derivedMethod))
                    continue;
                ITypeInfo ancestor = GetAncestor(derivedMethod.ParentType, baseName);
                if(ancestor == null)
                    continue;
                // The constructed ancestor, such as Base<int>, is paired with the declaring base
                // type so that SignaturesAreEqual can compare parameters after generic arguments
                // are substituted.
                Dictionary<ITypeInfo, ITypeInfo> arguments = GetGenericArgumentsTypesCache(baseType, ancestor);
                if(!SignaturesAreEqual(derivedMethod.Parameters, baseMethod.Parameters, arguments))
                    continue;
                yield return derivedMethod;
            }
        }
        /// <summary>
        /// As an iterator, this yields an empty sequence rather than null for a missing node,
        /// missing assemblies or a non-method node.
        /// </summary>
        public override IEnumerable<TreeNode> Analyze(TreeNode node) {
            if(node == null)
                yield break;
            if(AssemblyInfos == null)
                yield break;
            IMethodInfo baseMethod = node.Info as IMethodInfo;
            if(baseMethod == null)
                yield break;
            foreach(IAssemblyInfo info in new List<IAssemblyInfo>(AssemblyInfos)) {
                foreach(IMethodInfo derivedMethod in FindOverrides(info, baseMethod)) {
                    TreeNode result = CreateAnalyzedMemberNode(derivedMethod);
                    yield return result;
                }
            }
        }
    }
}
