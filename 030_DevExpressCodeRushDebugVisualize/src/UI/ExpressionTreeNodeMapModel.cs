/*
 * Acts as the model behind a document adornment: on request it builds an ExpressionTreeNodeMap for
 * the stored expression tree, makes itself that element's data context so its option properties
 * are reachable, and generates the nodes.
 */
using System.Windows;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
using DevExpress.CodeRush.DebugVisualizer.Options;

namespace DevExpress.CodeRush.DebugVisualizer.UI
{
    internal class ExpressionTreeNodeMapModel : IDocumentAdornmentModel, IHaveCustomLocation
    {
        private ExpressionTree expressionTree;

        /// <summary>
        /// Only the options are set here; the expression tree field stays null.
        /// </summary>
        public ExpressionTreeNodeMapModel()
        {
            Options = new DefaultOptionsProvider();
        }

        public ExpressionTreeNodeMapModel(ExpressionTree expressionTree, IOptionsProvider options)
        {
            this.expressionTree = expressionTree;
            Options = options;
        }

        public IOptionsProvider Options { get; }

        public IColorOptions ColorOptions => Options.ColorOptions;

        public IGeneralOptions GeneralOptions => Options.GeneralOptions;

        public string Feature => "Debug Visualizer";

        public FrameworkElement CreateVisualElement(ITextView wpfView, TextViewAdornment viewAdornment)
        {
            var result = new ExpressionTreeNodeMap(wpfView, expressionTree)
            {
                DataContext = this
            };
            // Nodes are generated after the data context is assigned, so the model is already
            // attached when generation runs.
            result.GenerateNodes();
            return result;
        }
    }
}
