/*
 * Describes one source line of an expression, together with a preferred, a safe and a
 * variable-declaration range, and can take in other locations merged into it. BindToCode and
 * UnbindFromCode pass the editor binding to the base range and to all three extra ranges. The
 * range getters return copies. SafeRange widens its own safe range with the merged locations' safe
 * ranges, but only where their start or end falls on the same line.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace CR_DebuggerVisualizer
{
    internal class ExpressionLineLocation : ElementLocation, IMergeableExpressionValueLocation
    {
        private SourceRange _PreferredRange;
        private SourceRange _SafeRange;
        private SourceRange _VariableDeclarationRange;

        /// <summary>
        /// Created by the first Merge call; while it is null or empty, SafeRange returns the stored
        /// range unchanged.
        /// </summary>
        private List<IExpressionValueLocation> _Merged;

        public ExpressionLineLocation(SourceRange range, SourceRange preferredRange, SourceRange safeRange, SourceRange variableDeclarationRange)
            : base(range)
        {
            _PreferredRange = preferredRange;
            _SafeRange = safeRange;
            _VariableDeclarationRange = variableDeclarationRange;
        }

        public override void BindToCode(IDisposableEditPointFactory editPointFactory)
        {
            base.BindToCode(editPointFactory);

            _SafeRange.BindToCode(editPointFactory);
            _PreferredRange.BindToCode(editPointFactory);
            _VariableDeclarationRange.BindToCode(editPointFactory);
        }

        public override void UnbindFromCode()
        {
            // Extra ranges are released before the base, the reverse of the order in BindToCode.
            _SafeRange.RemoveAllBindings();
            _PreferredRange.RemoveAllBindings();
            _VariableDeclarationRange.RemoveAllBindings();

            base.UnbindFromCode();
        }

        public SourceRange PreferredRange 
        { 
            // Returns a new SourceRange built from the stored one, not the bound instance itself.
            get { return new SourceRange(_PreferredRange); }
        }

        public SourceRange SafeRange
        {
            get 
            {
                if (_Merged == null || _Merged.Count == 0)
                {
                    return new SourceRange(_SafeRange);
                }

                int startOffset = _SafeRange.Start.Offset;
                int endOffset = _SafeRange.End.Offset;

                foreach (IExpressionValueLocation location in _Merged)
                {
                    SourceRange mergedSafeRange = location.SafeRange;

                    // We want minimal offset, but we have to make sure that we are on the same 
                    // line as first token of current location (otherwise we will create line ranges 
                    // which start on lines where no expression starts)
                    if (mergedSafeRange.Start.Line == this._SafeRange.Start.Line)
                    {
                        startOffset = Math.Min(startOffset, mergedSafeRange.Start.Offset);
                    }

                    // Same goes for maximal offset
                    if (mergedSafeRange.End.Line == this._SafeRange.End.Line)
                    {
                        endOffset = Math.Max(endOffset, mergedSafeRange.End.Offset);
                    }
                }

                return new SourceRange(_SafeRange.Start.Line, startOffset, _SafeRange.End.Line, endOffset);
            }
        }

        public SourceRange VariableDeclarationRange
        {
            get { return new SourceRange(_VariableDeclarationRange); }
        }

        public void Merge(IExpressionValueLocation other)
        {
            // Null is ignored. Duplicates are not checked, which does not change the min/max
            // result.
            if (other == null)
            {
                return;
            }

            if (_Merged == null)
            {
                _Merged = new List<IExpressionValueLocation>();
            }

            _Merged.Add(other);
        }
    }
}
