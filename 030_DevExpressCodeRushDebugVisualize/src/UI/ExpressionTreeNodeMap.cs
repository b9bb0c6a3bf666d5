using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.DebugVisualizer.UI.Converters;

namespace DevExpress.CodeRush.DebugVisualizer.UI {
    /// <summary>
    /// The expression visualizer's map of a tree over the editor (ExpressionTreeNodeMapModel's element): a line under
    /// each node's text, one level lower for each level of the node, in the node map's colour (the parent line's
    /// colour while the node or one of its children has the focus).
    /// </summary>
    class ExpressionTreeNodeMap : Canvas {
        const double LevelOffset = 2;
        static readonly ExpressionFillMultiConverter fillConverter = new ExpressionFillMultiConverter();
        readonly ITextView view;
        readonly ExpressionTree expressionTree;

        public ExpressionTreeNodeMap(ITextView view, ExpressionTree expressionTree) {
            this.view = view;
            this.expressionTree = expressionTree;
            IsHitTestVisible = false;
        }

        public void GenerateNodes() {
            Children.Clear();
            expressionTree?.TopNode?.Accept(AddNode);
        }

        void AddNode(ExpressionTreeNode node) {
            if(!node.CanBeVisualized)
                return;
            var lines = node.LineSpan;
            for(int line = lines.Start.Line; line <= lines.End.Line; line++) {
                int start = line == lines.Start.Line ? lines.Start.Character : 0;
                int end = line == lines.End.Line ? lines.End.Character : view.LengthOfLine(line) ?? start;
                Rect? first = view.GetCharacterBounds(line, start);
                Rect? last = view.GetCharacterBounds(line, System.Math.Max(start, end - 1));
                if(first == null || last == null)
                    continue;
                var stroke = new Line { X1 = 0, Y1 = 0, X2 = System.Math.Max(0, last.Value.Right - first.Value.Left), Y2 = 0, StrokeThickness = 1 };
                var fill = new MultiBinding { Converter = fillConverter };
                fill.Bindings.Add(new Binding("ColorOptions") { Source = DataContext });
                fill.Bindings.Add(new Binding(nameof(ExpressionTreeNode.Focus)) { Source = node });
                stroke.SetBinding(Shape.StrokeProperty, fill);
                SetLeft(stroke, first.Value.Left);
                SetTop(stroke, first.Value.Bottom + node.Level * LevelOffset);
                Children.Add(stroke);
            }
        }
    }
}
