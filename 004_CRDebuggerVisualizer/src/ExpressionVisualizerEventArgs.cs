/*
 * Event arguments for the expression visualizer. They add the debug scope, active range, text
 * document and the visualizer's own visual info to the expression-tree arguments. SetValues fills
 * the base visuals first and then stores the four extra values, which can only be read afterwards.
 */
using System.Collections.Generic;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
    internal class ExpressionVisualizerEventArgs : ExpressionTreeEventArgs
    {
        private ElementVisualInfo _ExpressionVisualizerVisuals;
        private TextDocument _TextDocument;
        private SourceRange _ActiveRange;
        private IDebugScope _Scope;

        public ElementVisualInfo ExpressionVisualizerVisuals
        {
            get { return _ExpressionVisualizerVisuals; }
        }

        public TextDocument TextDocument
        {
            get { return _TextDocument; }
        }

        public SourceRange ActiveRange
        {
            get { return _ActiveRange; }
        }

        public IDebugScope Scope
        {
            get { return _Scope; }
        }

        public bool HasExpressionVisualizerVisuals
        {
            // False until SetValues is called, and also when SetValues is given null visualizer
            // visuals.
            get { return ExpressionVisualizerVisuals != null;  }
        }

        public void SetValues(IDebugScope scope, SourceRange activeRange, TextDocument textDocument, IEnumerable<ElementVisualInfo> expressionVisuals, ElementVisualInfo expressionVisualizerVisuals)
        {
            SetValues(expressionVisuals);

            _Scope = scope;
            _ActiveRange = activeRange;
            _ExpressionVisualizerVisuals = expressionVisualizerVisuals;
            _TextDocument = textDocument;
        }
    }
}
