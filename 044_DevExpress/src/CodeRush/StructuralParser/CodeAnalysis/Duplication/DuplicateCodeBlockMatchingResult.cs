/*
 * Holds a full-match flag, a MatchResult value and two ExpressionCollection instances. The
 * collections are created with each instance and have no setters, so callers add to them in place
 * rather than replacing them.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication
{
    public class DuplicateCodeBlockMatchingResult
    {
        private bool _FullMatch;
        private MatchResult _MatchResult;
        private ExpressionCollection _Expressions1 = new ExpressionCollection();
        private ExpressionCollection _Expressions2 = new ExpressionCollection();

        public bool FullMatch
        {
            get { return _FullMatch; }
            set { _FullMatch = value; }
        }

        public MatchResult MatchResult
        {
            get { return _MatchResult; }
            set { _MatchResult = value; }
        }

        public ExpressionCollection Expressions1
        {
            get { return _Expressions1; }
        }

        public ExpressionCollection Expressions2
        {
            get { return _Expressions2; }
        }
    }
}
