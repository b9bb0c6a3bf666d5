/*
 * Collects results in two lists that are created only on the first add, and keeps a settable
 * next-statement info. Null items are dropped. The read properties return an empty sequence until
 * something has been added, so readers never get null.
 */
using System.Collections.Generic;
using System.Linq;

namespace CR_DebuggerVisualizer
{
    class DebugContextProcessorResult
    {
        private List<ElementVisualInfo> _ElementVisualInfos;
        private List<ExpressionTree> _ExpressionTrees;
        
        protected internal void AddElementVisualInfo(ElementVisualInfo elementInfo)
        {
            if (elementInfo == null)
                return;

            if (_ElementVisualInfos == null)
                _ElementVisualInfos = new List<ElementVisualInfo>();

            _ElementVisualInfos.Add(elementInfo);
        }

        internal void AddExpressionTree(ExpressionTree tree)
        {
            if (tree == null)
                return;

            if (_ExpressionTrees == null)
                _ExpressionTrees = new List<ExpressionTree>();

            _ExpressionTrees.Add(tree);
        }
        public ElementVisualInfo NextStatementInfo { get; set; }
        /// <summary>
        /// Returns the stored list itself rather than a copy, so items added later show up through
        /// a reference obtained earlier.
        /// </summary>
        public IEnumerable<ElementVisualInfo> ElementVisualInfos { get { var result = _ElementVisualInfos; if (result != null) return result; return Enumerable.Empty<ElementVisualInfo>(); } }
        public IEnumerable<ExpressionTree> ExpressionTrees { get { var result = _ExpressionTrees; if (result != null) return result; return Enumerable.Empty<ExpressionTree>(); } }
    }
}
