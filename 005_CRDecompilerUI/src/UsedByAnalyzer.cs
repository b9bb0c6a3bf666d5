/*
 * Finds what uses a given type or member and returns one result tree node per user. Analyze checks
 * the node's metadata: a member is first swapped for the base virtual method it overrides, and
 * then the method instructions of each assembly in AssemblyInfos are scanned for its token. A type
 * goes to the inherited TypeAnalyze, together with the UsesInMethod and UsesInField predicates.
 */
using DevExpress.ZenmeRix.MetaData;
using System.Collections.Generic;

namespace CR_DecompilerUI
{
    public class UsedByAnalyzer : Analyzer
    {
        internal UsedByAnalyzer()
        {
        }

        public UsedByAnalyzer(IAnalyzeInitiator initiator)
            : base(initiator)
        {
        }

        /// <summary>
        /// Stops at the first check that reports a match; the instruction scan here gets a zero
        /// token, while the member path passes a resolved one.
        /// </summary>
        bool UsesInMethod(ITypeInfo type, IEnumerable<IMethodInfo> constructors, IMethodInfo method)
        {
            if (type == null || method == null)
                return false;
            if (ExposesInMethod(type, constructors, method))
                return true;
            if (InstantiatedInMethod(type, constructors, method))
                return true;
            if (UsesInInstructions(type, 0, GetInstructions(method)))
                return true;

            return false;
        }

        /// <summary>
        /// For fields only ExposesInField is consulted, and a null type or field counts as no use.
        /// </summary>
        bool UsesInField(ITypeInfo type, IFieldInfo field)
        {
            if (type == null || field == null)
                return false;
            if (ExposesInField(type, field))
                return true;
            return false;
        }

        IEnumerable<TreeNode> AnalyzeTypeUsedBy(ITypeInfo type)
        {
            return TypeAnalyze(type, UsesInMethod, UsesInField);
        }

        /// <summary>
        /// For an override, walks the base types nearest first, looking for a virtual method with
        /// the same name and a signature that matches once generic arguments are mapped. It returns
        /// that base method; otherwise the member comes back unchanged.
        /// </summary>
        IMemberInfo GetVirtualMemberIfNeeded(IMemberInfo member)
        {
            IMethodInfo method = member as IMethodInfo;
            if (method == null || !MethodIsOverride(method))
                return member;
            ITypeInfo parentType = method.ParentType;
            if (parentType == null)
                return member;
            IMethodInfo vMethod = null;
            ITypeInfo baseType = parentType.BaseType;
            while (baseType != null)
            {
                IMethodInfo[] methods = baseType.Methods;
                if (methods != null)
                {
                    bool found = false;
                    foreach (IMethodInfo mi in methods)
                    {
                        if (mi == null || !MethodIsVirtual(mi) || mi.Name != method.Name)
                            continue;
                        Dictionary<ITypeInfo, ITypeInfo> genericArgumentEntries = GetGenericArgumentsTypesCache(parentType, baseType);
                        if (SignaturesAreEqual(method.Parameters, mi.Parameters, genericArgumentEntries))
                        {
                            vMethod = mi;
                            found = true;
                            break;
                        }
                    }
                    // The found flag ends the outer walk, so a match in the nearest base type
                    // wins.
                    if (found)
                        break;
                }
                baseType = baseType.BaseType;
            }
            if (vMethod == null)
                return member;
            return vMethod;
        }

        /// <summary>
        /// Runs lazily, over a copy of AssemblyInfos taken when enumeration starts; a null list
        /// yields nothing.
        /// </summary>
        IEnumerable<TreeNode> AnalyzeMemberUdedBy(IMemberInfo member)
        {
            IEnumerable<IAssemblyInfo> aInfos = AssemblyInfos;
            if (aInfos == null)
                yield break;
            member = GetVirtualMemberIfNeeded(member);
            foreach (IAssemblyInfo assemblyInfo in new List<IAssemblyInfo>(aInfos))
            {
                IMetaDataInfo theExposedToken = member;
                // The member's own assembly gives its definition token, other assemblies give a
                // reference token, and a nil token skips that assembly unscanned.
                int reference = ((member.Assembly == assemblyInfo) ? assemblyInfo.GetToken(ref theExposedToken, false) : assemblyInfo.FindReferenceToken(member));
                if (AssemblyItem.IsNilToken(reference))
                    continue;
                foreach (var item in assemblyInfo.EnumerateMethodsWithInstructions())
                {
                    // Key is the method's token and Value its instructions; each matching method
                    // is resolved by token into one node.
                    if (!UsesInInstructions(member, reference, item.Value))
                        continue;
                    IMetaDataInfo info = assemblyInfo.FindInfoByToken(item.Key, null, 0);
                    TreeNode node = CreateAnalyzedMemberNode(info);
                    yield return node;
                }
            }
        }

        /// <summary>
        /// Returns null, not an empty sequence, for a null node, missing info, or info that is
        /// neither a member nor a type; members are tested first.
        /// </summary>
        public override IEnumerable<TreeNode> Analyze(TreeNode node)
        {
            if (node == null)
                return null;
            IMetaDataInfo info = node.Info;
            if (info == null)
                return null;
            IMemberInfo member = info as IMemberInfo;
            if (member != null)
                return AnalyzeMemberUdedBy(member);
            ITypeInfo type = info as ITypeInfo;
            if (type != null)
                return AnalyzeTypeUsedBy(type);
            return null;
        }
    }
}
