/*
 * Translates a query that is a lone from clause, or a from clause followed by a select, into a
 * Select call on the from source. When the translator simplifies selects and the selection is the
 * range variable itself, the result is the source alone. When more clauses follow, the Select call
 * becomes the from clause's new source. Unless the selection is the old variable, a new range
 * variable from the translator's iterator binder also replaces the old one.
 */
using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.StructuralParser.Query
{
    public class SelectRule : QueryTranslationRule
    {
        public SelectRule(QueryExpressionTranslator translator)
            : base(translator) { }


        /// <summary>
        /// True only when exactly one element is selected and it is a reference named refName; the
        /// comparison ignores case unless the language is case sensitive.
        /// </summary>
        private bool CheckElementReference(string refName, LanguageElementCollection declarations)
        {
            if (declarations == null || declarations.Count != 1)
                return false;

            ElementReferenceExpression refExpr = declarations[0] as ElementReferenceExpression;
            if (refExpr == null)
                return false;

            return String.Compare(refExpr.Name, refName, !ParserServices.IsCaseSensitiveLanguage(refExpr)) == 0;
        }

        public override bool Supports(LanguageElement element)
        {
            QueryExpression query = element as QueryExpression;
            if (query == null)
                return false;

            NodeList queryDetailNodes = query.DetailNodes;
            int count = queryDetailNodes.Count;
            if (count == 0)
                return false;

            FromExpression fromExpr = queryDetailNodes[0] as FromExpression;
            if (fromExpr == null || fromExpr.ElementType != LanguageElementType.FromExpression)
                return false;

            if (count == 1)
                return true;

            SelectExpression selectExpr = queryDetailNodes[1] as SelectExpression;

            return selectExpr != null;
        }

        public override LanguageElement Execute(LanguageElement element)
        {
            QueryExpression query = element as QueryExpression;
            if (query == null)
                return element;

            NodeList queryDetailNodes = query.DetailNodes;
            FromExpression fromExpr = queryDetailNodes[0] as FromExpression;
            SelectExpression selectExpr = (queryDetailNodes.Count > 1) ? queryDetailNodes[1] as SelectExpression : null;
            LanguageElementCollection declarationsCollection = (selectExpr != null) ? selectExpr.ReturnedElements : null;
            InExpression inExpr = fromExpr.InExpressions[0] as InExpression;
            string paramName = inExpr.QueryIdent.Name;

            if (Translator.SimplifySelectExpressions)
            {
                // With this, both "from c in cs" and "from c in cs select c" reduce to cs.
                if (selectExpr == null || CheckElementReference(paramName, declarationsCollection))
                    return inExpr.Expression;
            }

            MethodCallExpression selectMethodCall = CreateExtensionMethodCallExpression(inExpr, "Select", SourceRange.Empty);
            // With no select clause the declarations are null and the lambda returns its
            // parameter, so "from c in cs" becomes (cs).Select(c => c), while "select c.A" gives
            // (cs).Select(c => c.A).
            LambdaExpression lambdaExpr = CreateLambdaExpression(
                new TypeReferenceExpression[] { inExpr.QueryIdent.MemberTypeReference }, new string[] { paramName },
                new SourceRange[] { inExpr.QueryIdent.NameRange }, declarationsCollection);
            selectMethodCall.AddArgument(lambdaExpr);

            // Two or fewer detail nodes means no clause follows the select.
            if (query.DetailNodeCount <= 2)
                return selectMethodCall;

            // A projection changes what the sequence yields, so later clauses get a fresh variable
            // name, range and type for the Select result, while an identity selection keeps the
            // old variable.
            if (!CheckElementReference(paramName, declarationsCollection))
            {
                TypeReferenceExpression type;
                SourceRange range;
                string iteratorName = Translator.IteratorBinder.RegisterIterator(
                    declarationsCollection, ParserServices.IsInVisualBasic(query), out type, out range);

                inExpr.QueryIdent.Name = iteratorName;
                inExpr.QueryIdent.NameRange = range;
                inExpr.QueryIdent.MemberTypeReference = type;
            }

            if (selectExpr != null)
                query.RemoveDetailNode(selectExpr);
            inExpr.Expression = selectMethodCall;

            return query;
        }
    }
}
