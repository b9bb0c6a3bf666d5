/*
 * Groups an assembly's extern methods by their import scope and yields one details node per scope,
 * with one child node for each method. Analyze accepts only assembly nodes. The grouping
 * dictionary is filled completely when enumeration starts, before the first node is yielded.
 */
using System.Collections.Generic;
using DevExpress.ZenmeRix.MetaData;

namespace CR_DecompilerUI {
    public class DllImportsAnalyzer : Analyzer {
        internal DllImportsAnalyzer() { }
        public DllImportsAnalyzer(IAnalyzeInitiator initiator) : base(initiator) { }
        /// <summary>
        /// Drops non-extern methods and empty scopes. A known scope gets the method appended, while
        /// a new scope starts its own list. Scope strings use the dictionary's default exact,
        /// case-sensitive comparison.
        /// </summary>
        void RetrieveDllImport(IMethodInfo info, Dictionary<string, List<IMetaDataInfo>> imports) {
            if (!info.IsExtern)
                return;
            var scope = info.GetImportScope();
            if (string.IsNullOrEmpty(scope))
                return;
            if (imports.ContainsKey(scope))
                imports[scope].Add(info);
            else
                imports.Add(scope, new List<IMetaDataInfo>() { info });
        }
        void FindDLLImports(IAssemblyInfo assemblyInfo, Dictionary<string, List<IMetaDataInfo>> imports) {
            var methods = assemblyInfo.EnumerateDllImports();
            foreach (var item in methods) {
                RetrieveDllImport(item, imports);
            }
        }
        IEnumerable<TreeNode> AnalyzeAssemblyDllImports(IAssemblyInfo info) {
            Dictionary<string, List<IMetaDataInfo>> imports = new Dictionary<string, List<IMetaDataInfo>>();
            FindDLLImports(info, imports);
            foreach (var item in imports) {
                var name = item.Key;
                var members = item.Value;
                // Guards against empty keys or missing lists, although RetrieveDllImport never
                // stores either.
                if (string.IsNullOrEmpty(name) || members == null)
                    continue;
                // The scope name becomes the root label, and its members are attached as children
                // instead of being yielded on their own.
                DetailsTreeNode root = new DetailsTreeNode(name, 82, null);
                foreach (var member in members) {
                    var node = CreateAnalyzedMemberNode(member);
                    root.AddChild(node);
                }
                yield return root;
            }
        }
        public override System.Collections.Generic.IEnumerable<TreeNode> Analyze(TreeNode node) {
            if (node == null)
                return null;
            IAssemblyInfo assembly = node.Info as IAssemblyInfo;
            if (assembly == null)
                return null;
            return AnalyzeAssemblyDllImports(assembly);
        }
   }
}
