/*
 * Gathers the visual infos and expression trees produced by one processing step. Null items are
 * dropped, each list is created on the first non-null Add, and empty sequences are returned when
 * nothing was added. DebuggerContextProcessedEventArgs.Add copies both sequences into the event
 * data.
 */
using System.Linq;
using System.Collections.Generic;
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;

namespace DevExpress.CodeRush.DebugVisualizer.Core
{
    public class DebuggerContextProcessingResult
    {
        /// <summary>
        /// Stay null until the first non-null item is added.
        /// </summary>
        List<ElementVisualInfo> visualInfos;
        List<ExpressionTree> expressionTrees;

        public void Add(ElementVisualInfo visualInfo)
        {
            if (visualInfo == null)
                return;
            if (visualInfos == null)
                visualInfos = new List<ElementVisualInfo>();
            visualInfos.Add(visualInfo);
        }
        public void Add(ExpressionTree tree)
        {
            if (tree == null)
                return;
            if (expressionTrees == null)
                expressionTrees = new List<ExpressionTree>();
            expressionTrees.Add(tree);
        }

        public IEnumerable<ElementVisualInfo> VisualInfos { get { return visualInfos ?? Enumerable.Empty<ElementVisualInfo>(); } }
        public IEnumerable<ExpressionTree> ExpressionTrees { get { return expressionTrees ?? Enumerable.Empty<ExpressionTree>(); } }
    }
}
