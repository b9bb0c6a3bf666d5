/*
 * Carries the visual infos of expression trees to event handlers. SetValues copies the given
 * sequence into an array, turning null into an empty one. Until SetValues is called,
 * ExpressionVisuals is null and HasExpressionVisuals is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CR_DebuggerVisualizer
{
    internal class ExpressionTreeEventArgs : EventArgs
    {
        ElementVisualInfo[] _ExpressionVisuals;

        public void SetValues(IEnumerable<ElementVisualInfo> expressionVisuals)
        {
            _ExpressionVisuals = (expressionVisuals ?? Enumerable.Empty<ElementVisualInfo>()).ToArray();
        }

        public IEnumerable<ElementVisualInfo> ExpressionVisuals
        {
            get { return _ExpressionVisuals; }
        }
        public bool HasExpressionVisuals
        {
            get
            {
                if (ExpressionVisuals == null)
                    return false;

                return ExpressionVisuals.Any();
            }
        }
    }
}
