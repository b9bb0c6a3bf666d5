/*
 * Warns about case labels written as a binary colon expression. When the case expression is not
 * binary, it falls back to the start expression of the case's clause list, but only if that list
 * holds exactly one clause. The warning covers the expression's range unless that expression is
 * suppressed; a switch with no explicit cases is skipped.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI { 
  public class CaseStatementHasIncorrectIntegerRangeExpressionSearcher : BaseSwitchCodeIssueSearcher { 
    protected override void CheckSwitchStatement(CheckCodeIssuesEventArgs ea, ISwitchStatement switchStmt) { 
      List<ICaseStatement> cases = GetExplicitCases(switchStmt);
      if ((cases == null || cases.Count == 0)) { 
        return ; 
      } 
      foreach (ICaseStatement caseStmt in cases) { 
        IBinaryOperatorExpressionType rangeExp = (caseStmt.Expression as IBinaryOperatorExpressionType);
        if ((rangeExp == null && caseStmt.CaseClauses != null)) { 
          ICaseClauseCollection clauses = caseStmt.CaseClauses.Clauses; 
          if ((clauses != null && clauses.Count == 1)) { 
            rangeExp = (clauses[0].StartExpression as IBinaryOperatorExpressionType); 
          } 
        } 
        if ((rangeExp != null 
                    && rangeExp.BinaryOperator == BinaryOperatorType.Colon 
                    && ea.IsSuppressed((IElement)(rangeExp)) == false)) { 
          ea.AddIssue(CodeIssueType.Warning, rangeExp.FirstNameRange, "Case statement has incorrect range of integers expression"); 
        } 
      } 
    } 
  } 
} 
