/*
 * Converts the parser's full syntax nodes (switch and case statements, returns, throws, yields,
 * handler statements, assignments, namespace and XML namespace references, attributes, query
 * clauses, lambdas and anonymous methods, array and object initializers, and operator expressions)
 * into their Lite counterparts. Every public method returns null for a null input; otherwise it
 * converts the child expressions through ConvertExpression, ConvertExpressions or ConvertElement,
 * builds the Lite node from them, and copies the source position and fake flag onto it. Children
 * are converted before the parent is built, so each conversion works bottom-up. Binary operator
 * trees are rebuilt without recursion on their left spine by using an explicit stack of pending
 * right-hand operands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using EnvDTE;
using StructuralParser=DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.StructuralParser
{
	public partial class LiteConverter
	{
		public ICaseClausesList ConvertToStatement(CaseClausesList clausesList)
		{
			if (clausesList == null)
				return null;
			// The Lite list is built only from the clause collection; the list node itself then
			// gets the source range and fake flag.
			LiteCaseClauseCollection liteCollection = ConvertCaseClauseCollection(((CaseClausesList)clausesList).Clauses);
			LiteCaseClausesList literal = new LiteCaseClausesList(liteCollection);
			ConvertLocation(literal, clausesList);
			ConvertFakeFlag(literal, clausesList);
			return literal;
		}
		public ICallStatement ConvertToStatement(CallStatement callStatement)
		{
			if (callStatement == null)
				return null;
			LiteCallStatement liteCallStatement = new LiteCallStatement();
			// A call statement keeps only its called expression; no other state of the source
			// statement is carried over.
			liteCallStatement.CalledExpression = ConvertExpression(callStatement.CalledExpression);
			ConvertLocation(liteCallStatement, callStatement);
			ConvertFakeFlag(liteCallStatement, callStatement);
			return liteCallStatement;
		}
		public ICaseStatement ConvertToStatement(Case caseSt)
		{
			if (caseSt == null)
				return null;
			// A case holds either a single Expression or a CaseClausesList, and the branch below
			// picks the matching LiteCaseStatement constructor.
			LiteCaseStatement literalSt = null;
			if (caseSt.Expression != null)
			{
				LiteExpression expression = ConvertExpression(((Case)caseSt).Expression);
				literalSt = (LiteCaseStatement)(new LiteCaseStatement(expression));
			}
			else
			{
				// If the clause conversion yields something other than a LiteCaseClausesList, the
				// as cast passes null to the constructor.
				LiteCaseClausesList literals = ConvertToStatement(((Case)caseSt).CaseClauses) as LiteCaseClausesList;
				literalSt = (LiteCaseStatement)(new LiteCaseStatement(literals));
			}
			if (literalSt != null)
				literalSt.IsDefault = caseSt.IsDefault;
			ConvertLocation(literalSt, caseSt);
			ConvertFakeFlag(literalSt, caseSt);
			// The statements under the case label are its child Nodes; they are converted into a
			// temporary collection first and then attached to the Lite case in one step.
			IElementCollection statements = new IElementCollection();
			ConvertElements(statements, ((BaseElement)caseSt).Nodes);
			AddConvertedElements(literalSt, caseSt, statements, false);
			return literalSt;
		}
		public ISwitchStatement ConvertToStatement(Switch switchSt)
		{
			if (switchSt == null)
				return null;
			LiteExpression liteExpression = ConvertExpression(((Switch)switchSt).Expression);
			LiteSwitchStatement liteSwitchStatement = new LiteSwitchStatement(liteExpression);
			// Only child nodes that are Case elements become case statements; any other child is
			// skipped, and the cases are added in source order.
			for (int i = 0; i < switchSt.NodeCount; i++)
			{
				Case castElement = ((BaseElement)switchSt).Nodes[i] as Case;
				if (castElement != null)
				{
					LiteCaseStatement caseStatement = ConvertToStatement(castElement) as LiteCaseStatement;
					if (caseStatement != null)
						liteSwitchStatement.AddCaseStatement(caseStatement);
				}
			}
			ConvertLocation(liteSwitchStatement, switchSt);
			ConvertFakeFlag(liteSwitchStatement, switchSt);
			return liteSwitchStatement;
		}

		/// <summary>
		/// A return with no expression maps to a distinct LiteEmptyReturnStatement type, while a
		/// return with a value maps to LiteReturnStatement; the caller handles the null check.
		/// </summary>
		private LiteReturnStatementBase GetLiteReturnStatement(Return returnStatement)
		{
			Expression expression = returnStatement.Expression;
			if (expression == null)
				return new LiteEmptyReturnStatement();
			else
			{
				LiteExpression liteExpression = ConvertExpression(expression);
				LiteReturnStatement literalSt = new LiteReturnStatement(liteExpression);
				return literalSt;
			}
		}
		private LiteThrowStatement GetLiteThrowStatement(Throw throwStatement)
		{
			Expression expression = throwStatement.Expression;
			// Unlike returns, a throw with no operand keeps the same LiteThrowStatement type and
			// simply holds a null expression.
			LiteExpression liteExpression = expression != null ? ConvertExpression(expression) : null;
			return new LiteThrowStatement(liteExpression);
		}
		public IReturnStatement ConvertToStatement(Return returnStatement)
		{
			if (returnStatement == null)
				return null;
			LiteReturnStatementBase liteStatement = GetLiteReturnStatement(returnStatement);
			ConvertLocation(liteStatement, returnStatement);
			ConvertFakeFlag(liteStatement, returnStatement);
			return liteStatement;
		}
		public IThrowStatement ConvertToStatement(Throw throwStatement)
		{
			if (throwStatement == null)
				return null;
			LiteThrowStatement liteStatement = GetLiteThrowStatement(throwStatement);
			ConvertLocation(liteStatement, throwStatement);
			ConvertFakeFlag(liteStatement, throwStatement);
			return liteStatement;
		}
		public IYieldReturnStatement ConvertToStatement(YieldReturn yieldStatement)
		{
			if (yieldStatement == null)
				return null;
			// The expression is passed to ConvertExpression without a null check, so a yield with
			// no expression relies on ConvertExpression handling null.
			LiteExpression liteExpression = ConvertExpression(((YieldReturn)yieldStatement).Expression);
			LiteYieldReturnStatement liteStatement = new LiteYieldReturnStatement(liteExpression);
			ConvertLocation(liteStatement, yieldStatement);
			ConvertFakeFlag(liteStatement, yieldStatement);
			return liteStatement;
		}
		public IYieldBreakStatement ConvertToStatement(YieldBreak yieldStatement)
		{
			if (yieldStatement == null)
				return null;
			// A yield break carries no operand, so only position and fake flag are copied.
			LiteYieldBreakStatement liteStatement = new LiteYieldBreakStatement();
			ConvertLocation(liteStatement, yieldStatement);
			ConvertFakeFlag(liteStatement, yieldStatement);
			return liteStatement;
		}

		public IStatement ConvertToStatement(NestedMethod nested)
		{
			if (nested == null)
				return null;
			// A nested method becomes a LiteFakeStatement whose children are the method's
			// converted nodes.
			LiteFakeStatement literalSt = new LiteFakeStatement(); ;
			// The position comes from ConvertFakeStatementLocation rather than the ConvertLocation
			// used everywhere else in this file.
			ConvertFakeStatementLocation(literalSt, nested);
			ConvertFakeFlag(literalSt, nested);
			ConvertElementNodes(literalSt, nested, ((BaseElement)nested).Nodes);
			return literalSt;
		}
		public IAddHandlerStatement ConvertToStatement(AddHandler addHandler)
		{
			if (addHandler == null)
				return null;
			// Add and remove handler statements share the HandlerStatement base, which supplies
			// both the event expression and the address of the handler.
			LiteExpression expression = ConvertExpression(((HandlerStatement)addHandler).Expression);
			LiteExpression address = ConvertExpression(((HandlerStatement)addHandler).AddressExpression);
			LiteAddHandlerStatement statement = new LiteAddHandlerStatement(expression, address);
			ConvertLocation(statement, addHandler);
			ConvertFakeFlag(statement, addHandler);
			return statement;
		}
		public IRemoveHandlerStatement ConvertToStatement(RemoveHandler removeHandler)
		{
			if (removeHandler == null)
				return null;
			LiteExpression expression = ConvertExpression(((HandlerStatement)removeHandler).Expression);
			LiteExpression address = ConvertExpression(((HandlerStatement)removeHandler).AddressExpression);
			LiteRemoveHandlerStatement statement = new LiteRemoveHandlerStatement(expression, address);
			ConvertLocation(statement, removeHandler);
			ConvertFakeFlag(statement, removeHandler);
			return statement;
		}
		public IStatement ConvertToStatement(Assignment assignment)
		{
			if (assignment == null)
				return null;
			// Either side may be missing in the source; a missing side stays null in the Lite
			// statement instead of being passed to ConvertExpression.
			LiteExpression leftSide = null;
			if (assignment.LeftSide != null)
			leftSide = ConvertExpression(assignment.LeftSide);
			LiteExpression rightSide = null;
			if (((Assignment)assignment).Expression != null)
				rightSide = (LiteExpression)ConvertExpression(((Assignment)assignment).Expression);
			// The operator kind is copied unchanged, so compound assignments keep their specific
			// operator.
			LiteAssignmentStatement statement = new LiteAssignmentStatement(leftSide, ((Assignment)assignment).AssignmentOperator, rightSide);
			ConvertLocation(statement, assignment);
			ConvertFakeFlag(statement, assignment);
			return statement;
		}
		public IStatement ConvertToStatement(NamespaceReference reference)
		{
			if (reference == null)
				return null;
			LiteNamespaceReference namespaceReference = null;
			if (((NamespaceReference)reference) != null)
				namespaceReference = Convert(((NamespaceReference)reference)) as LiteNamespaceReference;
			// The converted reference is wrapped in a using declaration statement; it is null
			// whenever Convert(NamespaceReference) returns null or a non-LiteNamespaceReference.
			LiteUsingDeclarationStatement liteStatement = new LiteUsingDeclarationStatement(namespaceReference);
			ConvertLocation(liteStatement, reference);
			ConvertFakeFlag(liteStatement, reference);
			return liteStatement;
		}
		public INamespaceReference Convert(NamespaceReference reference)
		{
			if (reference == null)
				return null;
			LiteElementReferenceExpression alias = null;
			LiteExpression expression = null;
			LiteNamespaceReference literalReference = null;
			// The detail nodes hold the referenced expressions: an XML reference uses node 0 if
			// present, an alias uses node 0 for the alias name and node 1 for its target, and a
			// plain reference uses node 0.
			int detailNodeCount = ((BaseElement)reference).DetailNodeCount;
			if (reference.ElementType == LanguageElementType.XmlNamespaceReference)
			{
				if (((BaseElement)reference).DetailNodeCount > 0)
					expression = ConvertExpression(((BaseElement)reference).DetailNodes[0] as Expression);
				// For an XML namespace reference the element's Name is used as the prefix and
				// NamespaceName as the namespace.
				XmlNamespaceReference xmlReference = (XmlNamespaceReference)(reference as XmlNamespaceReference);
				if (xmlReference == null)
					return null;
				string prefix = ((BaseElement)xmlReference).Name;
				string name = xmlReference.NamespaceName;
				literalReference = new LiteXmlNamespaceReference(prefix, name, expression);
			}
			else if (((NamespaceReference)reference).IsAlias && detailNodeCount >= 2)
			{
				// The alias part is kept only when it converts to a
				// LiteElementReferenceExpression; otherwise the alias slot is null.
				alias = ConvertExpression(((BaseElement)reference).DetailNodes[0] as Expression) as LiteElementReferenceExpression;
				expression = ConvertExpression(((BaseElement)reference).DetailNodes[1] as Expression);
				literalReference = new LiteAliasReference(alias, expression);
			}
			else if (detailNodeCount != 0)
			{
				expression = ConvertExpression(((BaseElement)reference).DetailNodes[0] as Expression);
				literalReference = new LiteNamespaceReference(((BaseElement)reference).Name, expression);
			}
			// With no detail nodes and no XML type, none of the branches runs and literalReference
			// is still null at this point, so null is returned.
			ConvertLocation(literalReference, reference);
			ConvertFakeFlag(literalReference, reference);
			return literalReference;
		}
		public IExternAlias Convert(ExternAlias alias)
		{
			if (alias == null)
				return null;
			// An extern alias is represented by its name alone.
			LiteExternAlias literalAlias = new LiteExternAlias(((BaseElement)alias).Name);
			ConvertLocation(literalAlias, alias);
			ConvertFakeFlag(literalAlias, alias);
			return literalAlias;
		}
		public IAttributeSectionElement Convert(AttributeSection attrSection)
		{
			if (attrSection == null)
				return null;
			LiteAttributeSectionElement literalSection = new LiteAttributeSectionElement();
			// HasTargetNode is read through the IAttributeSectionElement interface of the source
			// section; the attributes inside the section are converted afterwards by
			// ConvertElementAttributes.
			literalSection.HasTargetNode = ((IAttributeSectionElement)attrSection).HasTargetNode;
			ConvertLocation(literalSection, attrSection);
			ConvertFakeFlag(literalSection, attrSection);
			ConvertElementAttributes(literalSection, attrSection);
			return literalSection;
		}
		public IAttributeElement Convert(Attribute attr)
		{
			if (attr == null)
				return null;
			LiteExpression liteExpression = null;
			// The qualifier is converted only when present, so an unqualified attribute gets a
			// null qualifier expression.
			if (((Attribute)attr).Qualifier != null)
				liteExpression = ConvertExpression(((Attribute)attr).Qualifier);
			LiteAttributeElement literAttrElement = new LiteAttributeElement(((BaseElement)attr).Name, liteExpression);
			literAttrElement.HasTargetNode = ((IAttributeElement)attr).HasTargetNode;
			ConvertLocation(literAttrElement, attr);
			ConvertFakeFlag(literAttrElement, attr);
			literAttrElement.TargetType = ((Attribute)attr).TargetType;
			// Arguments are appended in source order; a null argument array leaves the attribute
			// with no arguments.
			LiteExpression[] arguments = ConvertExpressions(((Attribute)attr).Arguments);
			if (arguments != null)
				for (int i = 0; i < arguments.Length; i++)
					literAttrElement.AddArgument(arguments[i]);
			return literAttrElement;
		}
		public IAddressOfExpression Convert(AddressOfExpression expression)
		{
			if (expression == null)
				return null;
			LiteExpression liteExpression = ConvertExpression(expression.Expression);
			LiteAddressOfExpression liteExpr = new LiteAddressOfExpression(liteExpression);
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			return liteExpr;
		}
		public IAnonymousMethodExpression Convert(AnonymousMethodExpression expression)
		{
			if (expression == null)
				return null;
			LiteAnonymousMethodExpression liteExpr = new LiteAnonymousMethodExpression();
			liteExpr.Name = ((BaseElement)expression).Name;
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			// Parameters are converted before the body nodes, and the async and
			// omitted-parameter-list flags are copied as they are.
			liteExpr.AddParameters(ConvertParameters(((AnonymousMethodExpression)expression).Parameters));
			liteExpr.IsAsynchronous = ((AnonymousMethodExpression)expression).IsAsynchronous;
			liteExpr.ParameterListOmitted = ((AnonymousMethodExpression)expression).ParameterListOmitted;
			ConvertElementNodes(liteExpr, expression, ((BaseElement)expression).Nodes);
			return liteExpr;
		}
		public IAnonymousConstructorExpression Convert(AnonymousConstructorExpression expression)
		{
			if (expression == null)
				return null;
			LiteAnonymousConstructorExpression liteExpr = new LiteAnonymousConstructorExpression();
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			// The parameters are read through the AnonymousMethodExpression cast, so this
			// conversion depends on AnonymousConstructorExpression deriving from it; no name or
			// async flag is copied.
			liteExpr.AddParameters(ConvertParameters(((AnonymousMethodExpression)expression).Parameters));
			ConvertElementNodes(liteExpr, expression, ((BaseElement)expression).Nodes);
			return liteExpr;
		}
		/// <summary>
		/// Shared tail for query clause nodes: copies position and fake flag and converts the
		/// detail nodes into children of the Lite node.
		/// </summary>
		private void ConvertBaseSqlExpression(LiteElement lite, QueryExpressionBase expression)
		{
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			ConvertElementNodes(lite, expression, ((BaseElement)expression).DetailNodes);
		}
		public IExpression Convert(FromExpression expression)
		{
			if (expression == null)
				return null;
			LiteFromExpression liteExpr = new LiteFromExpression();
			// Each source of the from clause is appended in order; a null result from
			// ConvertExpressions adds nothing.
			LiteExpression[] inExpressions = ConvertExpressions(((FromExpression)expression).InExpressions);
			if (inExpressions != null)
				for (int i = 0; i < inExpressions.Length; i++)
					liteExpr.AddInExpression(inExpressions[i]);
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			return liteExpr;
		}
		public IExpression Convert(AggregateExpression expression)
		{
			if (expression == null)
				return null;
			LiteAggregateExpression retValue = new LiteAggregateExpression();
			// InExpressions is read through the FromExpression cast, so aggregate clauses reuse
			// the from-clause source list.
			LiteExpression[] inExpressions = ConvertExpressions(((FromExpression)expression).InExpressions);
			if (inExpressions != null)
				for (int i = 0; i < inExpressions.Length; i++)
					retValue.AddInExpression(inExpressions[i]);
			// Unlike the in-expressions, the operator array is passed to AddQueryOperators as is,
			// even when ConvertExpressions returns null.
			LiteExpression[] queryOperators = ConvertExpressions(((AggregateExpression)expression).QueryOperators);
			retValue.AddQueryOperators(queryOperators);
			IElementCollection intoElements = ConvertElementList(((AggregateExpression)expression).IntoElements);
			retValue.AddIntoElements(intoElements);
			ConvertLocation(retValue, expression);
			ConvertFakeFlag(retValue, expression);
			return retValue;
		}
		public IExpression Convert(InExpression expression)
		{
			if (expression == null)
				return null;
			// The range variable is kept only if it converts to a LiteQueryIdent; any other result
			// becomes a null identifier.
			LiteQueryIdent ident = ConvertElement(((InExpression)expression).QueryIdent) as LiteQueryIdent;
			LiteExpression inExpression = ConvertExpression(((InExpression)expression).Expression);
			LiteInExpression liteExpr = new LiteInExpression(ident, inExpression);
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			return liteExpr;
		}
		/// <summary>
		/// Fills an already created join node, so plain joins and join-into share one path; if
		/// either argument is null nothing is changed.
		/// </summary>
		private void ConvertJoinExpressionBase(JoinExpressionBase expression, LiteJoinExpression lite)
		{
			if (expression == null || lite == null)
				return;
			// The join's in-expression is set only when it converts to a LiteInExpression;
			// otherwise SetInExpression receives null.
			LiteInExpression inExprssion = ConvertExpression(((JoinExpressionBase)expression).InExpression) as LiteInExpression;
			LiteExpression[] joinExprssions = ConvertExpressions(((JoinExpressionBase)expression).JoinExpressions);
			LiteExpression[] equalsExprssions = ConvertExpressions(((JoinExpressionBase)expression).EqualsExpressions);
			lite.SetInExpression(inExprssion);
			// Join keys and equals keys are added as two separate lists in source order, so the
			// pairing between them is by index.
			if (joinExprssions != null)
				for (int i = 0; i < joinExprssions.Length; i++)
					lite.AddJoinExpression(joinExprssions[i]);
			if (equalsExprssions != null)
				for (int i = 0; i < equalsExprssions.Length; i++)
					lite.AddEqualsExpression(equalsExprssions[i]);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
		}
		public IExpression Convert(JoinExpression expression)
		{
			if (expression == null)
				return null;
			LiteJoinExpression liteExpr = new LiteJoinExpression();
			// A plain join needs nothing beyond the shared fields filled by
			// ConvertJoinExpressionBase.
			ConvertJoinExpressionBase(expression, liteExpr);
			return liteExpr;
		}
		public IExpression Convert(JoinIntoExpression expression)
		{
			if (expression == null)
				return null;
			LiteJoinIntoExpression liteExpr = new LiteJoinIntoExpression();
			ConvertJoinExpressionBase(expression, liteExpr);
			// After the shared join fields, the into targets are appended; an element that is not
			// a LiteElement is added as null.
			IElementCollection intoElements = ConvertElementList(((JoinIntoExpression)expression).IntoElements);
			if (intoElements != null)
				for (int i = 0; i < intoElements.Count; i++)
					liteExpr.AddIntoElement(intoElements[i] as LiteElement);
			return liteExpr;
		}
		public IExpression Convert(QueryExpression expression)
		{
			if (expression == null)
				return null;
			LiteQueryExpression liteExpr = new LiteQueryExpression();
			// The translation is converted only when this node is not itself a translation, so a
			// node marked IsTranslation keeps a null Translation.
			if (!((QueryExpression)expression).IsTranslation)
			{
				Expression translation = ((QueryExpression)expression).Translation;
				LiteExpression liteTranslation = ConvertExpression(translation);
				liteExpr.Translation = liteTranslation;
			}
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			// The clauses of the query are its detail nodes and become children of the Lite query
			// node.
			ConvertElementNodes(liteExpr, expression, ((BaseElement)expression).DetailNodes);
			return liteExpr;
		}
		public IExpression Convert(LetExpression expression)
		{
			if (expression == null)
				return null;
			// Each let declaration that converts to a LiteElement is appended;
			// ConvertLanguageElements drops any that do not.
			LiteElementCollection liteDeclarations = ConvertLanguageElements(((LetExpression)expression).Declarations);
			LiteLetExpression liteExpr = new LiteLetExpression();
			if (liteDeclarations != null)
				for (int i = 0; i < liteDeclarations.Count; i++)
					liteExpr.AddDeclaration(liteDeclarations[i]);
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			return liteExpr;
		}
		public IExpression Convert(WhereExpression expression)
		{
			if (expression == null)
				return null;
			LiteExpression whereClause = ConvertExpression(((WhereExpression)expression).WhereClause);
			LiteWhereExpression liteExpr = new LiteWhereExpression(whereClause);
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			return liteExpr;
		}
		public IExpression Convert(OrderingExpression expression)
		{
			if (expression == null)
				return null;
			LiteExpression ordering = ConvertExpression(((OrderingExpression)expression).Ordering);
			// The sort direction is copied from Order together with the converted key expression.
			LiteOrderingExpression liteExpr = new LiteOrderingExpression(((OrderingExpression)expression).Order, ordering);
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			return liteExpr;
		}
		public IExpression Convert(OrderByExpression expression)
		{
			if (expression == null)
				return null;
			LiteOrderByExpression liteExpr = new LiteOrderByExpression();
			// Each ordering is appended in source order, so the sort priority of the keys is
			// preserved.
			LiteExpression[] orderings = ConvertExpressions(((OrderByExpression)expression).Orderings);
			if (orderings != null)
				for (int i = 0; i < orderings.Length; i++)
					liteExpr.AddOrdering(orderings[i]);
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			return liteExpr;
		}
		public IExpression Convert(GroupByExpression expression)
		{
			if (expression == null)
				return null;
			// The group, by and into lists are converted separately and appended to the matching
			// list of the Lite node, each keeping its source order.
			LiteElementCollection groupElements = ConvertLanguageElements(((GroupByExpression)expression).GroupList);
			LiteElementCollection byElements = ConvertLanguageElements(((GroupByExpression)expression).ByList);
			LiteElementCollection intoElements = ConvertLanguageElements(((GroupByExpression)expression).IntoElements);
			LiteGroupByExpression liteExpr = new LiteGroupByExpression();
			if (groupElements != null)
				for (int i = 0; i < groupElements.Count; i++)
					liteExpr.AddGroupElement(groupElements[i]);
			if (byElements != null)
				for (int i = 0; i < byElements.Count; i++)
					liteExpr.AddByElement(byElements[i]);
			if (intoElements != null)
				for (int i = 0; i < intoElements.Count; i++)
					liteExpr.AddIntoElement(intoElements[i]);
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			return liteExpr;
		}
		public IExpression Convert(ReDimExpression expression)
		{
			if (expression == null)
				return null;
			// The target expression and each modifier are converted separately; the target is set
			// before the modifiers are added.
			LiteExpression liteExpression = ConvertExpression(((ReDimExpression)expression).Expression);
			LiteElementCollection liteModifiers = ConvertLanguageElements(((ReDimExpression)expression).Modifiers);
			LiteReDimExpression liteExpr = new LiteReDimExpression();
			liteExpr.SetExpression(liteExpression);
			if (liteModifiers != null)
				for (int i = 0; i < liteModifiers.Count; i++)
					liteExpr.AddModifier(liteModifiers[i]);
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			return liteExpr;
		}
		public IExpression Convert(SelectExpression expression)
		{
			if (expression == null)
				return null;
			// The projected elements are appended in order; a null source list leaves the select
			// with none.
			LiteElementCollection returned = ConvertLanguageElements(((SelectExpression)expression).ReturnedElements);
			LiteSelectExpression liteExpr = new LiteSelectExpression();
			if (returned != null)
				for (int i = 0; i < returned.Count; i++)
					liteExpr.AddReturnedElement(returned[i]);
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			return liteExpr;
		}

		/// <summary>
		/// Returns null for a null collection and an empty collection for an empty one; elements
		/// that do not convert to a LiteElement are dropped, so three inputs with one unconvertible
		/// element give two outputs.
		/// </summary>
		private LiteElementCollection ConvertLanguageElements(LanguageElementCollection coll)
		{
			if (coll == null)
				return null;
			LiteElementCollection retValue = new LiteElementCollection();
			for (int i = 0; i < coll.Count; i++)
			{
				LiteElement element = ConvertElement(coll[i]) as LiteElement;
				if (element != null)
					retValue.Add(element);
			}
			return retValue;
		}
		public IExpression Convert(IntoExpression expression)
		{
			if (expression == null)
				return null;
			// The into target is kept only if it converts to a LiteQueryIdent.
			LiteQueryIdent ident = ConvertElement(((IntoExpression)expression).IntoTarget) as LiteQueryIdent;
			LiteIntoExpression literAttrElement = new LiteIntoExpression(ident);
			ConvertLocation(literAttrElement, expression);
			ConvertFakeFlag(literAttrElement, expression);
			return literAttrElement;
		}
		public IAnonymousMethodExpression Convert(LambdaExpression expression)
		{
			if (expression == null)
				return null;
			LiteLambdaExpression liteExpr = new LiteLambdaExpression();
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			// A lambda copies parameters, the async flag and the body nodes, but not the name or
			// ParameterListOmitted that anonymous methods carry.
			liteExpr.AddParameters(ConvertParameters(((AnonymousMethodExpression)expression).Parameters));
			liteExpr.IsAsynchronous = ((AnonymousMethodExpression)expression).IsAsynchronous;
			ConvertElementNodes(liteExpr, expression, ((BaseElement)expression).Nodes);
			return liteExpr;
		}
		public IAnonymousMethodExpression Convert(LambdaFunctionExpression expression)
		{
			if (expression == null)
				return null;
			LiteLambdaFunctionExpression liteExpr = new LiteLambdaFunctionExpression();
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			liteExpr.AddParameters(ConvertParameters(((AnonymousMethodExpression)expression).Parameters));
			liteExpr.IsAsynchronous = ((AnonymousMethodExpression)expression).IsAsynchronous;
			ConvertElementNodes(liteExpr, expression, ((BaseElement)expression).Nodes);
			// The declared result type is converted only when present and kept only if it converts
			// to a LiteTypeReferenceExpression.
			if (((LambdaFunctionExpression)expression).Type != null)
				liteExpr.Type = Convert(((LambdaFunctionExpression)expression).Type) as LiteTypeReferenceExpression;
			return liteExpr;
		}
		public IArgumentDirectionExpression Convert(ArgumentDirectionExpression expression)
		{
			if (expression == null)
				return null;
			LiteExpression uderlyingExpression = ConvertExpression(((ArgumentDirectionExpression)expression).Expression);
			// The direction kind is copied unchanged alongside the converted argument.
			LiteArgumentDirectionExpression liteExpr = new LiteArgumentDirectionExpression(((ArgumentDirectionExpression)expression).Direction, uderlyingExpression);
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			return liteExpr;
		}
		public IArrayCreateExpression Convert(ArrayCreateExpression expression)
		{
			if (expression == null)
				return null;
			// The element type and initializer are kept only if they convert to the expected Lite
			// types; otherwise each slot is null.
			LiteTypeReferenceExpression liteBaseType = ConvertExpression(((ArrayCreateExpression)expression).BaseType) as LiteTypeReferenceExpression;
			LiteArrayInitializerExpression liteInitializer = ConvertExpression(((ArrayCreateExpression)expression).Initializer) as LiteArrayInitializerExpression;
			LiteArrayCreateExpression liteCreateExpression = new LiteArrayCreateExpression(liteBaseType, liteInitializer);
			ConvertLocation(liteCreateExpression, expression);
			ConvertFakeFlag(liteCreateExpression, expression);
			// Dimension expressions are converted and added in order, and a dimension whose
			// conversion returns null is still added, so the dimension count matches the source.
			if (((ArrayCreateExpression)expression).Dimensions != null)
			{
				int count = ((ArrayCreateExpression)expression).Dimensions.Count;
				for (int i = 0; i < count; i++)
				{
					LiteExpression liteDimension = ConvertExpression(((ArrayCreateExpression)expression).Dimensions[i]);
					liteCreateExpression.AddDimension(liteDimension);
				}
			}
			return liteCreateExpression;
		}
		public IArrayInitializerExpression Convert(ArrayInitializerExpression expression)
		{
			if (expression == null)
				return null;
			LiteArrayInitializerExpression liteExpr = new LiteArrayInitializerExpression();
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			// Each initializer is added in order, including null conversion results, so positions
			// match the source list.
			if (((ArrayInitializerExpression)expression).Initializers != null)
			{
				int count = ((ArrayInitializerExpression)expression).Initializers.Count;
				for (int i = 0; i < count; i++)
				{
					LiteExpression initializer = ConvertExpression(((ArrayInitializerExpression)expression).Initializers[i]);
					liteExpr.AddInitializer(initializer);
				}
			}
			return liteExpr;
		}
		public IObjectInitializerExpression Convert(ObjectCollectionInitializer expression)
		{
			if (expression == null)
				return null;
			LiteObjectCollectionInitializer liteExpr = new LiteObjectCollectionInitializer();
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			// Initializers are read through the ObjectInitializerExpression cast and added in
			// order, keeping null results.
			if (((ObjectInitializerExpression)expression).Initializers != null)
			{
				int count = ((ObjectInitializerExpression)expression).Initializers.Count;
				for (int i = 0; i < count; i++)
				{
					LiteExpression initializer = ConvertExpression(((ObjectInitializerExpression)expression).Initializers[i]);
					liteExpr.AddInitializer(initializer);
				}
			}
			return liteExpr;
		}
		public IAssignmentExpression Convert(AssignmentExpression expression)
		{
			if (expression == null)
				return null;
			// The sides come from the BinaryOperatorExpression base; the operator kind is copied
			// from the assignment itself.
			LiteExpression leftSideExpression = ConvertExpression(((BinaryOperatorExpression)expression).LeftSide);
			AssignmentOperatorType asgnType = ((AssignmentExpression)expression).AssignmentOperator;
			LiteExpression rightSideExpression = ConvertExpression(((BinaryOperatorExpression)expression).RightSide);
			LiteAssignmentExpression liteExpr = new LiteAssignmentExpression(leftSideExpression, asgnType, rightSideExpression);
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			return liteExpr;
		}
		public IAttributeVariableInitializer Convert(AttributeVariableInitializer expression)
		{
			if (expression == null)
				return null;
			LiteExpression leftSideExpression = ConvertExpression(((BinaryOperatorExpression)expression).LeftSide);
			LiteExpression rightSideExpression = ConvertExpression(((BinaryOperatorExpression)expression).RightSide);
			LiteAttributeVariableInitializer liteExpr = new LiteAttributeVariableInitializer(leftSideExpression, rightSideExpression);
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			return liteExpr;
		}
		public IBaseReferenceExpression Convert(BaseReferenceExpression expression)
		{
			if (expression == null)
				return null;
			// The element name is copied into the base and this reference nodes, so the keyword
			// text is kept.
			LiteBaseReferenceExpression liteExpr = new LiteBaseReferenceExpression(((BaseElement)expression).Name);
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			return liteExpr;
		}
		public IThisReferenceExpression Convert(ThisReferenceExpression expression)
		{
			if (expression == null)
				return null;
			LiteThisReferenceExpression liteExpr = new LiteThisReferenceExpression(((BaseElement)expression).Name);
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			return liteExpr;
		}
		public IMyClassExpression Convert(MyClassExpression expression)
		{
			if (expression == null)
				return null;
			LiteMyClassExpression liteExpr = new LiteMyClassExpression();
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			return liteExpr;
		}
		public IEqualsExpression Convert(EqualsExpression expression)
		{
			if (expression == null)
				return null;
			// Both operands come from the BinaryOperatorExpression base; no operator kind is
			// stored because the Lite type is already specific to equality.
			LiteExpression leftSide = ConvertExpression(((BinaryOperatorExpression)expression).LeftSide);
			LiteExpression rightSide = ConvertExpression(((BinaryOperatorExpression)expression).RightSide);
			LiteEqualsExpression liteExpr = new LiteEqualsExpression(leftSide, rightSide);
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			return liteExpr;
		}
		/// <summary>
		/// Rebuilds the tree iteratively: it walks down each left spine creating nodes, converts
		/// non-operator operands at once, and pushes right operands that are themselves binary
		/// operators on a stack to be built later.
		/// </summary>
		public IBinaryOperatorExpression Convert(BinaryOperatorExpression expression)
		{
			if (expression == null)
				return null;
			// The stack holds right operands still to be built; because it is last in first out,
			// the top entry always belongs to the deepest node built so far that still lacks a
			// right side.
			System.Collections.Generic.Stack<BinaryOperatorExpression> stack = new Stack<BinaryOperatorExpression>();
			BinaryOperatorExpression currentExpr = expression;
			LiteBinaryOperatorExpression currentLite = null;
			while (currentExpr != null || stack.Count != 0)
			{
				// fromStack records whether the next node created is a right operand popped from
				// the stack (attach as RightSide) or the next step down a left spine (attach as
				// LeftSide).
				bool fromStack = false;
				if (stack.Count > 0)
				{
					currentExpr = stack.Pop();
					fromStack = true;
					// Climbs Parent links until it finds the nearest node whose right side is
					// still empty, which is the node the popped operand belongs to; example for
					// (a+b)*(c-d): after a+b is finished, the climb leaves the + node, whose right
					// is b, and stops at * whose right is empty.
					while (currentLite != null && currentLite.RightSide != null)
						currentLite = currentLite.Parent as LiteBinaryOperatorExpression;
				}
				while (currentExpr != null)
				{
					LiteBinaryOperatorExpression newLite = CreateBinaryOperatorExpression(currentExpr);
					if (currentLite != null)
					{
						if (fromStack)
							currentLite.RightSide = newLite;
						else
							currentLite.LeftSide = newLite;
					}
					currentLite = newLite;
					Expression currentRight = currentExpr.RightSide;
					Expression currentLeft = currentExpr.LeftSide;
					// A binary right operand is deferred on the stack and its slot stays null
					// until it is popped; any other right operand is converted immediately.
					if (currentRight.ElementType == LanguageElementType.BinaryOperator)
						stack.Push(currentRight as BinaryOperatorExpression);
					else
						currentLite.RightSide = ConvertExpression(currentRight);
					// A non-operator left operand ends this spine; a binary one becomes the next
					// node and is attached as the left side of the current node.
					if (currentLeft.ElementType != LanguageElementType.BinaryOperator)
					{
						currentLite.LeftSide = ConvertExpression(currentLeft);
						currentExpr = null;
					}
					else
					{
						currentExpr = currentLeft as BinaryOperatorExpression;
						fromStack = false;
					}
				}
			}
			LiteBinaryOperatorExpression result = null;
			// The loop above ends on the last node built, which may be deep in the tree, so Parent
			// links are followed up to the top; for (a+b)*(c-d) this climbs from the - node to the
			// * node, which is returned.
			while (currentLite != null)
			{
				result = currentLite;
				currentLite = currentLite.Parent as LiteBinaryOperatorExpression;
			}
			return result;
		}
		/// <summary>
		/// Creates one Lite operator node with its operator kind, range, fake flag and statement
		/// flag but without operands; Convert(BinaryOperatorExpression) fills in both sides.
		/// </summary>
		private LiteBinaryOperatorExpression CreateBinaryOperatorExpression(BinaryOperatorExpression expression)
		{
			LiteBinaryOperatorExpression liteExpr = new LiteBinaryOperatorExpression();
			BinaryOperatorType type = expression.BinaryOperator;
			// The whole range of the source expression is stored as the first name range of the
			// Lite node.
			liteExpr.SetFirstNameRange(((LanguageElement)expression).Range);
			liteExpr.BinaryOperator = type;
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			liteExpr.IsStatement = ((Expression)expression).IsStatement;
			return liteExpr;
		}
		public ICheckedExpression Convert(CheckedExpression expression)
		{
			if (expression == null)
				return null;
			// Checked and unchecked expressions only wrap their converted operand, keeping the
			// context marker as the node type.
			LiteExpression exp = ConvertExpression(expression.Expression);
			LiteCheckedExpression liteExpr = new LiteCheckedExpression(exp);
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			return liteExpr;
		}
		public IUncheckedExpression Convert(UncheckedExpression expression)
		{
			if (expression == null)
				return null;
			LiteExpression exp = ConvertExpression(expression.Expression);
			LiteUncheckedExpression liteExpr = new LiteUncheckedExpression(exp);
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			return liteExpr;
		}
		public IConditionalExpression Convert(ConditionalExpression expression)
		{
			if (expression == null)
				return null;
			// The condition and both branches are converted in order and passed to the
			// constructor.
			LiteExpression condition = ConvertExpression(expression.Condition);
			LiteExpression trueExpression = ConvertExpression(expression.TrueExpression);
			LiteExpression falseExpression = ConvertExpression(expression.FalseExpression);
			LiteConditionalExpression liteExpr = new LiteConditionalExpression(condition, trueExpression, falseExpression);
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			return liteExpr;
		}
		public IConditionalExpression Convert(IfOperatorExpression expression)
		{
			if (expression == null)
				return null;
			// Condition and FalseExpression are read through the ConditionalExpression base and
			// given to the two-argument LiteIfOperatorExpression constructor.
			LiteExpression condition = ConvertExpression(((ConditionalExpression)expression).Condition);
			LiteExpression falseExpression = ConvertExpression(((ConditionalExpression)expression).FalseExpression);
			LiteIfOperatorExpression liteExpr = new LiteIfOperatorExpression(condition, falseExpression);
			ConvertLocation(liteExpr, expression);
			ConvertFakeFlag(liteExpr, expression);
			return liteExpr;
		}
		public IConditionalTypeCast Convert(ConditionalTypeCast expression)
		{
			if (expression == null)
				return null;
			// The cast operands come from the BinaryOperatorExpression base, and IsIfOperator is
			// copied to record which operator form the source used.
			LiteExpression leftSide = ConvertExpression(((BinaryOperatorExpression)expression).LeftSide);
			LiteExpression rightSide = ConvertExpression(((BinaryOperatorExpression)expression).RightSide);
			LiteConditionalTypeCast literalCast = new LiteConditionalTypeCast(leftSide, rightSide);
			literalCast.IsIfOperator = ((ConditionalTypeCast)expression).IsIfOperator;
			ConvertLocation(literalCast, expression);
			ConvertFakeFlag(literalCast, expression);
			return literalCast;
		}
	}
}
