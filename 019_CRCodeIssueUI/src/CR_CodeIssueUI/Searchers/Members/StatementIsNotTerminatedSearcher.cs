/*
 * Reports a return statement whose value starts on a later line than the return keyword. In
 * JavaScript, automatic semicolon insertion ends such a return at the line break, so the value is
 * never returned. Filter lets every statement through, but only return statements can match.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI.Searchers.Members {
    public class StatementIsNotTerminatedSearcher : BaseJavaScriptElementIterationSearcher {
        private IElementFilter _Filter;
        
        /// <summary>
        /// Follows the Source links down to the innermost expression, so the range starts where the
        /// written expression starts. For a.b.c, the walk goes from a.b.c to a.b to a, and returns
        /// the range of a.
        /// </summary>
        private SourceRange GetExpressionRange(IExpression expr)
        {
            if (expr == null)
            {
                return SourceRange.Empty;
            }
            for (; ; )
            {
                var withSource = expr as IWithSource;
                if (withSource == null || withSource.Source == null)
                {
                    return expr.FirstNameRange;
                }
                expr = withSource.Source;
            }
        }
        
        /// <summary>
        /// Returns true when the return would be cut off by a line break.
        /// </summary>
        private bool IsTerminatedReturnStatement(IReturnStatement rStatement)
        {
            if (rStatement == null)
            {
                return false;
            }
            if (rStatement.Expression == null)
            {
                // With no expression, a return range spanning more than one line means the
                // statement did not end on the keyword's line.
                return rStatement.FirstNameRange.LineCount > 1;
            }
            var expr = rStatement.Expression;
            var exprRange = GetExpressionRange(expr);
            return rStatement.FirstNameRange.Start.Line < exprRange.Start.Line;
        }

        public override bool HasIssueForElement(IElement element, out SourceRange issueRange)
        {
            issueRange = SourceRange.Empty;
            var st = element as IStatement;
            if (st == null)
            {
                return false;
            }
            issueRange = st.FirstNameRange;
            // A statement that is not a return becomes null in this cast, and the helper then
            // returns false.
            if (IsTerminatedReturnStatement(st as IReturnStatement))
            {
                return true;
            }
            return false;
        }

        public override IElementFilter Filter {
            get {
                if(_Filter == null){
                    _Filter = new ElementTypeFilter(typeof(IStatement));
                }
                return _Filter;
            }
        }

		public override string IssueMessage {
			get { return "Statement is not terminated"; }
		}

		public override CodeIssueType IssueType {
			get { return CodeIssueType.CodeSmell; }
		}
	}
}
