/*
 * Collects what is known about one expression: its source, the code to evaluate, flags about its
 * kind, and lists of sub-nodes, repeated code, line ranges and sub-expression results that are
 * created on first use. When TemplatedCode is set, GetCodeToEvaluate builds the code by replacing
 * each placeholder key added through Add(string, ...) with that sub-expression's value as code.
 * CreateTemplateCode makes those placeholders from the current sub-node count.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using System;
using System.Linq;
using System.Text;

namespace CR_DebuggerVisualizer
{
	internal class ExpressionInfo
	{
        #region Properties

        List<ExpressionTreeNodeData> _SubNodes;
        List<ExpressionDecor> _RepeatedCode;
        List<ExpressionLineLocation> _LineRanges;
        Dictionary<string, IExpressionResult> _Subexpressions;
        IExpressionResult _Qualifier;

        public IExpressionResult Qualifier
        {
            get { return _Qualifier; }
        }

        public string SourceCode { get; set; }
        public string CodeToEvaluate { get; set; }
        /// <summary>
        /// An empty TemplatedCode means CodeToEvaluate is used as is; otherwise each placeholder is
        /// replaced at every place it occurs.
        /// </summary>
        public string GetCodeToEvaluate(IVSDebuggerEngine vsDebugger, IDeclarationCache cache)
        {
            if (string.IsNullOrEmpty(TemplatedCode))
                return CodeToEvaluate;
            var result = new StringBuilder(TemplatedCode);
            foreach (var item in _Subexpressions)
            {
                var valueAsCode = item.Value.GetValueAsCode(vsDebugger, cache);
                result.Replace(item.Key, valueAsCode);
            }
            return result.ToString();
        }
        public string TemplatedCode { get; set; }
        /// <summary>
        /// Gives "«n»" where n is one more than the number of sub-nodes, so with two sub-nodes it
        /// is "«3»". The closing mark keeps "«1»" from matching inside "«11»" during replacement.
        /// </summary>
        public string CreateTemplateCode()
        {
            int count = _SubNodes == null ? 1 : _SubNodes.Count + 1;
            return "«" + count + "»";
        }
        public string Name { get; set; }

        public bool IsValidNestedTopExpression { get; set; }
        public bool IsOutOrRefArgument { get; set; }
        public bool IsPrimitiveLiteral { get; set; }

        public SourceRange Range { get; set; }
        public SourceRange ReferencedVariableRange { get; set; }
        public bool IsVariableReference
        {
            get { return !ReferencedVariableRange.IsEmpty; }
        }
        public bool IsFieldReference { get; set; }
        public bool IsPropertyReference { get; set; }

        public OperatorFamily OperatorFamily { get; set; }
        public bool IsComplexBooleanExpression { get; set; }
        public bool CanChangeValue { get; set; }
        public bool IsInReadOnlyCode { get; set; }

        public bool LockLeft { get; set; }
        public bool LockRight { get; set; }

		public bool ShouldUseChildValue { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// This property and the next two return an empty sequence until the first matching Add.
        /// </summary>
        public IEnumerable<ExpressionLineLocation> LineRanges
        {
            get { return _LineRanges ?? Enumerable.Empty<ExpressionLineLocation>(); }
        }
        public IEnumerable<ExpressionTreeNodeData> SubNodes
        {
            get { return _SubNodes ?? Enumerable.Empty<ExpressionTreeNodeData>(); }
        }
        public IEnumerable<ExpressionDecor> RepeatedCode
        {
            get { return _RepeatedCode ?? Enumerable.Empty<ExpressionDecor>(); }
        }
        /// <summary>
        /// Line ranges lying inside the new one are dropped before it is added, so an enclosing
        /// range replaces the ones it covers.
        /// </summary>
        public void Add(ExpressionLineLocation lineLocation)
        {
            if (_LineRanges == null)
                _LineRanges = new List<ExpressionLineLocation>();
            _LineRanges.RemoveAll(line => lineLocation.Range.Contains(line.Range));
            _LineRanges.Add(lineLocation);
        }
        public void Add(ExpressionTreeNodeData subNode)
        {
            if (_SubNodes == null)
                _SubNodes = new List<ExpressionTreeNodeData>();
            _SubNodes.Add(subNode);
        }
        public void Add(ExpressionDecor repeatedCode)
        {
            if (_RepeatedCode == null)
                _RepeatedCode = new List<ExpressionDecor>();
            _RepeatedCode.Add(repeatedCode);
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated placeholder, and the most recent qualifier
        /// sub-expression becomes Qualifier.
        /// </summary>
        public void Add(string parentCodeTemplate, IExpressionResult subexpressionValue, bool isQualifier)
        {
            if (_Subexpressions == null)
                _Subexpressions = new Dictionary<string, IExpressionResult>();
            _Subexpressions.Add(parentCodeTemplate, subexpressionValue);
            if (isQualifier)
                _Qualifier = subexpressionValue;
        }
        #endregion
    }
}
