/*
 * Finds the methods that implement a given interface method. Analyze takes the node's method and
 * passes each assembly in a snapshot of AssemblyInfos to FindImplementation. There, candidates
 * from EnumeratePossibleOverrides must be public or private and must be declared in a type that
 * directly lists the interface. Their name must also match: plainly when public, or qualified by
 * the interface when private. Finally, their parameters must agree under the generic-argument
 * mapping built between the interface and the implemented form. Each match becomes a node through
 * CreateAnalyzedMemberNode.
 */
using System.Collections.Generic;
using DevExpress.ZenmeRix.MetaData;

namespace CR_DecompilerUI {
    public class ImplementedByAnalyzer : OverridenByAnalyzer {
        internal ImplementedByAnalyzer() { }

        public ImplementedByAnalyzer(IAnalyzeInitiator initiator)
            : base(initiator) { }

        /// <summary>
        /// Only the type's own Interfaces array is searched, not its base types. A constructed
        /// generic interface matches through its generic definition, so IFoo&lt;int&gt; is found
        /// when searching by the name of IFoo&lt;T&gt;, and that constructed form is returned.
        /// </summary>
        ITypeInfo GetImplementInterface(ITypeInfo type, string fullyQualifiedName) {
            if(type == null)
                return null;

            ITypeInfo[] interfaces = type.Interfaces;
            if(interfaces == null)
                return null;
            foreach(ITypeInfo inter in interfaces) {
                if(inter == null)
                    continue;
                if(inter.IsGeneric && inter.GenericDefinition != null && inter.GenericDefinition.FullyQualifiedName == fullyQualifiedName)
                    return inter;
                if(inter.FullyQualifiedName == fullyQualifiedName)
                    return inter;
            }
            return null;
        }
        IEnumerable<IMethodInfo> FindImplementation(IAssemblyInfo info, IMethodInfo baseMethod) {
            ITypeInfo interfaceType = baseMethod.ParentType;
            if(interfaceType == null)
                yield break;

            string interfaceName = interfaceType.FullyQualifiedName;
            foreach(IMethodInfo derivedMethod in info.EnumeratePossibleOverrides(baseMethod)) {
                Visibility visibility = derivedMethod.Visibility;
                // Public candidates are treated as implicit implementations and private ones as
                // explicit implementations; any other visibility is skipped.
                if(visibility != Visibility.Public && visibility != Visibility.Private)
                    continue;
                ITypeInfo type = GetImplementInterface(derivedMethod.ParentType, interfaceName);
                if(type == null)
                    continue;
                if(visibility == Visibility.Public) {
                    if(derivedMethod.Name != baseMethod.Name)
                        continue;
                } else {
                    // For an explicit implementation, the expected name is the interface's display
                    // text joined to the method name, so with text "N.IFoo" and method "Bar" the
                    // candidate must be named "N.IFoo.Bar".
                    string name = string.Format("{0}.{1}", type.GetDisplayText(DisplayTextOptions.FullyQualifiedName), baseMethod.Name);
                    if(derivedMethod.Name != name)
                        continue;
                }
                // The mapping pairs the declaring interface with the matched interface found on
                // the candidate's type, which is what lets SignaturesAreEqual compare parameter
                // lists across generic arguments.
                Dictionary<ITypeInfo, ITypeInfo> arguments = GetGenericArgumentsTypesCache(interfaceType, type);
                if(!SignaturesAreEqual(derivedMethod.Parameters, baseMethod.Parameters, arguments))
                    continue;
                yield return derivedMethod;
            }
        }
        /// <summary>
        /// Because this is an iterator, bad input yields an empty sequence instead of null, and
        /// none of the checks run until enumeration begins.
        /// </summary>
        public override IEnumerable<TreeNode> Analyze(TreeNode node) {
            if(node == null)
                yield break;
            IMethodInfo baseMethod = node.Info as IMethodInfo;
            if(baseMethod == null)
                yield break;
            if(AssemblyInfos == null)
                yield break;
            // A method without a declaring type can have no interface to match, so it is rejected
            // here before any assembly is scanned.
            if(baseMethod.ParentType == null)
                yield break;

            foreach(IAssemblyInfo info in new List<IAssemblyInfo>(AssemblyInfos)) {
                foreach(IMethodInfo derivedMethod in FindImplementation(info, baseMethod)) {
                    TreeNode result = CreateAnalyzedMemberNode(derivedMethod);
                    yield return result;
                }
            }
        }
    }
}
