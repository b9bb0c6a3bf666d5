/*
 * Translates a query whose first clause is a from clause and whose second is a group-by clause
 * into a GroupBy call on the from source. It adds up to three lambdas in this order: key selector,
 * element selector and result selector. The group-by clause is then removed. If more clauses
 * follow, the from range variable is renamed to a transparent identifier registered over the
 * result selector's members, and its source becomes the GroupBy call, so later clauses range over
 * the groups. Otherwise the GroupBy call replaces the query.
 */
using System;
using System.CodeDom;
using System.Linq;

namespace DevExpress.CodeRush.StructuralParser.Query {
	public class GroupByRule : QueryTranslationRule {
		public GroupByRule(QueryExpressionTranslator translator)
			: base(translator) {
		}
		/// <summary>
		/// Adds a lambda over the single range variable that returns the given declarations;
		/// nothing is added for a null or empty list. With skipEqualIterators, a lone declaration
		/// named like the parameter is omitted, and GroupBy then gets no element selector. The name
		/// test ignores case unless the language is case-sensitive, so "Group x By k" with range
		/// variable x adds nothing.
		/// </summary>
		void AddSelector(MethodCallExpression extensionMethodCall, TypeReferenceExpression lambdaParamType, string lambdaParamName, SourceRange lambdaParamNameRange, LanguageElementCollection declarations, bool skipEqualIterators) {
			if (declarations == null || declarations.Count == 0)
				return;
			LambdaExpression lambda;
			if (skipEqualIterators && declarations.Count == 1) {
				LanguageElement decl = declarations[0];
				if (String.Compare(decl.Name, lambdaParamName, !ParserServices.IsCaseSensitiveLanguage(decl)) == 0)
					return;
			}
			lambda = CreateLambdaExpression(new TypeReferenceExpression[] { lambdaParamType }, new string[] { lambdaParamName }, new SourceRange[] { lambdaParamNameRange }, declarations);
			extensionMethodCall.AddArgument(lambda);
		}
		void AddKeySelector(MethodCallExpression extensionMethodCall, TypeReferenceExpression lambdaParamType, string lambdaParamName, SourceRange lambdaParamNameRange, GroupByExpression groupExpr) {
			// The key selector is never skipped, even when it names the range variable.
			AddSelector(extensionMethodCall, lambdaParamType, lambdaParamName, lambdaParamNameRange, groupExpr.ByList, false);
		}
		void AddElementSelector(MethodCallExpression extensionMethodCall, TypeReferenceExpression lambdaParamType, string lambdaParamName, SourceRange lambdaParamNameRange, GroupByExpression groupExpr) {
			// The element selector comes from the group list and is dropped when it is just the
			// range variable.
			AddSelector(extensionMethodCall, lambdaParamType, lambdaParamName, lambdaParamNameRange, groupExpr.GroupList, true);
		}
		void CollectDeclarations(LanguageElementCollection list, LanguageElement[] declarations) {
			if (declarations == null)
				return;
			int count = declarations.Length;
			for (int i = 0; i < count; i++)
				list.Add(declarations[i]);
		}
		/// <summary>
		/// Exactly one By element is used directly as the lambda parameter name; any other count is
		/// rewrapped as members of a parameter named Key.
		/// </summary>
		bool NeedInterpretKeySelector(LanguageElementCollection keyElements) {
			return keyElements.Count != 1;
		}
		/// <summary>
		/// For each key element, builds a declaration with the same name and name range whose value
		/// is qualifier.name. For example, By a, b with qualifier Key yields a = Key.a and b =
		/// Key.b. Null input gives an empty array.
		/// </summary>
		LanguageElement[] ProcessKeyElements(LanguageElementCollection elements, string qualifier) {
			if (elements == null)
				return new LanguageElement[0];
			LanguageElementCollection declarations = new LanguageElementCollection();
			int count = elements.Count;
			for (int i = 0; i < count; i++) {
				LanguageElement element = elements[i];
				string name = element.Name;
				SourceRange nameRange = element.NameRange;
				Expression reference = new QualifiedElementReference(new ElementReferenceExpression(qualifier), name, SourceRange.Empty);
				QueryIdent ident = CreateDeclaration(null, name, nameRange, reference);
				declarations.Add(ident);
			}
			return declarations.ToArray(typeof(LanguageElement)) as LanguageElement[];
		}
		/// <summary>
		/// Adds a result selector only when an Into list is present. resultDeclarations is still
		/// returned, empty, without one, and Execute registers the next iterator from it.
		/// </summary>
		void AddResultSelector(MethodCallExpression extensionMethodCall, ExpressionCollection sourceDeclarations, GroupByExpression groupExpr, out LanguageElementCollection resultDeclarations) {
			resultDeclarations = new LanguageElementCollection();
			if (groupExpr.IntoElements == null || groupExpr.IntoElements.Count == 0)
				return;
			LanguageElementCollection keyElements = groupExpr.ByList;
			string keyName = keyElements[0].Name;
			SourceRange keyNameRange = keyElements[0].NameRange;
			if (NeedInterpretKeySelector(keyElements)) {
				keyName = "Key";
				keyNameRange = SourceRange.Empty;
				LanguageElement[] declarations = ProcessKeyElements(keyElements, keyName);
				CollectDeclarations(resultDeclarations, declarations);
			}
			else
				resultDeclarations.Add(new ElementReferenceExpression(keyName, keyNameRange));
			LanguageElementCollection intoElements = groupExpr.IntoElements;
			string collectionName = intoElements[0].Name;
			SourceRange collectionNameRange = intoElements[0].NameRange;
			// Into elements that need interpretation, as NeedInterpretSelector decides, are
			// expanded against a parameter named Group. Its iterator is registered over the group
			// list, or over the from clause's in-expressions when there is no group list.
			if (NeedInterpretSelector(intoElements)) {
				collectionName = "Group";
				collectionNameRange = SourceRange.Empty;
				string iterator = String.Empty;
				TypeReferenceExpression iterType = null;
				SourceRange nameRange = SourceRange.Empty;
				if (groupExpr.GroupList != null && groupExpr.GroupList.Count > 0)
					iterator = Translator.IteratorBinder.RegisterIterator(groupExpr.GroupList, out iterType, out nameRange);
				else
					iterator = Translator.IteratorBinder.RegisterIterator(sourceDeclarations, out iterType, out nameRange);
				LanguageElement[] declarations = ProcessIntoTargets(collectionName, iterType, iterator, nameRange, intoElements);
				CollectDeclarations(resultDeclarations, declarations);
			}
			else
				resultDeclarations.Add(new ElementReferenceExpression(collectionName));
			// A fresh array of two nulls leaves both lambda parameters without a type.
			LambdaExpression resultSelectorLambda = CreateLambdaExpression(
				new TypeReferenceExpression[2],
				new string[] { keyName, collectionName },
				new SourceRange[] { keyNameRange, collectionNameRange },
				resultDeclarations);
			extensionMethodCall.AddArgument(resultSelectorLambda);
		}
		public override bool Supports(LanguageElement element) {
			QueryExpression queryExpr = element as QueryExpression;
			if (queryExpr == null || queryExpr.DetailNodeCount < 2)
				return false;
			FromExpression fromExpr = queryExpr.DetailNodes[0] as FromExpression;
			GroupByExpression groupByExpr = queryExpr.DetailNodes[1] as GroupByExpression;
			return FromExpressionIsValid(fromExpr) && groupByExpr != null;
		}
		public override LanguageElement Execute(LanguageElement element) {
			QueryExpression queryExpr = element as QueryExpression;
			if (queryExpr == null || queryExpr.DetailNodeCount < 2)
				return element;
			FromExpression fromExpr = queryExpr.DetailNodes[0] as FromExpression;
			GroupByExpression groupByExpr = queryExpr.DetailNodes[1] as GroupByExpression;
			if (fromExpr.InExpressions == null || fromExpr.InExpressions.Count == 0)
				return element;
			InExpression inExpr = fromExpr.InExpressions[0] as InExpression;
			string lambdaParamName = inExpr.QueryIdent.Name;
			TypeReferenceExpression lambdaParamType = inExpr.QueryIdent.MemberTypeReference;
			SourceRange lambdaParamNameRange = inExpr.QueryIdent.NameRange;
			MethodCallExpression groupBy = CreateExtensionMethodCallExpression(inExpr, "GroupBy", SourceRange.Empty);
			AddKeySelector(groupBy, lambdaParamType, lambdaParamName, lambdaParamNameRange, groupByExpr);
			AddElementSelector(groupBy, lambdaParamType, lambdaParamName, lambdaParamNameRange, groupByExpr);
			LanguageElementCollection resultDeclarations;
			AddResultSelector(groupBy, fromExpr.InExpressions, groupByExpr, out resultDeclarations);
			queryExpr.RemoveDetailNode(groupByExpr);
			// More than one remaining node means clauses still follow the from clause.
			if (queryExpr.DetailNodeCount > 1) {
				SourceRange nameRange;
				TypeReferenceExpression iterType;
				string iterator = Translator.IteratorBinder.RegisterIterator(resultDeclarations, out iterType, out nameRange);
				inExpr.QueryIdent.Name = iterator;
				inExpr.QueryIdent.NameRange = nameRange;
				inExpr.QueryIdent.MemberTypeReference = iterType;
				inExpr.Expression = groupBy;
				return queryExpr; // Limit the following query members as nested collection of a new iterator (if there are some left).
			}
			return groupBy;
		}
	}
}
