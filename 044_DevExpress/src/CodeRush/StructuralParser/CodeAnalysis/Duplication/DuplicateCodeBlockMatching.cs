/*
 * Decides whether two code blocks have the same structure by walking their element trees side by
 * side, and records which paired expressions differ so they could become parameters. Match resets
 * the result and starts CheckFullMatch with recording on. CheckFullMatch compares element types,
 * sends expressions to CheckExpressionMatch and its operator-specific helpers, and recurses into
 * children through the collection overload, which pairs children by position. When two expressions
 * fail to match but have compatible types and inputs, both are added to the shared CodeDifferences
 * and the walk goes on as a match. Match flags are ORed into the result object created by Match,
 * so that result gathers the flags from the whole walk.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication
{
    public class DuplicateCodeBlockMatching
    {
        /// <summary>
        /// Created fresh by each Match call and written by SetMatchResult, so a Match call must
        /// have run before any path that sets a flag.
        /// </summary>
        protected DuplicateCodeBlockMatchingResult _Result;

        protected DuplicateCodeBlock            _FirstBlock;
        protected DuplicateCodeBlock            _SecondBlock;

        /// <summary>
        /// Shared with the caller and may be null; when null, no differences are recorded and the
        /// signature fallback in CheckFullMatch is skipped.
        /// </summary>
        protected CodeDifferences                _CodeDifferences;

        public DuplicateCodeBlockMatching(CodeDifferences codeDifferences, DuplicateCodeBlock firstBlock, DuplicateCodeBlock secondBlock)
        {
            _CodeDifferences = codeDifferences;
            _FirstBlock  = firstBlock;
            _SecondBlock = secondBlock;
        }

        /// <summary>
        /// Uses bitwise OR, so flags from separate mismatches add up; CompletelyDifferent and
        /// DifferentReferenceNames can both be set after one walk.
        /// </summary>
        protected void SetMatchResult(MatchResult matchResult)
        {
            _Result.MatchResult |= matchResult;
        }


        /// <summary>
        /// Only references, member initializers and members are compared by name on the
        /// non-expression path; other elements are judged by type and children alone.
        /// </summary>
        private bool CanCheckElementName(IElement element)
        {
            if (element == null)
            {
                return false;
            }

            return ((element is IReferenceExpression) || (element is IMemberInitializerExpression) || (element is IMemberElement));
        }

        /// <summary>
        /// Two literals match only if their values are equal by object.Equals and both are verbatim
        /// strings or neither is, so 1 and 1 match but 1 and 2 don't.
        /// </summary>
        protected virtual bool CheckPrimitiveExpressionMatch(IPrimitiveExpression firstPrimitiveExpression, IPrimitiveExpression secondPrimitiveExpression, bool setMatchResult)
        {
            if (firstPrimitiveExpression == null || secondPrimitiveExpression == null)
            {
                return false;
            }

            if (object.Equals(firstPrimitiveExpression.Value, secondPrimitiveExpression.Value) &&
                (firstPrimitiveExpression.IsVerbatimString == secondPrimitiveExpression.IsVerbatimString))
            {
                return true;
            }

            return false;

        }

        
        /// <summary>
        /// Multiplication counts as commutative, and so does addition unless the expression
        /// resolves to System.String, since "a" + "b" and "b" + "a" differ. If the type can't be
        /// resolved, addition is still treated as commutative. Every other operator keeps its
        /// operand order.
        /// </summary>
        private bool CanChangeOrderOfLeftAndRightSide(IBinaryOperatorExpression expression)
        {
            BinaryOperatorType type = expression.BinaryOperator;

            if (type == BinaryOperatorType.Multiply)
            {
                return true;
            }

            if (type == BinaryOperatorType.Add)
            {
                IElement elementType = ParserServices.SourceTreeResolver.ResolveExpression(expression);

                if (elementType != null && elementType.FullName == "System.String")
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Only == and != are symmetric here; a &lt; b and b &lt; a give different results, so they
        /// stay in order.
        /// </summary>
        private bool CanChangeOrderOfLeftAndRightSide(RelationalOperator operatorType)
        {
            return operatorType == RelationalOperator.Equal || operatorType == RelationalOperator.NotEqual;
        }

        /// <summary>
        /// Tries the crossed pairing (first left with second right, first right with second left)
        /// with recording off first, so a failed attempt leaves no recorded differences behind.
        /// Only after both halves pass is it run again with the caller's flag, to record them.
        /// </summary>
        private bool CheckLeftSideAndRightSideMatchInChangedOrder(IBinaryOperatorExpression first,
                                           IBinaryOperatorExpression second, bool setMatchResult)
        {
            if (first == null || second == null)
            {
                return false;
            }

            if (CheckFullMatch(first.LeftSide, second.RightSide, false) &&
                CheckFullMatch(first.RightSide, second.LeftSide, false))
            {
                if (setMatchResult)
                {
                    CheckFullMatch(first.LeftSide, second.RightSide, true);
                    CheckFullMatch(first.RightSide, second.LeftSide, true);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Requires the same operator. For commutative operators it tries the swapped pairing
        /// first, so a * b matches b * a; otherwise it falls back to comparing all children in
        /// order, so a - b matches only a - b.
        /// </summary>
        protected virtual bool CheckBinaryOperationMatch(IBinaryOperatorExpression first,
                                           IBinaryOperatorExpression second, bool setMatchResult)
        {
            if (first == null || second == null)
            {
                return false;
            }

            if (first.BinaryOperator != second.BinaryOperator)
            {
                return false;
            }

            if ((first.BinaryOperator == second.BinaryOperator) && (CanChangeOrderOfLeftAndRightSide(first)))
            {
                if (CheckLeftSideAndRightSideMatchInChangedOrder(first, second, setMatchResult))
                {
                    return true;
                }
            }

            return CheckFullMatch(first.Children, second.Children, setMatchResult);
        }

        /// <summary>
        /// Same approach as binary operators: x == y matches y == x through the swapped check,
        /// while x &lt; y must match by position. A relational expression is passed where a binary
        /// operator expression is expected, so it is one.
        /// </summary>
        protected virtual bool CheckRelationOperation(IRelationalOperationExpression firstRelationOperation, IRelationalOperationExpression secondRelationOperation, bool setMatchResult)
        {
            if (firstRelationOperation == null || secondRelationOperation == null)
            {
                return false;
            }

            if (firstRelationOperation.RelationalOperator != secondRelationOperation.RelationalOperator)
            {
                return false;
            }

            if ((firstRelationOperation.RelationalOperator == secondRelationOperation.RelationalOperator) &&
                (CanChangeOrderOfLeftAndRightSide(firstRelationOperation.RelationalOperator)))
            {

                if (CheckLeftSideAndRightSideMatchInChangedOrder(firstRelationOperation, secondRelationOperation, setMatchResult))
                {
                    return true;
                }
            }


            return CheckFullMatch(firstRelationOperation.Children, secondRelationOperation.Children, setMatchResult);
        }

        /// <summary>
        /// Logical operations are compared only in their written order, after checking that both
        /// use the same operator.
        /// </summary>
        protected virtual bool CheckLogicalOperationMatch(ILogicalOperationExpression firstLogicalOperation, ILogicalOperationExpression secondLogicalOperation, bool setMatchResult)
        {
            if (firstLogicalOperation == null || secondLogicalOperation == null)
            {
                return false;
            }

            if (firstLogicalOperation.LogicalOperator != secondLogicalOperation.LogicalOperator)
            {
                return false;
            }

            return CheckFullMatch(firstLogicalOperation.Children, secondLogicalOperation.Children, setMatchResult);
        }

        /// <summary>
        /// Dispatches on the kind of the first expression and casts the second to the same kind; if
        /// the kinds differ, the cast yields null and the helper returns false. The relational test
        /// comes before the binary one because a relational expression also converts to a binary
        /// operator expression and would otherwise take the binary path.
        /// </summary>
        public virtual bool CheckExpressionMatch(IExpression firstExpression, IExpression secondExpression, bool setMatchResult)
        {
            ILogicalOperationExpression firstLogicalOperation = firstExpression as ILogicalOperationExpression;
            if (firstLogicalOperation != null)
            {
                return CheckLogicalOperationMatch(firstLogicalOperation, secondExpression as ILogicalOperationExpression, setMatchResult);
            }

            IRelationalOperationExpression firstRelationOperation = firstExpression as IRelationalOperationExpression;
            if (firstRelationOperation != null)
            {
                return CheckRelationOperation(firstRelationOperation, secondExpression as IRelationalOperationExpression, setMatchResult);
            }

            IBinaryOperatorExpression firstBinaryOperationExpression = firstExpression as IBinaryOperatorExpression;
            if (firstBinaryOperationExpression != null)
            {
                return CheckBinaryOperationMatch(firstBinaryOperationExpression, secondExpression as IBinaryOperatorExpression, setMatchResult);
            }

            IPrimitiveExpression firstPrimitiveExpression = firstExpression as IPrimitiveExpression;
            if (firstPrimitiveExpression != null)
            {
                return CheckPrimitiveExpressionMatch(firstPrimitiveExpression, secondExpression as IPrimitiveExpression, setMatchResult);
            }

            // Hook for subclasses; the base version accepts every pair.
            if (!CheckDeclarations(firstExpression, secondExpression as Expression))
            {
                return false;
            }

            ITypeReferenceExpression firstTypeReferenceExpression = (firstExpression as ITypeReferenceExpression);
            ITypeReferenceExpression secondTypeReferenceExpression = (secondExpression as ITypeReferenceExpression);
            // Two type references are accepted without comparing their children.
            if (firstTypeReferenceExpression != null && secondTypeReferenceExpression != null)
            {
                return true;
            }

            // For expressions with a source, this and base qualifiers are dropped before the
            // positional comparison.
            IElementCollection firstExpressionChildren = GetChildren(firstExpression);
            IElementCollection secondExpressionChildren = GetChildren(secondExpression);

            return CheckFullMatch(firstExpressionChildren, secondExpressionChildren, setMatchResult);
        }

        protected IElementCollection GetChildren(IExpression expression)
        {
            // All withSource expressions must check source presence, even void source
            IWithSource withSourceExpression = expression as IWithSource;
            if (withSourceExpression != null)
            {
                return GetChildrenWithoutSource(expression);
            }

            return expression.Children;
        }

        /// <summary>
        /// Returns a new collection holding every child except this and base references, in their
        /// original order; the expression's own Children collection is left as it was.
        /// </summary>
        private IElementCollection GetChildrenWithoutSource(IElement expression)
        {
            IElementCollection relevantChildren = new IElementCollection();

            foreach (IElement child in expression.Children)
            {
                if (!(child is IThisReferenceExpression) && !(child is IBaseReferenceExpression))
                {
                    relevantChildren.Add(child);
                }
            }

            return relevantChildren;
        }

        /// <summary>
        /// Compares without recording differences. One null side still sets CompletelyDifferent,
        /// because that flag is set regardless of the recording switch.
        /// </summary>
        public bool CheckFullMatch(IElement firstElement, IElement secondElement)
        {
            return CheckFullMatch(firstElement, secondElement, false);
        }

        /// <summary>
        /// Returns true when either list is null or their counts differ, so only equal-length lists
        /// are checked. Each first parameter must then claim an unclaimed second parameter with the
        /// same name: [a, b] vs [b, a] passes, but [x, x] vs [x, y] fails because the second x
        /// finds only y left.
        /// </summary>
        internal static bool CheckInputParametersMatch(IElementCollection firstInputParameters, IElementCollection secondInputParameters)
        {
            if (firstInputParameters == null || secondInputParameters == null || firstInputParameters.Count != secondInputParameters.Count)
            {
                return true;
            }

            // Matched entries are removed from this copy, so each second parameter is paired at
            // most once and the caller's collection is not changed.
            IElementCollection secondInputParametersWorkingCopy = new IElementCollection();
            secondInputParametersWorkingCopy.AddRange(secondInputParameters);

            int paramsCount = firstInputParameters.Count;
            for (int i = 0; i < paramsCount; i++)
            {
                IElement firstParam = firstInputParameters[i];
                IElement secondParam = null;
                foreach (IElement secondParamCandidate in secondInputParametersWorkingCopy)
                {
                    if (firstParam.Name == secondParamCandidate.Name)
                    {
                        secondParam = secondParamCandidate;
                        break;
                    }
                }

                if (secondParam == null)
                {
                    return false;
                }

                secondInputParametersWorkingCopy.Remove(secondParam);
            }

            return true;
        }

        /// <summary>
        /// Method references, member initializers and type references are never turned into
        /// differences.
        /// </summary>
        private bool CanMatchExpressionSignature(IExpression expression)
        {
            return !((expression is IMethodReferenceExpression) || (expression is IMemberInitializerExpression) || (expression is ITypeReferenceExpression));
        }

        /// <summary>
        /// Decides whether two differing expressions can still be treated as interchangeable. Both
        /// must be eligible kinds, neither may contain an inlined variable, and both must be
        /// inlined variables or neither. Their types must resolve, and their input parameters must
        /// match by name.
        /// </summary>
        protected virtual bool CheckExpressionsSignatureMatch(IExpression firstExpr, IExpression secondExpr)
        {
            if (firstExpr == null || secondExpr == null)
            {
                return false;
            }

                if (!CanMatchExpressionSignature(firstExpr))
                {
                    return false;
                }

            if (_FirstBlock.HasInlinedVariableExpression(firstExpr))
            {
                // can't match to variable
                return false;
            }

            if (!CanMatchExpressionSignature(secondExpr))
            {
                return false;
            }

            if (_SecondBlock.HasInlinedVariableExpression(secondExpr))
            {
                // can't match to variable
                return false;
            }

            bool firstIsInlinedVariable = _FirstBlock.IsInlinedVariableExpression(firstExpr);
            bool secondIsInlinedVariable = _SecondBlock.IsInlinedVariableExpression(secondExpr);

            if (firstIsInlinedVariable != secondIsInlinedVariable)
            {
                return false;
            }

            // Falls back to a new resolver when ParserServices provides none.
            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;

            if (resolver == null)
            {
                resolver = new SourceTreeResolver();
            }

            IElement firstExprType = resolver.ResolveExpression(firstExpr);
            IElement secondExprType = resolver.ResolveExpression(secondExpr);

            if (firstExprType == null || secondExprType == null)
            {
                return false;
            }

            // When both are inlined variables, type parameters from their original declarations
            // are added to the differences. If the resolved types differ, a type parameter is
            // introduced from the two declared type references.
            if (firstIsInlinedVariable && secondIsInlinedVariable)
            {
                BaseVariable firstVariableDeclaration = _FirstBlock.GetOriginalInlinedVariableDeclaration(firstExpr) as BaseVariable;
                BaseVariable secondVariableDeclaration = _SecondBlock.GetOriginalInlinedVariableDeclaration(secondExpr) as BaseVariable;

                _CodeDifferences.AddTypeParametersFromMember(_FirstBlock, firstVariableDeclaration);
                _CodeDifferences.AddTypeParametersFromMember(_SecondBlock, secondVariableDeclaration);

                if (!TypeComparer.TypesAreEqual(resolver, firstExprType, secondExprType))
                {
                    Helper.AddIntroducedTypeParameter(_CodeDifferences, _FirstBlock, _SecondBlock,
                        firstVariableDeclaration.MemberTypeReference, 
                        secondVariableDeclaration.MemberTypeReference);
                }
            }

            IElementCollection firstInputParameters = Helper.GetExpressionInputParameters(firstExpr, resolver, _FirstBlock.NormalizedBlockMethod);
            IElementCollection secondInputParameters = Helper.GetExpressionInputParameters(secondExpr, resolver, _SecondBlock.NormalizedBlockMethod);

            return CheckInputParametersMatch(firstInputParameters, secondInputParameters);
        }

        /// <summary>
        /// A null on either side flags CompletelyDifferent, while a differing ElementType just
        /// returns false without a flag.
        /// </summary>
        public virtual bool CheckFullMatch(IElement firstElement, IElement secondElement, bool setMatchResult)
        {
            if (firstElement == null || secondElement == null)
            {
                SetMatchResult(MatchResult.CompletelyDifferent);
                return false;
            }

            if (firstElement.ElementType != secondElement.ElementType)
            {
                return false;
            }

            IExpression firstExpr = firstElement as IExpression;

            if (firstExpr != null)
            {
                IExpression secondExpr = secondElement as IExpression;

                if (CheckExpressionMatch(firstExpr, secondExpr, setMatchResult))
                {
                    // If the first expression was already recorded as a difference in the first
                    // block, its match in the second block is recorded too, so the second block
                    // has a counterpart for it.
                    if (setMatchResult && _CodeDifferences != null && _CodeDifferences.ContainsExpression(_FirstBlock, firstExpr))
                    {
                        _CodeDifferences.AddDifferenceExpression(_SecondBlock, secondExpr);
                    }

                    return true;
                }

                // A failed expression match becomes a recorded difference only while recording,
                // and then counts as a match. So blocks that differ only in compatible
                // subexpressions, such as two literals of the same type, can still match fully.
                if (setMatchResult && _CodeDifferences != null)
                {
                    if (CheckExpressionsSignatureMatch(firstExpr, secondExpr))
                    {
                        _CodeDifferences.AddDifferenceExpression(_FirstBlock, firstExpr);
                        _CodeDifferences.AddDifferenceExpression(_SecondBlock, secondExpr);

                        return true;
                    }
                }

                return false;
            }

            // A name mismatch on a named non-expression element flags DifferentReferenceNames.
            if (CanCheckElementName(firstElement) && firstElement.Name != secondElement.Name)
            {
                SetMatchResult(MatchResult.DifferentReferenceNames);
                return false;
            }

            if (!CheckFullMatch(firstElement.Children, secondElement.Children, setMatchResult))
            {
                return false;
            }

            return true;
        }

        public bool CheckFullMatch(IElementCollection firstElementNodes, IElementCollection secondElementNodes)
        {
            return CheckFullMatch(firstElementNodes, secondElementNodes, false);
        }

        /// <summary>
        /// Null collections or differing counts fail without setting a flag. Otherwise elements are
        /// compared pairwise by index, and the first mismatch stops the walk, so later pairs are
        /// neither checked nor recorded.
        /// </summary>
        public bool CheckFullMatch(IElementCollection firstElementNodes, IElementCollection secondElementNodes, bool setMatchResult)
        {
            if (firstElementNodes == null || secondElementNodes == null)
            {
                return false;
            }

            if (firstElementNodes.Count != secondElementNodes.Count)
            {
                return false;
            }

            int count = firstElementNodes.Count;
            for (int componentIndex = 0; componentIndex < count; componentIndex++)
            {
                if (!CheckFullMatch(firstElementNodes[componentIndex], secondElementNodes[componentIndex], setMatchResult))
                {
                    return false;
                }
            }

            return true;
        }

        protected virtual bool CheckDeclarations(IExpression firstExpr, IExpression expression)
        {
            return true;
        }

        /// <summary>
        /// Each call replaces the previous result and records as it goes; FullMatch is the outcome
        /// of the walk and MatchResult holds the flags set along the way.
        /// </summary>
        public DuplicateCodeBlockMatchingResult Match(IElement first, IElement second)
        {
            _Result = new DuplicateCodeBlockMatchingResult();
            _Result.FullMatch = CheckFullMatch(first, second, true);
            return _Result;
        }

        public DuplicateCodeBlockMatchingResult Match(IElementCollection first, IElementCollection second)
        {
            _Result = new DuplicateCodeBlockMatchingResult();
            _Result.FullMatch = CheckFullMatch(first, second, true);
            return _Result;
        }

        /// <summary>
        /// True only when each declaration lies inside its own block's normalized method.
        /// </summary>
        protected bool IsDeclarationsInCurrentScope(IMemberElement firstDeclaration, IMemberElement secondDeclaration)
        {
            return firstDeclaration.IsParentedBy(_FirstBlock.NormalizedBlockMethod) && secondDeclaration.IsParentedBy(_SecondBlock.NormalizedBlockMethod);
        }
    }
}
