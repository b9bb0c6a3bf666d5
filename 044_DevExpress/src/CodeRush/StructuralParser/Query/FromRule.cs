/*
 * Translates a query that starts with two from clauses into a SelectMany call on the first source.
 * The call gets a collection-selector lambda over the first range variable that returns the second
 * source, and a result-selector lambda over both variables. A select or let directly after them is
 * folded into the result selector and removed. If clauses remain, the SelectMany call becomes the
 * source of a new leading from clause, whose range variable is a transparent identifier registered
 * with the translator's iterator binder. Otherwise the call replaces the whole query.
 */
using System;
using System.CodeDom;
using System.Linq;

namespace DevExpress.CodeRush.StructuralParser.Query {
	public class FromRule : QueryTranslationRule {
		public FromRule(QueryExpressionTranslator translator)
			: base(translator) {
		}
		/// <summary>
		/// Does nothing unless both in-expressions exist. The result selector returns the select's
		/// returned elements when these are given. Without a select, but with a let holding at
		/// least one declaration, it returns both range variables plus the first let declaration.
		/// Otherwise null declarations are passed through.
		/// </summary>
		void AddArguments(MethodCallExpression call, InExpression firstInExpr, InExpression secondInExpr, LetExpression letExpr, LanguageElementCollection returnDeclarations) {
			if (firstInExpr == null || secondInExpr == null)
				return;
			LambdaExpression lambda = new LambdaExpression();
			string firstName = firstInExpr.QueryIdent.Name;
			string secondName = secondInExpr.QueryIdent.Name;
			LanguageElementCollection actualReturnDeclarations = returnDeclarations;
			if (actualReturnDeclarations == null && letExpr != null && letExpr.Declarations.Count > 0) {
				actualReturnDeclarations = new LanguageElementCollection();
				actualReturnDeclarations.Add(firstInExpr);
				actualReturnDeclarations.Add(secondInExpr);
				actualReturnDeclarations.Add(letExpr.Declarations[0]);
			}
			call.AddArgument(CreateLambdaExpression(firstInExpr.QueryIdent.MemberTypeReference, firstName, firstInExpr.QueryIdent.NameRange, secondInExpr.Expression));
			call.AddArgument(CreateLambdaExpression(
				new TypeReferenceExpression[] { firstInExpr.QueryIdent.MemberTypeReference, secondInExpr.QueryIdent.MemberTypeReference },
				new string[] { firstName, secondName },
				new SourceRange[] { firstInExpr.QueryIdent.NameRange, secondInExpr.QueryIdent.NameRange },
				actualReturnDeclarations));
		}
		/// <summary>
		/// Picks the members of the new transparent identifier. When a select was folded in, this
		/// is only the second in-expression. Otherwise it is both range variables plus the first
		/// let declaration, if any. The Visual Basic flag comes from the second in-expression.
		/// </summary>
		string RegisterIterator(TransparentIdentifierBinder binder, InExpression firstInExpr, InExpression secondInExpr, LetExpression letExpr, bool hasSelectDeclarations, out TypeReferenceExpression itType, out SourceRange nameRange) {
			LanguageElementCollection declarations = new LanguageElementCollection();
			if (hasSelectDeclarations)
				declarations.Add(secondInExpr);
			else {
				declarations.Add(firstInExpr);
				declarations.Add(secondInExpr);
				if (letExpr != null && letExpr.Declarations.Count > 0)
					declarations.Add(letExpr.Declarations[0]);
			}
			bool visualBasic = ParserServices.IsInVisualBasic(secondInExpr);
			return binder.RegisterIterator(declarations, visualBasic, out itType, out nameRange);
		}
		public override bool Supports(LanguageElement element) {
			QueryExpression exp = element as QueryExpression;
			if (exp == null)
				return false;
			NodeList nodes = exp.DetailNodes;
			// At least two detail nodes are needed, and both must be from clauses that pass
			// FromExpressionIsValid.
			if (nodes.Count < 2)
				return false;
			FromExpression firstExpr = nodes[0] as FromExpression;
			FromExpression secondExpr = nodes[1] as FromExpression;
			return FromExpressionIsValid(firstExpr) && FromExpressionIsValid(secondExpr);
		}
		public override LanguageElement Execute(LanguageElement element) {
			QueryExpression exp = element as QueryExpression;
			if (exp == null || exp.DetailNodeCount < 2)
				return element;
			NodeList nodes = exp.DetailNodes;
			FromExpression firstExpr = nodes[0] as FromExpression;
			FromExpression secondExpr = nodes[1] as FromExpression;
			// Only the third node is inspected, so at most one of select and let is non-null.
			SelectExpression select = nodes.Count > 2 ? nodes[2] as SelectExpression : null;
			LetExpression let = nodes.Count > 2 ? nodes[2] as LetExpression : null;
			LanguageElementCollection selectDeclarations = (select != null) ? select.ReturnedElements : null;
			// Only the first in-expression of each from clause is used.
			InExpression firstInExpr = firstExpr.InExpressions.Count > 0 ? firstExpr.InExpressions[0] as InExpression : null;
			InExpression secondInExpr = secondExpr.InExpressions.Count > 0 ? secondExpr.InExpressions[0] as InExpression : null;
			MethodCallExpression selectMany = CreateExtensionMethodCallExpression(firstInExpr, "SelectMany", SourceRange.Empty);
			AddArguments(selectMany, firstInExpr, secondInExpr, let, selectDeclarations);
			QueryExpression queryExpr = (QueryExpression)element;
			// Consumed clauses are removed so that the count check below sees only the clauses
			// still untranslated.
			queryExpr.RemoveDetailNode(firstExpr);
			queryExpr.RemoveDetailNode(secondExpr);
			if (select != null)
				queryExpr.RemoveDetailNode(select);
			if (let != null)
				queryExpr.RemoveDetailNode(let);
			if (queryExpr.DetailNodeCount == 0)
				return selectMany;
			FromExpression newFromExpr = new FromExpression();
			TypeReferenceExpression itType;
			SourceRange itNameRange;
			// selectDeclarations != null tells RegisterIterator that a select was folded into the
			// result selector.
			string newIterator = RegisterIterator(Translator.IteratorBinder, firstInExpr, secondInExpr, let, selectDeclarations != null, out itType, out itNameRange);
			QueryIdent newIdent = CreateDeclaration(itType, newIterator, itNameRange, null);
			InExpression newInExpr = CreateInExpression(newIdent, selectMany);
			newFromExpr.AddInExpression(newInExpr);
			// Inserted at index 0, so the remaining clauses now follow a single from clause over
			// the SelectMany result.
			queryExpr.InsertDetailNode(0, newFromExpr);
			return queryExpr;
		}
	}
}
