/*
 * Compares two element trees structurally and strictly. For non-expression elements it checks the
 * element type, the name for references, members and variables, and the assignment operator, then
 * compares the filtered children recursively. Expressions take a separate path. A primitive
 * matches a primitive of the same primitive type or any element reference. Commutative binary
 * operators match in either operand order. Pairs of qualified references or of method references
 * match without comparing their children. Both Match overloads set only FullMatch on a new result.
 */
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization;
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
    public class StrictDuplicateCodeBlockMatching : IDuplicateCodeBlockMatchingStrategy {
        private ISourceTreeResolver _Resolver;
        public StrictDuplicateCodeBlockMatching() : this(null) { }
        public StrictDuplicateCodeBlockMatching(ISourceTreeResolver resolver) {
            _Resolver = resolver;
        }
        /// <summary>
        /// Only these kinds are compared by name. Other kinds match on type and structure whatever
        /// their names are.
        /// </summary>
        bool CanCheckElementName(IElement element) {
            if(element == null)
                return false;
            return element is IReferenceExpression || element is IMemberElement || element is IBaseVariable;
        }
        /// <summary>
        /// A primitive on either side is checked first, so a literal against a reference expression
        /// is settled before the binary or child checks run.
        /// </summary>
        bool CheckForIdenticalExpressions(IExpression first, IExpression second) {
            if(first == null || second == null)
                return false;
            IPrimitiveExpression firstLiteral = first as IPrimitiveExpression;
            if(firstLiteral != null)
                return CheckPrimitiveExpressions(firstLiteral, second);
            IPrimitiveExpression secondLiteral = second as IPrimitiveExpression;
            if(secondLiteral != null)
                return CheckPrimitiveExpressions(secondLiteral, first);
            IBinaryOperatorExpression firstBinaryOperator = first as IBinaryOperatorExpression;
            if(firstBinaryOperator != null)
                return CheckBinaryOperatorExpressions(firstBinaryOperator, second as IBinaryOperatorExpression);
            // When both sides are qualified references, or both are method references, the count
            // flag is false. The collection overload then returns true for any two non-null
            // collections without comparing the children.
            bool checkNodesCount = !(first is IQualifiedElementReferenceExpression && second is IQualifiedElementReferenceExpression)
                && !(first is IMethodReferenceExpression && second is IMethodReferenceExpression);
            if(CheckFullMatch(first.Children, second.Children, checkNodesCount))
                return true;
            return false;
        }
        bool CheckExpressionTypes(IExpression first, IExpression second) {
            if(_Resolver == null)
                return false;
            IElement firstReferenceType = _Resolver.ResolveExpression(first);
            IElement secondReferenceType = _Resolver.ResolveExpression(second);
            return TypeComparer.TypesAreEqual(_Resolver, firstReferenceType, secondReferenceType);
        }
        /// <summary>
        /// For example, 1 against 2 matches when both have the same primitive type, and 1 against a
        /// reference x also matches. 1 against a method call does not.
        /// </summary>
        bool CheckPrimitiveExpressions(IPrimitiveExpression first, IExpression second) {
            if(first == null)
                return false;
            IPrimitiveExpression secondPrimitive = second as IPrimitiveExpression;
            if(secondPrimitive != null)
                return first.PrimitiveType == secondPrimitive.PrimitiveType;
            return second is IElementReferenceExpression;
        }
        /// <summary>
        /// These are the operators whose operands can swap without changing the result. Subtract,
        /// Divide and the others keep operand order.
        /// </summary>
        bool CanChangeOrderOfLeftAndRightSide(BinaryOperatorType operatorType) {
            return operatorType == BinaryOperatorType.Add
                || operatorType == BinaryOperatorType.Multiply
                || operatorType == BinaryOperatorType.BitwiseAnd
                || operatorType == BinaryOperatorType.BitwiseOr
                || operatorType == BinaryOperatorType.ExclusiveOr;
        }
        bool CheckLeftSideAndRightSideMatch(IBinaryOperatorExpression first, IBinaryOperatorExpression second) {
            if(first == null || second == null)
                return false;
            return CheckFullMatch(first.LeftSide, second.LeftSide) && CheckFullMatch(first.RightSide, second.RightSide);
        }
        bool CheckLeftSideAndRightSideMatchInChangedOrder(IBinaryOperatorExpression first, IBinaryOperatorExpression second) {
            if(first == null || second == null)
                return false;
            return CheckFullMatch(first.LeftSide, second.RightSide) && CheckFullMatch(first.RightSide, second.LeftSide);
        }
        bool CheckBinaryOperatorExpressions(IBinaryOperatorExpression first, IBinaryOperatorExpression second) {
            if(first == null || second == null)
                return false;
            // For a*b against b*a, the in-order check compares a with b and fails. The swapped
            // check then compares a with a and b with b and succeeds.
            if(first.BinaryOperator == second.BinaryOperator
                && CanChangeOrderOfLeftAndRightSide(first.BinaryOperator)) {
                return CheckLeftSideAndRightSideMatch(first, second) || CheckLeftSideAndRightSideMatchInChangedOrder(first, second);
            }
            // Differing operators never match; non-commutative ones fall back to comparing
            // children in order.
            if(first.BinaryOperator != second.BinaryOperator)
                return false;
            return CheckFullMatch(first.Children, second.Children);
        }
        /// <summary>
        /// Returns false when either collection is null or the counts differ. Two empty collections
        /// match. Items are compared pairwise by index, and the first mismatch stops the loop.
        /// </summary>
        public bool CheckFullMatch(IElementCollection firstElementNodes, IElementCollection secondElementNodes, bool checkNodesCount) {
            if(firstElementNodes == null || secondElementNodes == null)
                return false;
            if(!checkNodesCount)
                return true;
            if(firstElementNodes.Count != secondElementNodes.Count)
                return false;
            int count = firstElementNodes.Count;
            for(int i = 0; i < count; i++) {
                if(!CheckFullMatch(firstElementNodes[i], secondElementNodes[i]))
                    return false;
            }
            return true;
        }
        public bool CheckFullMatch(IElementCollection firstElementNodes, IElementCollection secondElementNodes) {
            return CheckFullMatch(firstElementNodes, secondElementNodes, true);
        }
        /// <summary>
        /// When the first element is an expression and the second is not, the cast gives null and
        /// the expression check returns false. Children go through DuplicateCodeVector.GetChildren
        /// before comparison.
        /// </summary>
        public bool CheckFullMatch(IElement firstElement, IElement secondElement) {
            if(firstElement == null || secondElement == null)
                return false;
            IExpression firstExpr = firstElement as IExpression;
            if(firstExpr != null)
                return CheckForIdenticalExpressions(firstExpr, secondElement as IExpression);
            if(firstElement.ElementType != secondElement.ElementType)
                return false;
            // Names are compared as they stand after normalization, so renamed locals still match.
            if(CanCheckElementName(firstElement) && firstElement.Name != secondElement.Name)
                return false;
            if(IsDistinctAssignments(firstElement as IAssignmentStatement, secondElement as IAssignmentStatement))
                return false;
            if(!CheckFullMatch(DuplicateCodeVector.GetChildren(firstElement.Children, false), DuplicateCodeVector.GetChildren(secondElement.Children, false)))
                return false;
            return true;
        }
        /// <summary>
        /// Reports a difference only when both are assignments with different operators, such as x
        /// = y against x += y. When either side is not an assignment, this step passes.
        /// </summary>
        bool IsDistinctAssignments(IAssignmentStatement firstStatement, IAssignmentStatement secondStatement) {
            if(firstStatement == null || secondStatement == null)
                return false;
            if(firstStatement.AssignmentOperator != secondStatement.AssignmentOperator)
                return true;
            return false;
        }
        /// <summary>
        /// Only FullMatch is filled in. The inlined expression lists stay as the new result created
        /// them.
        /// </summary>
        public DuplicateCodeBlockMatchingResult Match(IElement first, IElement second) {
            DuplicateCodeBlockMatchingResult result = new DuplicateCodeBlockMatchingResult();
            result.FullMatch = CheckFullMatch(first, second);
            return result;
        }
        public DuplicateCodeBlockMatchingResult Match(IElementCollection first, IElementCollection second) {
            DuplicateCodeBlockMatchingResult result = new DuplicateCodeBlockMatchingResult();
            result.FullMatch = CheckFullMatch(first, second);
            return result;
        }
    }
}
