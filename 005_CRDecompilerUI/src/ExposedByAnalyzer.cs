/*
 * Reports where a selected type is exposed by handing it to the base TypeAnalyze along with
 * ExposesInMethod and ExposesInField as the method and field checks. Analyze returns null for a
 * missing node, missing metadata, or metadata that is not a type.
 */
using System.Collections.Generic;
using DevExpress.ZenmeRix.MetaData;
namespace CR_DecompilerUI {
    public class ExposedByAnalyzer : Analyzer {
        internal ExposedByAnalyzer() {}
        public ExposedByAnalyzer(IAnalyzeInitiator initiator) : base(initiator) { }
        IEnumerable<TreeNode> AnalyzeTypeExposedBy(ITypeInfo type) {
            return TypeAnalyze(type, ExposesInMethod, ExposesInField);
        }
        public override IEnumerable<TreeNode> Analyze(TreeNode node) {
            if (node == null)
                return null;
            IMetaDataInfo info = node.Info;
            if (info == null)
                return null;
            ITypeInfo type = info as ITypeInfo;
            if (type == null)
                return null;
            return AnalyzeTypeExposedBy(type);
        }
    }
}
