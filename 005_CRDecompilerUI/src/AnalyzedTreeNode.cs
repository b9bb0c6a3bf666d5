/*
 * Tree node with image index 85 whose children come from the given analyzer's Analyze method, if
 * there is one.
 */
namespace CR_DecompilerUI {

	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.ZenmeRix.Decompiler;


	internal class AnalyzedTreeNode : DetailsTreeNode {
		 
		public AnalyzedTreeNode(string name, Analyzer analyzer) : base(name, 85) {
			if (analyzer != null) {
				Collector = new ChildCollector(analyzer.Analyze);
			}
		}
	}
}
