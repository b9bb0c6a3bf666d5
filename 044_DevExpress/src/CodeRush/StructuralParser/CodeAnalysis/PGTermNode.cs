/*
 * Wraps one source element as a leaf of a PGNode graph and answers two questions about it: how a
 * named variable is read or written inside the element, and whether the element breaks control
 * flow. The constructor classifies the element and takes a sequence number from static counters
 * that every instance shares, so ToString labels depend on creation order since the last
 * RefreshCounters call. GetDetectionResult picks a handler by element kind: variable declaration,
 * assignment or generic statement. Each handler collects matching references with
 * FindRefExpressions, classifies each one and folds the results with
 * AssignmentAnalysisRules.Sequence. Flow-break answers come from the element type alone.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis {
    /// <summary>
    /// Represents a terminal node in an alternative graph (a or b).
    /// </summary>
    public class PGTermNode : PGNode {
        #region Consts

        /// <summary>
        /// Prefixes that ToString joins with the sequence number. Counters start at -1, so after a
        /// refresh the first statement node reads St0 and the third reads St2.
        /// </summary>
        private const string STR_StatementLabel = "St";
        private const string STR_ExpressionLabel = "Expr";
        private const string STR_VariableLabel = "Var";
        private const string STR_InitializedVariableLabel = "IVar";
        /// <summary>
        /// Names that begin with this prefix go through SourceModelUtils.CleanUpName before they
        /// are compared with reference names.
        /// </summary>
        private const string STR_AT = "@";

        #endregion
        #region Fields

        /// <summary>
        /// These counters are static, so every node built since the last RefreshCounters call draws
        /// from the same sequence, whichever graph it belongs to.
        /// </summary>
        protected static int _StatementsCnt;
        protected static int _ExpressionsCnt;
        protected static int _VariableCnt;
        protected static int _InitVariableCnt;

        /// <summary>
        /// A null element marks an empty node: ToString gives "Empty", and both analyses return
        /// their neutral results.
        /// </summary>
        private IElement _Element;
        /// <summary>
        /// Stays -1, with an empty _Name, when the element is not a field, statement or expression.
        /// </summary>
        private int _Number;
        private string _Name;

        #endregion
        #region Constructor

        /// <summary>
        /// Sets every counter to -1 before any instance exists.
        /// </summary>
        static PGTermNode() {
            RefreshCounters();
        }
        public PGTermNode(PGNode parent)
            : base(parent) {
            _Element = null;
            InitializeVariables(null);
        }
        public PGTermNode(PGNode parent, IElement element)
            : base(parent) {
            _Element = element;
            InitializeVariables(element);
        }

        #endregion
        #region Private methods

        /// <summary>
        /// Kinds are tested in the order field, statement, expression, and the first match returns.
        /// An element that fits more than one kind therefore advances only one counter.
        /// </summary>
        private void InitializeVariables(IElement element) {
            _Name = string.Empty;
            _Number = -1;

            if(element == null)
                return;
            if(element is IFieldElement) {
                IFieldElement fieldDeclaration = (IFieldElement)element;
                // A field with an initializer expression is counted as an initialized variable
                // (IVar); a field without one is counted as a plain variable (Var).
                if(fieldDeclaration.Expression != null) {
                    ++_InitVariableCnt;
                    _Name = STR_InitializedVariableLabel;
                    _Number = _InitVariableCnt;
                } else {
                    ++_VariableCnt;
                    _Name = STR_VariableLabel;
                    _Number = _VariableCnt;
                }
                return;
            }
            if(element is IStatement) {
                ++_StatementsCnt;
                _Name = STR_StatementLabel;
                _Number = _StatementsCnt;
                return;
            }
            if(element is IExpression) {
                ++_ExpressionsCnt;
                _Name = STR_ExpressionLabel;
                _Number = _ExpressionsCnt;
            }
        }
        /// <summary>
        /// Walks the element and all of its descendants depth-first, parent before children. It
        /// collects references whose name matches and whose resolved target is the very declaration
        /// object of that reference. A null element gives an empty collection.
        /// </summary>
        private IElementCollection FindRefExpressions(IElement element, string refName, ISourceTreeResolver resolver) {
            IElementCollection result = new IElementCollection();
            if(element == null)
                return result;
            if(refName.StartsWith(STR_AT))
                refName = SourceModelUtils.CleanUpName(refName);
            if(element is IElementReferenceExpression) {
                if(LiteModelUtils.NamesMatch(element, refName)) {
                    // A resolver filled in here is also passed down to the children, so the
                    // default is looked up at most once per branch.
                    if(resolver == null)
                        resolver = ParserServices.SourceTreeResolver;
                    IElement resolvedElement = resolver.ResolveFirst(element, refName);
                    IElement declaration = element.GetDeclaration();
                    // Comparing by reference drops same-named references that resolve to some
                    // other symbol, such as a shadowing local.
                    if(resolvedElement == declaration)
                        result.Add(element);
                }
            }
            foreach(IElement child in element.AllChildren)
                result.AddRange(FindRefExpressions(child, refName, resolver));
            return result;
        }
        /// <summary>
        /// Case sensitivity is decided per parameter from its language. The first matching
        /// parameter is returned; null parameters are skipped; no match gives null.
        /// </summary>
        private IParameterElement GetParamByName(IParameterElementCollection parameters, string name) {
            if(parameters == null)
                return null;
            int count = parameters.Count;
            for(int i = 0; i < count; i++) {
                IParameterElement parameter = parameters[i];
                if(parameter == null)
                    continue;
                bool caseSensitive = ParserServices.IsCaseSensitiveLanguage(parameter);
                if(string.Compare(parameter.Name, name, !caseSensitive) == 0)
                    return parameter;
            }
            return null;
        }
        /// <summary>
        /// Any index outside 0..count-1 gives null. For example, with 2 parameters, index 2 returns
        /// null and the caller treats the argument as not out or ref.
        /// </summary>
        private IParameterElement GetParamByIndex(IParameterElementCollection parameters, int index) {
            if(parameters == null)
                return null;
            int count = parameters.Count;
            if(index < 0 || index > count - 1)
                return null;
            return parameters[index];
        }
        /// <summary>
        /// True only when the declaration is the loop variable of its parent foreach. This lets a
        /// loop variable with no initializer still count as assigned.
        /// </summary>
        private bool IsLoopDeclaration(IVariableDeclarationStatement declaration) {
            if(declaration == null)
                return false;
            IForEachStatement parent = declaration.Parent as IForEachStatement;
            if(parent == null)
                return false;
            return parent.LoopVariable == declaration;
        }
        private bool InAssignmentElement(IElementReferenceExpression expression) {
            return LiteModelUtils.InsideOfAssignmet(expression);
        }
        /// <summary>
        /// Decides whether passing the reference can write to it. An argument marked ref returns
        /// true. Otherwise, outside Visual Basic, the called member's declaration is found and the
        /// argument is matched to a parameter, and the result is true only for an out or ref
        /// parameter.
        /// </summary>
        private bool IsReferenceParameter(ISourceTreeResolver resolver, IElement element, IElementReferenceExpression expression) {
            if(element is IArgumentDirectionExpression)
                if((element as IArgumentDirectionExpression).Direction == ArgumentDirection.Ref) // If one of argumentts is declarated with "ref" keyword
                    return true;
            if(ParserLanguage.FromString(ParserServices.LanguageService.GetLanguageID(expression)) == ParserLanguageID.VisualBasic) // VB can do it without "out" keyword
                return false;
            // Non-call parents, and calls with no expression, end with false.
            if((element is IMethodCallStatement || element is IMethodCallExpression) && expression != null) {
                IWithParameters declaration = null;
                if(resolver != null)
                    declaration = resolver.GetDeclaration(element) as IWithParameters;
                else
                    declaration = element.GetDeclaration() as IWithParameters;
                if(declaration == null)
                    return false;
                IParameterElement parameter = null;
                // Attribute initializers are matched to a parameter by name; ordinary calls are
                // matched by argument position.
                if(element is IAttributeVariableInitializer)
                    parameter = GetParamByName(declaration.Parameters, expression.Name);
                else {
                    IExpressionCollection arguments = null;
                    IMethodCallExpression methodCallexpression = element as IMethodCallExpression;
                    if(methodCallexpression != null)
                        arguments = methodCallexpression.Arguments;
                    else {
                        IMethodCallStatement methodCallStatement = element as IMethodCallStatement;
                        arguments = methodCallStatement.Arguments;
                    }
                    if(arguments != null) {
                        // IndexOf gives -1 when the reference is not itself a direct argument, for
                        // example when it is nested in x + 1. The parameter then stays null and
                        // the result is false.
                        int index = arguments.IndexOf(expression);
                        if(index >= 0)
                            parameter = GetParamByIndex(declaration.Parameters, index);
                    }
                }

                if(parameter == null)
                    return false;
                return parameter.Direction == ArgumentDirection.Out || parameter.Direction == ArgumentDirection.Ref;
            }
            return false;
        }
        /// <summary>
        /// The checks run in order and the first match wins. Null gives
        /// NotReferencedAndNotAssigned, and a reference with no parent counts as read only.
        /// Increment and decrement operands count as read before written. Then come references
        /// inside an assignment, then out or ref arguments, and anything else is a plain read.
        /// </summary>
        private AssignmentAnalysisResult GetDetectionResultForRefExpression(IElementReferenceExpression expression, ISourceTreeResolver resolver) {
            if(expression == null)
                return AssignmentAnalysisResult.NotReferencedAndNotAssigned;
            if(expression.Parent == null)
                return AssignmentAnalysisResult.ReferencedOnly;
            if((expression.Parent is IUnaryIncrementExpression) ||
                (expression.Parent is IUnaryDecrementExpression))
                return AssignmentAnalysisResult.ReferencedBeforeAssigned;
            if(InAssignmentElement(expression)) {
                return AssignmentAnalysisResult.AssignedOnly;
            }
            if(IsReferenceParameter(resolver, expression.Parent, expression)) {
                return AssignmentAnalysisResult.ReferencedBeforeAssigned;
            }
            return AssignmentAnalysisResult.ReferencedOnly;
        }
        /// <summary>
        /// Folds each reference's result into an accumulator with Sequence, in collection order,
        /// which is pre-order tree order. The loop stops as soon as the accumulator reaches
        /// CanNotBeDetermined. Elements that are not references are ignored, and an empty or null
        /// collection gives NotReferencedAndNotAssigned.
        /// </summary>
        private AssignmentAnalysisResult GetDetectionResultForExpressions(IElementCollection exrpessions, string refName, ISourceTreeResolver resolver) {
            AssignmentAnalysisResult result = AssignmentAnalysisResult.NotReferencedAndNotAssigned;
            if(exrpessions == null || exrpessions.Count == 0)
                return result;
            for(int j = 0; j < exrpessions.Count; j++) {
                IElementReferenceExpression refExpression = exrpessions[j] as IElementReferenceExpression;
                if(refExpression != null) {
                    AssignmentAnalysisResult refExpressionResult = GetDetectionResultForRefExpression(refExpression, resolver);
                    result = AssignmentAnalysisRules.Sequence(result, refExpressionResult);
                    if(result == AssignmentAnalysisResult.CanNotBeDetermined)
                        break;
                }

            }
            return result;
        }
        private AssignmentAnalysisResult GetDetectionResultForAssignment(IAssignmentStatement assignment, string refName, ISourceTreeResolver resolver) {
            AssignmentAnalysisResult result = AssignmentAnalysisResult.NotReferencedAndNotAssigned;

            IElementCollection leftRefExprs = FindRefExpressions(assignment.LeftSide, refName, resolver);
            IElementCollection rightRefExprs = FindRefExpressions(assignment.Expression, refName, resolver);

            // Any compound operator with the variable on its left side reads the old value first,
            // so x += 1 returns ReferencedBeforeAssigned immediately.
            bool isReferencedBeforAssigned = (leftRefExprs != null && leftRefExprs.Count > 0) &&
                (assignment.AssignmentOperator == AssignmentOperatorType.AddAndAssign ||
                assignment.AssignmentOperator == AssignmentOperatorType.XORAndAssign ||
                assignment.AssignmentOperator == AssignmentOperatorType.ShiftLeftAndAssign ||
                assignment.AssignmentOperator == AssignmentOperatorType.ShiftRightAndAssign ||
                assignment.AssignmentOperator == AssignmentOperatorType.SubtractAndAssign ||
                assignment.AssignmentOperator == AssignmentOperatorType.MultipleAndAssign ||
                assignment.AssignmentOperator == AssignmentOperatorType.DivideAndAssign ||
                assignment.AssignmentOperator == AssignmentOperatorType.ModuloAndAssign ||
                assignment.AssignmentOperator == AssignmentOperatorType.BitwiseAndAndAssign ||
                assignment.AssignmentOperator == AssignmentOperatorType.BitwiseOrAndAssign ||
                assignment.AssignmentOperator == AssignmentOperatorType.ConcatenationAndAssign);
            if(isReferencedBeforAssigned)
                return AssignmentAnalysisResult.ReferencedBeforeAssigned;
            // The right side is folded before the left, in evaluation order. So x = x + 1
            // sequences a read and then a write.
            if(rightRefExprs != null && rightRefExprs.Count > 0)
                result = AssignmentAnalysisRules.Sequence(result, GetDetectionResultForExpressions(rightRefExprs, refName, resolver));
            if(leftRefExprs != null && leftRefExprs.Count > 0)
                result = AssignmentAnalysisRules.Sequence(result, GetDetectionResultForExpressions(leftRefExprs, refName, resolver));
            return result;
        }
        /// <summary>
        /// Assignment statements return early and never set returnState. A Return element gets
        /// Returned only after its references are collected, so variables read in the returned
        /// expression still count.
        /// </summary>
        private AssignmentAnalysisResult GetDetectionResultForStatement(IElement element, string refName, out ReturnState returnState, ISourceTreeResolver resolver) {
            returnState = ReturnState.None;
            AssignmentAnalysisResult result = AssignmentAnalysisResult.NotReferencedAndNotAssigned;
            if(element == null)
                return result;
            if(element is IAssignmentStatement)
                return GetDetectionResultForAssignment(element as IAssignmentStatement, refName, resolver);
            IElementCollection refExpressions = FindRefExpressions(element, refName, resolver);
            result = GetDetectionResultForExpressions(refExpressions, refName, resolver);

            if(element is Return)
                returnState = ReturnState.Returned;
            return result;
        }
        private AssignmentAnalysisResult GetDetectionResultForVariable(IVariableDeclarationStatement variable, string refName, ISourceTreeResolver resolver) {
            // A declaration without an initializer counts as untouched, unless it is a foreach
            // loop variable. A null declaration also ends here, because IsLoopDeclaration(null) is
            // false.
            if(variable == null || variable.Expression == null) {
                if(!IsLoopDeclaration(variable))
                    return AssignmentAnalysisResult.NotReferencedAndNotAssigned;
            }
            // A declaration of the variable itself is its assignment.
            if(LiteModelUtils.NamesMatch(variable, refName))
                return AssignmentAnalysisResult.AssignedOnly;
            // For any other declared name, the result comes from the references inside the
            // initializer.
            IExpression expression = variable.Expression;
            ReturnState returnState;
            return GetDetectionResultForStatement(expression, refName, out returnState, resolver);
        }

        #endregion
        #region Public methods

        /// <summary>
        /// Call this before building a new graph so that its labels start again at 0 for each kind.
        /// </summary>
        public static void RefreshCounters() {
            _StatementsCnt = -1;
            _ExpressionsCnt = -1;
            _VariableCnt = -1;
            _InitVariableCnt = -1;
        }
        public override string ToString() {
            if(_Element == null)
                return "Empty";
            return string.Format("{0}{1}", _Name, _Number);
        }
        /// <summary>
        /// Declarations are tested before the generic statement and expression branch so they get
        /// declaration-specific handling. Only that generic branch can report a return state.
        /// </summary>
        public override AssignmentAnalysisResult GetDetectionResult(string refName, bool considerFlowBreaks, ISourceTreeResolver resolver, out ReturnState returnState) {
            returnState = ReturnState.None;
            if(_Element == null)
                return AssignmentAnalysisResult.NotReferencedAndNotAssigned;
            if(_Element is IVariableDeclarationStatement) {
                IVariableDeclarationStatement variable = (IVariableDeclarationStatement)_Element;
                return GetDetectionResultForVariable(variable, refName, resolver);
            }
            if(_Element is IStatement || _Element is IExpression)
                return GetDetectionResultForStatement(_Element, refName, out returnState, resolver);
            return AssignmentAnalysisResult.NotReferencedAndNotAssigned;
        }
        public override FlowBreakAnalysisResult GetFlowBreakDetectionResult() {
            FlowBreakElementType flowBreak;
            return GetFlowBreakDetectionResult(out flowBreak);
        }
        /// <summary>
        /// Only Return, Break, Continue and Throw elements report Breaked, together with the
        /// matching kind. Every other element, and an empty node, reports NotBreaked and None.
        /// </summary>
        public override FlowBreakAnalysisResult GetFlowBreakDetectionResult(out FlowBreakElementType flowBreak) {
            flowBreak = FlowBreakElementType.None;
            FlowBreakAnalysisResult result = FlowBreakAnalysisResult.NotBreaked;
            if(_Element == null)
                return result;
            switch(_Element.ElementType) {
                case LanguageElementType.Return:
                    flowBreak = FlowBreakElementType.Return;
                    result = FlowBreakAnalysisResult.Breaked;
                    break;
                case LanguageElementType.Break:
                    flowBreak = FlowBreakElementType.Break;
                    result = FlowBreakAnalysisResult.Breaked;
                    break;
                case LanguageElementType.Continue:
                    flowBreak = FlowBreakElementType.Continue;
                    result = FlowBreakAnalysisResult.Breaked;
                    break;
                case LanguageElementType.Throw:
                    flowBreak = FlowBreakElementType.Throw;
                    result = FlowBreakAnalysisResult.Breaked;
                    break;
            }
            return result;
        }

        #endregion
        #region Properties

        public IElement Element {
            get { return _Element; }
        }

       
        #endregion
    }
}
