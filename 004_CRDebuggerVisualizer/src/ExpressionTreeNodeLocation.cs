/*
 * Locates one expression tree node, split into per-line ExpressionLineLocation entries that can be
 * indexed, enumerated as plain ranges or counted. Binding and unbinding pass from the base range
 * to each line location. Contains reports whether a given line location's range equals one of the
 * node's lines.
 */
using System.Collections.Generic;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
    internal class ExpressionTreeNodeLocation : ElementLocation
    {
        private ExpressionLineLocation[] _LineRanges;

        public ExpressionTreeNodeLocation(SourceRange range)
            : base(range)
        {
            // With this constructor the node starts with no lines, so LineCount is 0 and
            // LineRanges yields nothing.
            _LineRanges = new ExpressionLineLocation[0];
        }

        public ExpressionTreeNodeLocation(SourceRange range, ExpressionLineLocation[] lineRanges)
            : base(range)
        {
            _LineRanges = lineRanges;
        }

        public ExpressionLineLocation this[int index]
        {
            get
            {
                return _LineRanges[index];
            }            
        }

        public IEnumerable<SourceRange> LineRanges
        {
            get
            {
                for (int i = 0; i < _LineRanges.Length; i++)
                {
                    yield return _LineRanges[i].Range;
                }
            }
        }

        public int LineCount { get { return _LineRanges.Length; } }

        public override void BindToCode(IDisposableEditPointFactory editPointFactory)
        {
            base.BindToCode(editPointFactory);

            for (int i = 0; i < _LineRanges.Length; i++)
            {
                _LineRanges[i].BindToCode(editPointFactory);
            }
        }

        public override void UnbindFromCode()
        {
            // Unlike binding, the base range is released before the lines.
            base.UnbindFromCode();

            for (int i = 0; i < _LineRanges.Length; i++)
            {
                _LineRanges[i].UnbindFromCode();
            }
        }

        public bool Contains(IElementLocation location)
        {
            // Only line locations can match, and they are compared by range equality rather than
            // by instance.
            if (!(location is ExpressionLineLocation))
            {
                return false;
            }

            for (int i = 0; i < _LineRanges.Length; i++)
            {
                if (_LineRanges[i].Range == location.Range)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
