/*
 * Lists the places where a type is instantiated. Analyze unwraps the type held by the node and
 * passes it to the inherited TypeAnalyze with InstantiatedInMethod as the criterion. It returns
 * null, rather than an empty sequence, when the node, its info or a type is missing.
 */
using System.Collections.Generic;
using DevExpress.ZenmeRix.MetaData;

namespace CR_DecompilerUI {
    public class InstantiatedInAnalyzer : Analyzer {
        internal InstantiatedInAnalyzer() { }

        public InstantiatedInAnalyzer(IAnalyzeInitiator initiator)
            : base(initiator) { }

        IEnumerable<TreeNode> AnalyzeTypeInstantiatedBy(ITypeInfo type) {
            return TypeAnalyze(type, InstantiatedInMethod, null);
        }
        public override IEnumerable<TreeNode> Analyze(TreeNode node) {
            if(node == null)
                return null;
            IMetaDataInfo info = node.Info;
            if(info == null)
                return null;
            ITypeInfo type = info as ITypeInfo;
            if(type == null)
                return null;
            return AnalyzeTypeInstantiatedBy(type);
        }
    }
}
