/*
 * Extends the base block matching so that, while two normalized blocks are compared, it records
 * which variable of the first block matched which variable of the second. It also collects
 * expression pairs in which either side is an inlined-variable expression. Binary, primitive,
 * logical and relational expressions are compared only through their child collections instead of
 * by the base rules. The signature check is switched off for every pair. After Match has run, the
 * engine reads VariablesMap and the inlined expression lists of the result. The fields
 * _FirstBlock, _SecondBlock and _Result come from the base class.
 */
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
    public class HighlightingDuplicateBlockMatching : DuplicateCodeBlockMatching {

        /// <summary>
        /// Maps each variable of the first block to its counterpart in the second. When a
        /// first-block variable matches more than once, only its first partner is kept, because
        /// later adds for an existing key are skipped.
        /// </summary>
        private Dictionary<IElement, IElement> _VariablesMap = new Dictionary<IElement, IElement>();

        public HighlightingDuplicateBlockMatching(DuplicateCodeBlock firstBlock, DuplicateCodeBlock secondBlock)
            : base(null, firstBlock, secondBlock) {}

        /// <summary>
        /// Adds to both result lists together, so Expressions1[i] and Expressions2[i] always stay a
        /// pair. The engine reads them by index. It is enough that one of the two blocks treats its
        /// expression as inlined.
        /// </summary>
        void AddInlinedExpressionsIfNeeded(IExpression firstExpression, IExpression secondExpression) {
            if (firstExpression == null || secondExpression == null)
                return;
            if (_FirstBlock.IsInlinedVariableExpression(firstExpression)
                || _SecondBlock.IsInlinedVariableExpression(secondExpression)) {
                _Result.Expressions1.Add(firstExpression.ToLanguageElement());
                _Result.Expressions2.Add(secondExpression.ToLanguageElement());
            }
        }
        /// <summary>
        /// Two operations match here when their child collections match, compared through the
        /// collection overload of CheckFullMatch.
        /// </summary>
        bool CheckChildrenMatch(IExpression first, IExpression second, bool setMatchResult) {
            IElementCollection firstChildren = GetChildren(first);
            IElementCollection secondChildren = GetChildren(second);
            return CheckFullMatch(firstChildren, secondChildren, setMatchResult);
        }
        public override bool CheckFullMatch(IElement firstElement, IElement secondElement, bool setMatchResult) {
            var result = base.CheckFullMatch(firstElement, secondElement, setMatchResult);
            // Records a pair only after the base comparison succeeds and both sides are variables,
            // so a failed comparison never adds to the map.
            if (result && firstElement is IBaseVariable && secondElement is IBaseVariable)
                if (!_VariablesMap.ContainsKey(firstElement))
                    _VariablesMap.Add(firstElement, secondElement);
            return result;
        }
        protected override bool CheckBinaryOperationMatch(IBinaryOperatorExpression first, IBinaryOperatorExpression second, bool setMatchResult) {
            return CheckChildrenMatch(first, second, setMatchResult);
        }
        protected override bool CheckPrimitiveExpressionMatch(IPrimitiveExpression first, IPrimitiveExpression second, bool setMatchResult) {
            return CheckChildrenMatch(first, second, setMatchResult);
        }
        protected override bool CheckLogicalOperationMatch(ILogicalOperationExpression first, ILogicalOperationExpression second, bool setMatchResult) {
            return CheckChildrenMatch(first, second, setMatchResult);
        }
        protected override bool CheckRelationOperation(IRelationalOperationExpression first, IRelationalOperationExpression second, bool setMatchResult) {
            return CheckChildrenMatch(first, second, setMatchResult);
        }
        public override bool CheckExpressionMatch(IExpression firstExpression, IExpression secondExpression, bool setMatchResult) {
            // Inlined expressions are collected only for pairs that have already matched. A
            // mismatch returns before anything is added.
            if (base.CheckExpressionMatch(firstExpression, secondExpression, setMatchResult) == false)
                return false;
            AddInlinedExpressionsIfNeeded(firstExpression, secondExpression);
            return true;
        }
        /// <summary>
        /// Answers false for every pair, so a signature match never counts while matching for
        /// highlighting.
        /// </summary>
        protected override bool CheckExpressionsSignatureMatch(IExpression firstExpr, IExpression secondExpr) {
            return false;
        }
        /// <summary>
        /// Read by the engine right after Match. It is stored in both directions as the block
        /// pair's variable mapping.
        /// </summary>
        internal Dictionary<IElement, IElement> VariablesMap { get { return _VariablesMap; } }
    }
}
