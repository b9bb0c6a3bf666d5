using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization {
	/// <summary>
	/// Helpers the normalization rules share: tree edits on the cloned element being normalized
	/// (replace, remove, move, swap, rename), the variables of a scope, the logical range of an
	/// element, and the rewriting of conditions (simplify, invert).
	/// </summary>
	public static class NormalizationUtils {
		#region Collections
		public static List<T> ConvertToList<T>(IEnumerable<T> collection) {
			return collection == null ? new List<T>() : new List<T>(collection);
		}
		/// <summary>The items of the collection that are of type T, in order.</summary>
		public static List<T> ConvertToList<T>(IEnumerable collection) {
			List<T> result = new List<T>();
			if (collection == null)
				return result;
			foreach (object item in collection)
				if (item is T)
					result.Add((T)item);
			return result;
		}
		public static IEnumerable<T> ConvertTo<T>(IEnumerable collection) {
			if (collection == null)
				yield break;
			foreach (object item in collection)
				if (item is T)
					yield return (T)item;
		}
		public static T FirstOrDefault<T>(IEnumerable<T> collection) {
			if (collection != null)
				foreach (T item in collection)
					return item;
			return default(T);
		}
		/// <summary>Puts newItem wherever oldItem stands in the list.</summary>
		public static void Replace<T>(IList<T> list, T oldItem, T newItem) {
			if (list == null)
				return;
			EqualityComparer<T> comparer = EqualityComparer<T>.Default;
			for (int i = 0; i < list.Count; i++)
				if (comparer.Equals(list[i], oldItem))
					list[i] = newItem;
		}
		#endregion

		#region Elements
		/// <summary>A LanguageElement built from the element (a rule's clone of a lite element), to be put into a tree the rule builds.</summary>
		public static LanguageElement ConvertToLanguageElement(IElement element) {
			if (element == null)
				return null;
			return element as LanguageElement ?? LanguageElementConverter.ConvertElement(element);
		}
		/// <summary>
		/// Brings an element built by a rule to the model of the element it stands for: a
		/// replacement for a LanguageElement is a LanguageElement too, one for a lite element is lite.
		/// </summary>
		public static IElement ReduceToCommonType(IElement original, IElement created) {
			if (created == null || original == null)
				return created;
			if (!(original is LanguageElement))
				return LiteModelUtils.ReduceToCommonType(created);
			if (created is LanguageElement)
				return created;
			return created.ToLanguageElement();
		}
		/// <summary>
		/// The range an element stands for: its own range, or, for an element a rule built without
		/// a range, the range of its nearest ancestor that has one.
		/// </summary>
		public static SourceRange GetLogicalRange(IElement element) {
			while (element != null) {
				LanguageElement languageElement = element as LanguageElement;
				SourceRange range = languageElement != null ? languageElement.Range : (SourceRange)element.FirstRange;
				if (!range.IsEmpty)
					return range;
				element = element.Parent;
			}
			return SourceRange.Empty;
		}
		/// <summary>Gives the target the range and name range of the element it replaces.</summary>
		public static void SetRanges(LanguageElement target, IElement source) {
			if (target == null || source == null)
				return;
			target.SetRange(GetLogicalRange(source));
			LanguageElement sourceElement = source as LanguageElement;
			target.SetNameRange(sourceElement != null ? sourceElement.NameRange : (SourceRange)source.FirstNameRange);
		}
		public static void SetName(IElement element, string name) {
			IElementModifier modifier = element as IElementModifier;
			if (modifier != null)
				modifier.SetName(name);
		}
		/// <summary>True for a variable its parent holds as a detail: a parameter, the variable of a foreach, catch, using or for header.</summary>
		public static bool IsDetailDeclaration(IBaseVariable variable) {
			LanguageElement element = variable as LanguageElement;
			return element != null && element.IsDetailNode;
		}
		/// <summary>The nearest element that holds all the given elements.</summary>
		public static IElement GetCommonParent(IList<IElement> elements) {
			if (elements == null || elements.Count == 0 || elements[0] == null)
				return null;
			for (IElement candidate = elements[0].Parent; candidate != null; candidate = candidate.Parent) {
				bool holdsAll = true;
				for (int i = 1; i < elements.Count && holdsAll; i++)
					holdsAll = IsAncestor(candidate, elements[i]);
				if (holdsAll)
					return candidate;
			}
			return null;
		}
		static bool IsAncestor(IElement ancestor, IElement element) {
			for (IElement parent = element == null ? null : element.Parent; parent != null; parent = parent.Parent)
				if (parent == ancestor)
					return true;
			return false;
		}
		#endregion

		#region Tree edits
		public static void ReplaceChildElement(IElement oldElement, IElement newElement) {
			if (oldElement == null || oldElement == newElement)
				return;
			LanguageElement oldLanguageElement = oldElement as LanguageElement;
			if (oldLanguageElement != null && (newElement == null || newElement is LanguageElement)) {
				LanguageElement.ReplaceChildElement(oldLanguageElement, newElement as LanguageElement);
				return;
			}
			IElementModifier parent = oldElement.Parent as IElementModifier;
			if (parent == null)
				return;
			parent.ReplaceChild(oldElement, newElement);
			IElementModifier child = newElement as IElementModifier;
			if (child != null)
				child.SetParent(oldElement.Parent);
		}
		public static void RemoveChildElement(IElement element) {
			ReplaceChildElement(element, null);
		}
		/// <summary>Takes the statement out of its place and puts it just before the target, in the target's parent.</summary>
		public static void MoveStatementBefore(IElement statement, IElement target) {
			LanguageElement element = statement as LanguageElement;
			LanguageElement targetElement = target as LanguageElement;
			if (element == null || targetElement == null || element == targetElement)
				return;
			LanguageElement parent = targetElement.Parent;
			if (parent == null)
				return;
			LanguageElement.RemoveChildElement(element);
			int index = parent.Nodes.IndexOf(targetElement);
			if (index >= 0)
				parent.InsertNode(index, element);
			else
				parent.InsertDetailNode(parent.DetailNodes.IndexOf(targetElement), element);
		}
		/// <summary>Exchanges the child nodes (the bodies) of two elements; detail nodes stay.</summary>
		public static void SwapElementNodes(IElement first, IElement second) {
			LanguageElement firstElement = first as LanguageElement;
			LanguageElement secondElement = second as LanguageElement;
			if (firstElement == null || secondElement == null || firstElement == secondElement)
				return;
			NodeList firstNodes = new NodeList();
			firstNodes.AddRange(firstElement.Nodes);
			NodeList secondNodes = new NodeList();
			secondNodes.AddRange(secondElement.Nodes);
			firstElement.RemoveAllNodes();
			secondElement.RemoveAllNodes();
			firstElement.AddNodes(secondNodes);
			secondElement.AddNodes(firstNodes);
		}
		#endregion

		#region Variables
		/// <summary>The parameters of the scope, then the locals and parameters declared inside it, in source order.</summary>
		public static IEnumerable<IBaseVariable> GetParamsAndLocals(IElement scope) {
			List<IBaseVariable> result = new List<IBaseVariable>();
			if (scope == null)
				return result;
			IWithParameters withParameters = scope as IWithParameters;
			if (withParameters != null && withParameters.Parameters != null)
				foreach (object parameter in withParameters.Parameters)
					if (parameter is IBaseVariable)
						result.Add((IBaseVariable)parameter);
			CollectVariables(scope, result);
			return result;
		}
		static void CollectVariables(IElement element, List<IBaseVariable> result) {
			foreach (IElement child in GetChildren(element)) {
				if (child == null || child is ITypeElement)
					continue;
				IBaseVariable variable = child as IBaseVariable;
				if (variable != null && (variable.IsLocal || variable.IsParameter) && !result.Contains(variable))
					result.Add(variable);
				CollectVariables(child, result);
			}
		}
		static IEnumerable GetChildren(IElement element) {
			LanguageElement languageElement = element as LanguageElement;
			if (languageElement == null)
				return element.Children ?? (IEnumerable)new IElement[0];
			ArrayList children = new ArrayList(languageElement.DetailNodes);
			children.AddRange(languageElement.Nodes);
			return children;
		}
		public static List<IParameterElement> GetParametersList(VariablesCache cache) {
			return ConvertToList<IParameterElement>(cache);
		}
		public static List<IBaseVariable> GetParametersAsVariablesList(VariablesCache cache) {
			List<IBaseVariable> result = new List<IBaseVariable>();
			if (cache != null)
				foreach (IBaseVariable variable in cache)
					if (variable != null && variable.IsParameter)
						result.Add(variable);
			return result;
		}
		#endregion

		#region Expressions
		/// <summary>True for an expression built of literals, variable reads, indexing and operators alone: it calls and assigns nothing.</summary>
		public static bool ContainsOnlyPrimitives(IExpression expression) {
			if (expression is IPrimitiveExpression || expression is IThisReferenceExpression)
				return true;
			IElementReferenceExpression reference = expression as IElementReferenceExpression;
			if (reference != null)
				return reference.Source == null || ContainsOnlyPrimitives(reference.Source);
			IIndexerExpression indexer = expression as IIndexerExpression;
			if (indexer != null && ContainsOnlyPrimitives(indexer.Source)) {
				foreach (IExpression argument in indexer.Arguments)
					if (!ContainsOnlyPrimitives(argument))
						return false;
				return true;
			}
			IParenthesizedExpression parenthesized = expression as IParenthesizedExpression;
			if (parenthesized != null)
				return ContainsOnlyPrimitives(parenthesized.Expression);
			IUnaryOperatorExpression unary = expression as IUnaryOperatorExpression;
			if (unary != null)
				return unary.UnaryOperator != UnaryOperatorType.Increment && unary.UnaryOperator != UnaryOperatorType.Decrement
					&& ContainsOnlyPrimitives(unary.Expression);
			IBinaryOperatorExpression binary = expression as IBinaryOperatorExpression;
			if (binary != null && !(binary is IAssignmentExpression))
				return ContainsOnlyPrimitives(binary.LeftSide) && ContainsOnlyPrimitives(binary.RightSide);
			return false;
		}
		public static bool IsLogicalInversion(IExpression expression) {
			while (expression is IParenthesizedExpression)
				expression = ((IParenthesizedExpression)expression).Expression;
			return expression is ILogicalInversionExpression;
		}
		/// <summary>
		/// The expression without redundant parentheses and double negations, with a negated
		/// comparison turned into the opposite comparison. Returns the expression itself where
		/// nothing is to simplify.
		/// </summary>
		public static IExpression SimplifyExpression(IExpression expression, SourceTreeNormalizer normalizer) {
			IParenthesizedExpression parenthesized = expression as IParenthesizedExpression;
			if (parenthesized != null && parenthesized.Expression != null)
				return SimplifyExpression(parenthesized.Expression, normalizer);
			ILogicalInversionExpression inversion = expression as ILogicalInversionExpression;
			if (inversion != null && inversion.Expression != null) {
				IExpression operand = Unwrap(inversion.Expression);
				if (operand is ILogicalInversionExpression || operand is IRelationalOperationExpression)
					return InvertExpression(operand, normalizer);
			}
			return expression;
		}
		public static IExpression SimplifyAndInvertExpression(IExpression expression, SourceTreeNormalizer normalizer) {
			if (expression == null)
				return null;
			return SimplifyExpression(InvertExpression(expression, normalizer), normalizer);
		}
		/// <summary>The negation of the expression: the operand of a negation, the opposite comparison, or a new negation.</summary>
		public static IExpression InvertExpression(IExpression expression, SourceTreeNormalizer normalizer) {
			IExpression operand = Unwrap(expression);
			ILogicalInversionExpression inversion = operand as ILogicalInversionExpression;
			if (inversion != null)
				return inversion.Expression;
			IRelationalOperationExpression relation = operand as IRelationalOperationExpression;
			if (relation != null) {
				RelationalOperator opposite = GetOppositeOperator(relation.RelationalOperator);
				Expression left = CloneExpression(relation.LeftSide, normalizer);
				Expression right = CloneExpression(relation.RightSide, normalizer);
				if (opposite != RelationalOperator.None && left != null && right != null)
					return CopyRanges(new RelationalOperation(left, opposite, right), relation);
			}
			Expression clone = CloneExpression(expression, normalizer);
			if (clone == null)
				return null;
			if (clone is IBinaryOperatorExpression || clone is IConditionalExpression)
				clone = CopyRanges(new ParenthesizedExpression(clone), expression);
			return CopyRanges(new LogicalInversion(clone), expression);
		}
		static IExpression Unwrap(IExpression expression) {
			while (expression is IParenthesizedExpression && ((IParenthesizedExpression)expression).Expression != null)
				expression = ((IParenthesizedExpression)expression).Expression;
			return expression;
		}
		static Expression CloneExpression(IExpression expression, SourceTreeNormalizer normalizer) {
			if (expression == null)
				return null;
			IElement clone = normalizer != null ? normalizer.CloneElement(expression) : expression.Clone();
			return ConvertToLanguageElement(clone) as Expression;
		}
		static Expression CopyRanges(Expression created, IElement source) {
			created.SetRange(GetLogicalRange(source));
			return created;
		}
		internal static RelationalOperator GetOppositeOperator(RelationalOperator op) {
			switch (op) {
				case RelationalOperator.Equality: return RelationalOperator.Inequality;
				case RelationalOperator.Inequality: return RelationalOperator.Equality;
				case RelationalOperator.ValueEquality: return RelationalOperator.ValueInequality;
				case RelationalOperator.ValueInequality: return RelationalOperator.ValueEquality;
				case RelationalOperator.IdentityEquality: return RelationalOperator.IdentityInequality;
				case RelationalOperator.IdentityInequality: return RelationalOperator.IdentityEquality;
				case RelationalOperator.LessThan: return RelationalOperator.GreaterOrEqual;
				case RelationalOperator.GreaterOrEqual: return RelationalOperator.LessThan;
				case RelationalOperator.GreaterThan: return RelationalOperator.LessOrEqual;
				case RelationalOperator.LessOrEqual: return RelationalOperator.GreaterThan;
			}
			return RelationalOperator.None;
		}
		#endregion
	}
}
