/*
 * Base for searchers that inspect switch statements. CheckCodeIssues walks every Switch element
 * under the event's scope and passes each one to the abstract CheckSwitchStatement, which derived
 * classes implement with the helpers here. The helpers resolve the switch expression to an
 * enumeration (also through a nullable type reference) or to System.Boolean, split the cases into
 * explicit cases and their clauses, and compare these with the enum's members.
 * SwitchMissesElseClause combines the helpers, and AddSwitchMessage reports a hint on the switch
 * expression unless it is suppressed.
 */
using System.Collections.Generic;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public abstract class BaseSwitchCodeIssueSearcher : BaseCodeIssueSearcher
    {
        #region Private members

        /// <summary>
        /// Called by CheckCodeIssues for each ISwitchStatement found within the scope;
        /// implementations report their findings through ea.
        /// </summary>
        protected abstract void CheckSwitchStatement(CheckCodeIssuesEventArgs ea, ISwitchStatement switchStmt);

        /// <summary>
        /// Clause-based check. A clause counts as true or false if either its start or its end
        /// expression is that boolean literal. The result is true only when both literals appear
        /// somewhere in the list; a null or empty list gives false.
        /// </summary>
        private bool HasTrueAndFalseCases(List<ICaseClauseStatement> caseClauses)
        {
            if (caseClauses == null || caseClauses.Count == 0)
                return false;

            bool hasTrueCase = false;
            bool hasFalseCase = false;

            for (int i = 0, l = caseClauses.Count; i < l; i++)
            {
                ICaseClauseStatement clause = caseClauses[i];

                if (IsTruePrimitive(clause.StartExpression) || IsTruePrimitive(clause.EndExpression))
                    hasTrueCase = true;

                if (IsFalsePrimitive(clause.StartExpression) || IsFalsePrimitive(clause.EndExpression))
                    hasFalseCase = true;
            }

            return (hasTrueCase && hasFalseCase);
        }
        /// <summary>
        /// Used when no case has clauses: each case's single Expression is examined instead. For
        /// example, cases true and false give true, while cases true and true give false.
        /// </summary>
        private bool HasTrueAndFalseCases(List<ICaseStatement> caseStmts)
        {
            if (caseStmts == null || caseStmts.Count == 0)
                return false;

            bool hasTrueCase = false;
            bool hasFalseCase = false;

            for (int i = 0, l = caseStmts.Count; i < l; i++)
            {
                ICaseStatement stmt = caseStmts[i];

                if (IsTruePrimitive(stmt.Expression))
                    hasTrueCase = true;

                if (IsFalsePrimitive(stmt.Expression))
                    hasFalseCase = true;
            }

            return (hasTrueCase && hasFalseCase);
        }
        private bool IsTruePrimitive(IExpression expression)
        {
            return IsBooleanPrimitive(expression, true);
        }
        private bool IsFalsePrimitive(IExpression expression)
        {
            return IsBooleanPrimitive(expression, false);
        }
        /// <summary>
        /// True only for a primitive expression that is a boolean literal equal to value; null,
        /// non-primitive and non-boolean expressions give false. Because the &amp;&amp;
        /// short-circuits, the cast to bool runs only after IsBooleanLiteral has passed.
        /// </summary>
        private bool IsBooleanPrimitive(IExpression expression, bool value)
        {
            if (expression == null)
                return false;                 // === EARLY EXIT ===

            IPrimitiveExpression primitive = expression as IPrimitiveExpression;
            if (primitive == null)
                return false;                 // === EARLY EXIT ===

            return (primitive.IsBooleanLiteral && (bool)primitive.Value == value);
        }
        /// <summary>
        /// Copies every member into list in collection order; does nothing if either argument is
        /// null.
        /// </summary>
        private void AddMembers(List<IMemberElement> list, IMemberElementCollection members)
        {
            if (list == null || members == null)
                return;                                 // === EARLY EXIT ===

            foreach (IMemberElement member in members)
                list.Add(member);
        }
        /// <summary>
        /// Copies the collection into a List. A null collection yields an empty list rather than
        /// null, so CaseStatementIsMissing then reports the element as missing.
        /// </summary>
        private List<ICaseStatement> GetCaseStatementList(ICaseStatementCollection caseStmtList)
        {
            var list = new List<ICaseStatement>();
            if (caseStmtList == null)
                return list;                            // === EARLY EXIT ===

            foreach (ICaseStatement caseStmt in caseStmtList)
                list.Add(caseStmt);

            return list;
        }
        /// <summary>
        /// Tests whether a case expression refers to enumElement by declaration. For a relational
        /// operation, the left side and then the right side are resolved and compared first; if
        /// neither matches, or the expression is not relational, the declaration of the whole
        /// expression is compared. A null expression or element gives false.
        /// </summary>
        private bool ExpressionMatch(IExpression expression, IEnumElement enumElement)
        {
            if (expression == null || enumElement == null)
                return false;                           // === EARLY EXIT ===

            IElement declaration = null;

            RelationalOperation relOp = expression as RelationalOperation;
            if (relOp != null)
            {
                declaration = ResolveDeclaration(relOp.LeftSide);
                if (declaration != null)
                    if (DeclarationsMatch(declaration, enumElement))
                        return true;

                declaration = ResolveDeclaration(relOp.RightSide);
                if (declaration != null)
                    if (DeclarationsMatch(declaration, enumElement))
                        return true;
            }

            declaration = ResolveDeclaration(expression);
            return DeclarationsMatch(declaration, enumElement);
        }

        #endregion

        #region Protected members

        /// <summary>
        /// Resolves an expression to the element it evaluates to, which GetEnumeration and
        /// IsBooleanSwitch treat as the expression's type; null input returns null without calling
        /// the resolver.
        /// </summary>
        protected IElement ResolveExpression(IExpression expression)
        {
            if (expression == null)
                return null;                            // === EARLY EXIT ===

            return ParserServices.SourceTreeResolver.ResolveExpression(expression);
        }
        /// <summary>
        /// Unlike ResolveExpression, this asks the resolver for the first declaration the
        /// expression refers to; case labels are compared with enum elements through this
        /// declaration.
        /// </summary>
        protected IElement ResolveDeclaration(IExpression expression)
        {
            if (expression == null)
                return null;                            // === EARLY EXIT ===

            return ParserServices.SourceTreeResolver.FindFirstDeclaration(expression);
        }
        /// <summary>
        /// Returns the enumeration the expression resolves to directly. If the expression instead
        /// resolves to a nullable type reference, the base type of that reference is resolved and
        /// returned when it is an enumeration; any other result gives null.
        /// </summary>
        protected IEnumerationElement GetEnumeration(IExpression expression)
        {
            IElement switchExpressionType = ResolveExpression(expression);
            if (switchExpressionType == null)
                return null;                            // === EARLY EXIT ===

            IEnumerationElement enumeration = switchExpressionType as IEnumerationElement;
            if (enumeration != null)
                return enumeration;

            // Test for nullables declared as "SomeEnum?"
            ITypeReferenceExpression typeRef = switchExpressionType as ITypeReferenceExpression;
            if (typeRef != null && typeRef.IsNullable)
                return ResolveExpression(typeRef.BaseType) as IEnumerationElement;

            return null;
        }
        protected bool DeclarationsMatch(IElement declaration, IElement enumElement)
        {
            return SourceModelUtils.DeclarationsMatch(ParserServices.SourceTreeResolver, declaration, enumElement);
        }
        /// <summary>
        /// Overload for the raw collection. It converts the collection with GetCaseStatementList,
        /// so a null collection makes every element count as missing.
        /// </summary>
        protected bool CaseStatementIsMissing(ICaseStatementCollection caseStmtList, IEnumElement enumElement)
        {
            return CaseStatementIsMissing(GetCaseStatementList(caseStmtList), enumElement);
        }
        /// <summary>
        /// True when no case statement matches enumElement, so an empty sequence gives true; a null
        /// sequence or a null element gives false.
        /// </summary>
        protected bool CaseStatementIsMissing(IEnumerable<ICaseStatement> caseStmts, IEnumElement enumElement)
        {
            if (caseStmts == null || enumElement == null)
                return false;                           // === EARLY EXIT ===

            foreach (ICaseStatement caseStmt in caseStmts)
                if (CaseStatementMatches(caseStmt, enumElement))
                    return false;

            return true;
        }
        /// <summary>
        /// A case with a single Expression is decided by that expression alone, and its clauses are
        /// not examined. Otherwise each non-null clause matches if its start or its end expression
        /// refers to enumElement.
        /// </summary>
        protected bool CaseStatementMatches(ICaseStatement caseStmt, IEnumElement enumElement)
        {
            if (caseStmt == null || enumElement == null)
                return false;                           // === EARLY EXIT ===

            IExpression expression = caseStmt.Expression;
            if (expression != null)
                return ExpressionMatch(expression, enumElement);

            if (caseStmt.CaseClauses != null && caseStmt.CaseClauses.Clauses != null)
            {
                foreach (ICaseClauseStatement clauseStmt in caseStmt.CaseClauses.Clauses)
                {
                    if (clauseStmt == null)
                        continue;

                    if (ExpressionMatch(clauseStmt.StartExpression, enumElement))
                        return true;

                    if (ExpressionMatch(clauseStmt.EndExpression, enumElement))
                        return true;
                }
            }

            return false;
        }
        protected bool HasDefaultCase(ISwitchStatement switchStmt)
        {
            return !HasDefaultCaseMissing(switchStmt);
        }
        /// <summary>
        /// True only when the switch has a case list and none of its cases is default. A null
        /// switch or a null case list gives false, so HasDefaultCase returns true for them.
        /// </summary>
        protected bool HasDefaultCaseMissing(ISwitchStatement switchStmt)
        {
            if (switchStmt == null)
                return false;            // === EARLY EXIT ===

            var caseList = switchStmt.CaseStatements;
            if (caseList == null)
                return false;            // === EARLY EXIT ===

            foreach (ICaseStatement caseStmt in caseList)
                if (caseStmt.IsDefault)
                    return false;        // === EARLY EXIT HERE ===

            return true;
        }
        /// <summary>
        /// Returns the non-default cases in their original order. It returns null when the switch
        /// or its case list is null, and callers handle that differently from an empty list.
        /// </summary>
        protected List<ICaseStatement> GetExplicitCases(ISwitchStatement switchStmt)
        {
            if (switchStmt == null)
                return null;             // === EARLY EXIT ===

            ICaseStatementCollection caseStmtList = switchStmt.CaseStatements;
            if (caseStmtList == null)
                return null;             // === EARLY EXIT ===

            var caseList = new List<ICaseStatement>();

            foreach (ICaseStatement caseStmt in caseStmtList)
                if (!caseStmt.IsDefault)
                    caseList.Add(caseStmt);

            return (caseList);
        }
        /// <summary>
        /// Flattens the clauses of every case into one list and skips cases with no clause list;
        /// returns null only for null input.
        /// </summary>
        protected List<ICaseClauseStatement> GetCaseClauses(List<ICaseStatement> caseStmtList)
        {
            if (caseStmtList == null)
                return null;             // === EARLY EXIT ===

            var caseList = new List<ICaseClauseStatement>();

            foreach (ICaseStatement caseStmt in caseStmtList)
            {
                ICaseClausesList caseClauseList = caseStmt.CaseClauses;
                if (caseClauseList == null)
                    continue;

                if (caseClauseList.Clauses == null)
                    continue;

                foreach (ICaseClauseStatement caseClause in caseClauseList.Clauses)
                    caseList.Add(caseClause);
            }

            return (caseList);
        }
        protected IEnumerationElement GetEnumeration(ISwitchStatement switchStmt)
        {
            if (switchStmt == null)
                return null;                            // === EARLY EXIT ===

            IExpression expression = switchStmt.Expression;
            if (expression == null)
                return null;                            // === EARLY EXIT ===

            return GetEnumeration(expression);
        }
        /// <summary>
        /// True when the switch expression resolves to a type element that is System.Boolean.
        /// </summary>
        protected bool IsBooleanSwitch(ISwitchStatement switchStmt)
        {
            if (switchStmt == null)
                return false;                            // === EARLY EXIT ===

            IExpression expression = switchStmt.Expression;
            if (expression == null)
                return false;                            // === EARLY EXIT ===

            IElement switchExpressionType = ResolveExpression(expression);
            var type = switchExpressionType as ITypeElement;
            return type != null && type.Is("System.Boolean");
        }
        /// <summary>
        /// Uses the clause expressions when any explicit case has clauses and the cases' own
        /// expressions otherwise. If only some cases have clauses, the cases without clauses are
        /// not examined.
        /// </summary>
        protected bool HasTrueAndFalseCases(ISwitchStatement switchStmt)
        {
            List<ICaseStatement> caseStmts = GetExplicitCases(switchStmt);
            if (caseStmts == null)
                return false;                   // === EARLY EXIT ===

            List<ICaseClauseStatement> caseClauses = GetCaseClauses(caseStmts);
            if (caseClauses != null && caseClauses.Count > 0)
                return HasTrueAndFalseCases(caseClauses);

            return HasTrueAndFalseCases(caseStmts);
        }
        protected bool MissesEnumElementCase(ISwitchStatement switchStmt)
        {
            IEnumerationElement enumElement = GetEnumeration(switchStmt);

            return MissesEnumElementCase(switchStmt, enumElement);
        }
        /// <summary>
        /// Compares counts rather than matching labels. It reports a miss when the number of
        /// clauses, or of explicit cases when there are no clauses, is below the enum's member
        /// count. For example, a three-member enum with case A and case B gives 2 &lt; 3, true.
        /// Every clause is counted, whatever it refers to. A null case list counts as a miss, while
        /// an enum without members never does.
        /// </summary>
        protected bool MissesEnumElementCase(ISwitchStatement switchStmt, IEnumerationElement enumeration)
        {
            if (switchStmt == null || enumeration == null)
                return false;                           // === EARLY EXIT ===

            IMemberElementCollection enumMembers = enumeration.Members;
            if (enumMembers == null || enumMembers.Count == 0)
                return false;                           // === EARLY EXIT ===

            List<ICaseStatement> caseStmts = GetExplicitCases(switchStmt);
            if (caseStmts == null)
                return true;                            // === EARLY EXIT ===

            List<ICaseClauseStatement> caseClauses = GetCaseClauses(caseStmts);
            if (caseClauses != null && caseClauses.Count > 0)
                return caseClauses.Count < enumMembers.Count;

            return caseStmts.Count < enumMembers.Count;
        }
        protected IEnumerable<IMemberElement> GetMissingEnumElements(ISwitchStatement switchStmt)
        {
            IEnumerationElement enumElement = GetEnumeration(switchStmt);

            return GetMissingEnumElements(switchStmt, enumElement);
        }
        /// <summary>
        /// Unlike MissesEnumElementCase, this matches each IEnumElement child of the enumeration
        /// against the explicit cases by declaration and returns those that no case covers. When
        /// the case list is null, every entry of Members is returned instead.
        /// </summary>
        protected IEnumerable<IMemberElement> GetMissingEnumElements(ISwitchStatement switchStmt, IEnumerationElement enumeration)
        {
            var missingCases = new List<IMemberElement>();

            if (switchStmt == null || enumeration == null)
                return missingCases;                    // === EARLY EXIT ===

            IMemberElementCollection enumMembers = enumeration.Members;
            if (enumMembers == null || enumMembers.Count == 0)
                return missingCases;                    // === EARLY EXIT ===

            List<ICaseStatement> caseStmts = GetExplicitCases(switchStmt);
            if (caseStmts == null)
            {
                AddMembers(missingCases, enumMembers);
                return missingCases;                    // === EARLY EXIT ===
            }

            foreach (IElement child in enumeration.Children)
            {
                var enumElement = child as IEnumElement;
                if (enumElement == null)
                    continue;

                if (CaseStatementIsMissing(caseStmts, enumElement))
                    missingCases.Add(enumElement);
            }

            return missingCases;
        }
        /// <summary>
        /// Adds hint at the first name range of the switch expression unless that expression is
        /// suppressed in ea; nothing is reported for a null switch or a null expression.
        /// </summary>
        protected void AddSwitchMessage(CheckCodeIssuesEventArgs ea, ISwitchStatement switchStmt, string hint)
        {
            if (switchStmt == null)
                return;

            IExpression expression = switchStmt.Expression;
            if (expression == null)
                return;

            if (!ea.IsSuppressed(expression))
                ea.AddHint(expression.FirstNameRange, hint);
        }
        /// <summary>
        /// True only when the switch is an IHasBlock whose BlockStart and BlockEnd are both
        /// non-empty.
        /// </summary>
        protected bool HasValidBlockStartEnd(ISwitchStatement switchStmt)
        {
            IHasBlock hasBlock = switchStmt as IHasBlock;
            if (hasBlock == null)
                return false;

            if (hasBlock.BlockStart.IsEmpty || hasBlock.BlockEnd.IsEmpty)
                return false;

            return true;
        }
        /// <summary>
        /// A switch that has a default never needs one. Without a default, a non-enum switch is
        /// flagged unless it is boolean and has both true and false cases. An enum switch is
        /// flagged only when MissesEnumElementCase counts fewer cases than members. For example,
        /// switch (flag) with case true and case false and no default gives false.
        /// </summary>
        protected bool SwitchMissesElseClause(ISwitchStatement switchStmt)
        {
            if (!HasDefaultCaseMissing(switchStmt))
                return false;

            IEnumerationElement enumeration = GetEnumeration(switchStmt);
            if (enumeration == null)
            {
                if (IsBooleanSwitch(switchStmt))
                {
                    if (HasTrueAndFalseCases(switchStmt))
                        return false;
                }

                // Request for handling all cases. Default case is required to handle unexpected cases.
                return true;
            }

            if (MissesEnumElementCase(switchStmt, enumeration))
                return true;

            return false;
        }

        #endregion

        #region BaseCodeIssueSearcher overrides

        public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
        {
            IElement scope = ea.Scope;
            if (scope == null)
                return;                         // === EARLY EXIT ===

            ElementTypeFilter filter = new ElementTypeFilter(LanguageElementType.Switch);
            // Every Switch element under the scope is enumerated, and each one that is an
            // ISwitchStatement is passed to CheckSwitchStatement in enumeration order.
            foreach (IElement element in SourceModelUtils.GetElementEnumerator(scope, filter))
            {
                ISwitchStatement switchStmt = element as ISwitchStatement;
                if (switchStmt != null)
                    CheckSwitchStatement(ea, switchStmt);
            }
        }

        #endregion
    }
}
