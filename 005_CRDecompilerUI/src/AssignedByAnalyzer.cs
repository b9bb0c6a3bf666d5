/*
 * Finds the methods whose IL stores to a field selected in the tree and yields one node for each
 * of them. Analyze accepts only field nodes and returns a lazy search. The search walks each known
 * assembly, resolves the field's token there, and tests each method's stfld and stsfld
 * instructions. No work happens until the caller enumerates the result.
 */
using System.Collections.Generic;
using DevExpress.ZenmeRix.MetaData;
namespace CR_DecompilerUI {
    public class AssignedByAnalyzer : Analyzer {
        internal AssignedByAnalyzer() {}
        public AssignedByAnalyzer(IAnalyzeInitiator initiator) : base(initiator) { }
        /// <summary>
        /// Keeps only instance (Stfld) and static (Stsfld) stores, so field loads never count as
        /// assignments. A null set yields nothing.
        /// </summary>
        IEnumerable<Instruction> FilterAssignedInstuctions(IEnumerable<Instruction> instructions) {
            if (instructions == null)
                yield break;
            foreach (var item in instructions) {
                if (item.InstructionType == InstructionType.Stsfld || item.InstructionType == InstructionType.Stfld)
                    yield return item;
            }
        }
        IEnumerable<TreeNode> AnalyzeMemberUsedBy(IMemberInfo member) {
            var assemblies = AssemblyInfos;
            if (assemblies == null)
                yield break;
            // make the enumeration safe
            List<IAssemblyInfo> safeAssemblies = new List<IAssemblyInfo>(assemblies);
            foreach (var safeAssembly in safeAssemblies) {
                IAssemblyInfo info = safeAssembly;
                IMetaDataInfo memberInfo = member;
                // In the field's own assembly the token comes from its definition, and elsewhere
                // from a reference lookup. A nil token means this assembly has no link to the
                // field, so its methods are never scanned.
                int memberToken = ((IAssemblyItem)member).Assembly == info ? info.GetToken(ref memberInfo, false) : info.FindReferenceToken((IMetaDataInfo)member);
                if (AssemblyItem.IsNilToken(memberToken))
                    continue;
                var instructionSets = info.EnumerateMethodsWithInstructions();
                foreach (var instructionSet in instructionSets) {
                    var fieldInstructionSets = FilterAssignedInstuctions(instructionSet.Value);
                    if (!UsesInInstructions(member, memberToken, fieldInstructionSets))
                        continue;
                    // Each set's key is the method token, which is resolved back to metadata to
                    // build the result node.
                    IMetaDataInfo containerInfo = info.FindInfoByToken(instructionSet.Key, null, 0);
                    TreeNode node = CreateAnalyzedMemberNode(containerInfo);
                    yield return node;
                }
            }
        }
        public override IEnumerable<TreeNode> Analyze(TreeNode node) {
            if (node == null)
                return null;
            IFieldInfo fieldInfo = node.Info as IFieldInfo;
            if (fieldInfo == null)
                return null;
            return AnalyzeMemberUsedBy(fieldInfo);            
        }
    }
}
