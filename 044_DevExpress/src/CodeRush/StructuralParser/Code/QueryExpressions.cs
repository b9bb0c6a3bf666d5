using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Whether a range variable is the first of its from clause, or one of the others that follow it.</summary>
	public enum InExpressionType
	{
		Main,
		Additional
	}

	/// <summary>The direction of an ordering in an orderby clause.</summary>
	public enum OrderingType
	{
		Ascending,
		Descending
	}

	/// <summary>A range variable of a query (the x of from x in xs, of let x = ..., of into x).</summary>
	[Serializable]
	public class QueryIdent : InitializedVariable, IQueryIdent
	{
		public QueryIdent()
		{
		}
		public QueryIdent(string name)
			: base(name)
		{
		}
		public QueryIdent(string type, string name, Expression expression)
			: base(type, name, expression)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.QueryIdent; } }

		/// <summary>The source the variable walks (the xs of from x in xs), or null where it walks none (let, into).</summary>
		public Expression IterationExpression
		{
			get
			{
				InExpression inExpression = Parent as InExpression;
				return inExpression != null && inExpression.QueryIdent == this ? inExpression.Expression : null;
			}
		}

		IExpression IVariableDeclarationStatement.Expression { get { return Expression; } }
		bool IVariableDeclarationStatement.IsConst { get { return false; } }
		IExpression IVariableDeclarationStatement.NameQualifier { get { return NameQualifier; } }
		bool IVariableDeclarationStatement.IsObjectCreationInit { get { return false; } }
		bool IVariableDeclarationStatement.IsFixedSizeBuffer { get { return false; } }
		bool IVariableDeclarationStatement.HasIterationExpression { get { return IterationExpression != null; } }
		IExpression IVariableDeclarationStatement.IterationExpression { get { return IterationExpression; } }
		ICollection IHasArrayNameModifier.Modifiers { get { return new LanguageElementCollection(); } }
		IEnumerable<IElement> IStatement.GetBlockChildren() { yield break; }
	}

	/// <summary>
	/// A query (from ... select ...): its clauses are its detail nodes, in order. A query that has
	/// been rewritten into method calls keeps the rewritten expression as its translation.
	/// </summary>
	[Serializable]
	public class QueryExpression : Expression, IQueryExpression
	{
		Expression _Translation;
		bool _IsTranslation;

		public override LanguageElementType ElementType { get { return LanguageElementType.QueryExpression; } }

		/// <summary>The method-call form of the query, or null before it is translated.</summary>
		public Expression Translation
		{
			get { return _Translation; }
			set { _Translation = value; }
		}
		public bool IsTranslation
		{
			get { return _IsTranslation; }
			set { _IsTranslation = value; }
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			QueryExpression query = source as QueryExpression;
			if (query == null)
				return;
			_Translation = query._Translation == null ? null : query._Translation.Clone(options) as Expression;
			_IsTranslation = query._IsTranslation;
		}

		IExpression IQueryExpression.Translation { get { return _Translation; } }
	}

	/// <summary>
	/// A clause of a query. Its parts are kept in lists of its own, in the order the clause
	/// writes them; each list may hold expressions or range variables.
	/// </summary>
	[Serializable]
	public abstract class QueryExpressionBase : Expression, IQueryExpressionBase
	{
		protected QueryExpressionBase()
		{
		}

		/// <summary>Adds the items to a list of parts (null items are passed over).</summary>
		protected void AddParts(List<LanguageElement> list, IEnumerable items)
		{
			if (items == null)
				return;
			foreach (object item in items)
			{
				LanguageElement element = item as LanguageElement;
				if (element != null)
					list.Add(element);
			}
			UpdateOwnedParts();
		}
		protected static IElementCollection ToElements(List<LanguageElement> list)
		{
			return new IElementCollection(list);
		}
		protected static ExpressionCollection ToExpressions(List<LanguageElement> list)
		{
			ExpressionCollection result = new ExpressionCollection();
			foreach (LanguageElement element in list)
				result.AddWithoutNotify(element as Expression);
			return result;
		}
		protected static void ReplaceInList(List<LanguageElement> list, LanguageElement oldElement, LanguageElement newElement)
		{
			int index = list.IndexOf(oldElement);
			if (index < 0)
				return;
			if (newElement == null)
				list.RemoveAt(index);
			else
				list[index] = newElement;
		}
		protected List<LanguageElement> CloneList(QueryExpressionBase source, List<LanguageElement> list)
		{
			List<LanguageElement> result = new List<LanguageElement>();
			if (list != null)
				foreach (LanguageElement element in list)
					result.Add(GetClonedNode(source, element));
			return result;
		}
	}

	/// <summary>x in source, of a from, join or aggregate clause: the range variable, then the source.</summary>
	[Serializable]
	public class InExpression : QueryExpressionBase, IInExpression
	{
		QueryIdent _QueryIdent;
		Expression _Expression;

		public InExpression()
		{
		}
		public InExpression(QueryIdent queryIdent, Expression expression)
		{
			QueryIdent = queryIdent;
			Expression = expression;
		}

		/// <summary>Main for the first range variable of its from clause (from x in xs), Additional for those after it (, y in ys).</summary>
		public InExpressionType InExpressionType
		{
			get
			{
				FromExpression from = Parent as FromExpression;
				if (from == null)
					return InExpressionType.Main;
				ExpressionCollection inExpressions = from.InExpressions;
				return inExpressions.Count == 0 || inExpressions[0] == this ? InExpressionType.Main : InExpressionType.Additional;
			}
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.InExpression; } }

		public QueryIdent QueryIdent
		{
			get { return _QueryIdent; }
			set { SetOwnedPart(ref _QueryIdent, value); }
		}
		/// <summary>The walked source.</summary>
		public Expression Expression
		{
			get { return _Expression; }
			set { SetOwnedPart(ref _Expression, value); }
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.Add(_QueryIdent);
			parts.Add(_Expression);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			if (_QueryIdent == oldElement)
				_QueryIdent = newElement as QueryIdent;
			else if (_Expression == oldElement)
				_Expression = newElement as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			InExpression inExpression = source as InExpression;
			if (inExpression == null)
				return;
			_QueryIdent = GetClonedNode(inExpression, inExpression._QueryIdent) as QueryIdent;
			_Expression = GetClonedNode(inExpression, inExpression._Expression) as Expression;
		}

		IQueryIdent IInExpression.QueryIdent { get { return _QueryIdent; } }
		IExpression IInExpression.Expression { get { return _Expression; } }
	}

	/// <summary>from x in xs, y in ys: the in-expressions.</summary>
	[Serializable]
	public class FromExpression : QueryExpressionBase, IFromExpression
	{
		List<LanguageElement> _InExpressions = new List<LanguageElement>();

		public override LanguageElementType ElementType { get { return LanguageElementType.FromExpression; } }

		public ExpressionCollection InExpressions { get { return ToExpressions(_InExpressions); } }
		public void AddInExpression(InExpression inExpression)
		{
			AddParts(_InExpressions, new object[] { inExpression });
		}
		public void AddInExpressions(IEnumerable inExpressions)
		{
			AddParts(_InExpressions, inExpressions);
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.AddRange(_InExpressions);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			ReplaceInList(_InExpressions, oldElement, newElement);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			FromExpression from = source as FromExpression;
			_InExpressions = CloneList(from, from == null ? null : from._InExpressions);
		}

		IExpressionCollection IFromExpression.InExpressions { get { return InExpressions; } }
	}

	/// <summary>Aggregate x in xs [operators] Into targets (Visual Basic).</summary>
	[Serializable]
	public class AggregateExpression : FromExpression, IAggregateExpression
	{
		List<LanguageElement> _QueryOperators = new List<LanguageElement>();
		List<LanguageElement> _IntoElements = new List<LanguageElement>();

		public override LanguageElementType ElementType { get { return LanguageElementType.AggregateExpression; } }

		public ExpressionCollection QueryOperators { get { return ToExpressions(_QueryOperators); } }
		public void AddQueryOperators(IEnumerable operators)
		{
			AddParts(_QueryOperators, operators);
		}
		public LanguageElementCollection IntoElements { get { return new LanguageElementCollection(_IntoElements); } }
		public void AddIntoElements(IEnumerable elements)
		{
			AddParts(_IntoElements, elements);
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			base.GetOwnedParts(parts);
			parts.AddRange(_QueryOperators);
			parts.AddRange(_IntoElements);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			ReplaceInList(_QueryOperators, oldElement, newElement);
			ReplaceInList(_IntoElements, oldElement, newElement);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			AggregateExpression aggregate = source as AggregateExpression;
			_QueryOperators = CloneList(aggregate, aggregate == null ? null : aggregate._QueryOperators);
			_IntoElements = CloneList(aggregate, aggregate == null ? null : aggregate._IntoElements);
		}

		IExpressionCollection IAggregateExpression.QueryOperators { get { return QueryOperators; } }
		IElementCollection IAggregateExpression.IntoElements { get { return ToElements(_IntoElements); } }
	}

	/// <summary>let x = value, y = value: the declared range variables.</summary>
	[Serializable]
	public class LetExpression : QueryExpressionBase, ILetExpression
	{
		List<LanguageElement> _Declarations = new List<LanguageElement>();

		public override LanguageElementType ElementType { get { return LanguageElementType.LetExpression; } }

		public LanguageElementCollection Declarations { get { return new LanguageElementCollection(_Declarations); } }
		public void AddDeclaration(QueryIdent declaration)
		{
			AddParts(_Declarations, new object[] { declaration });
		}
		public void AddDeclarations(IEnumerable declarations)
		{
			AddParts(_Declarations, declarations);
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.AddRange(_Declarations);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			ReplaceInList(_Declarations, oldElement, newElement);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			LetExpression let = source as LetExpression;
			_Declarations = CloneList(let, let == null ? null : let._Declarations);
		}

		IElementCollection ILetExpression.Declarations { get { return ToElements(_Declarations); } }
	}

	/// <summary>A clause built on one expression or range variable (where condition, into x, ordering).</summary>
	[Serializable]
	public abstract class SinglePartQueryExpression : QueryExpressionBase
	{
		LanguageElement _Part;

		protected LanguageElement Part
		{
			get { return _Part; }
			set { SetOwnedPart(ref _Part, value); }
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.Add(_Part);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			if (_Part == oldElement)
				_Part = newElement;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			SinglePartQueryExpression query = source as SinglePartQueryExpression;
			if (query != null)
				_Part = GetClonedNode(query, query._Part);
		}
	}

	/// <summary>where condition.</summary>
	[Serializable]
	public class WhereExpression : SinglePartQueryExpression, IWhereExpression
	{
		public WhereExpression()
		{
		}
		public WhereExpression(Expression whereClause)
		{
			WhereClause = whereClause;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.WhereExpression; } }

		public Expression WhereClause
		{
			get { return Part as Expression; }
			set { Part = value; }
		}

		IExpression IWhereExpression.WhereClause { get { return WhereClause; } }
	}

	/// <summary>into x, continuing a query.</summary>
	[Serializable]
	public class IntoExpression : SinglePartQueryExpression, IIntoExpression
	{
		public IntoExpression()
		{
		}
		public IntoExpression(QueryIdent intoTarget)
		{
			IntoTarget = intoTarget;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.IntoExpression; } }

		public QueryIdent IntoTarget
		{
			get { return Part as QueryIdent; }
			set { Part = value; }
		}

		IQueryIdent IIntoExpression.IntoTarget { get { return IntoTarget; } }
	}

	/// <summary>One key of an orderby clause, with its direction.</summary>
	[Serializable]
	public class OrderingExpression : SinglePartQueryExpression, IOrderingExpression
	{
		OrderingType _Order;

		public OrderingExpression()
		{
		}
		public OrderingExpression(OrderingType order, Expression ordering)
		{
			_Order = order;
			Ordering = ordering;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.OrderingExpression; } }

		public OrderingType Order
		{
			get { return _Order; }
			set { _Order = value; }
		}
		/// <summary>The key that is ordered by.</summary>
		public Expression Ordering
		{
			get { return Part as Expression; }
			set { Part = value; }
		}

		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			return _Order == ((OrderingExpression)other)._Order;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			OrderingExpression ordering = source as OrderingExpression;
			if (ordering != null)
				_Order = ordering._Order;
		}

		IExpression IOrderingExpression.Ordering { get { return Ordering; } }
	}

	/// <summary>orderby a, b descending: the orderings.</summary>
	[Serializable]
	public class OrderByExpression : QueryExpressionBase, IOrderByExpression
	{
		List<LanguageElement> _Orderings = new List<LanguageElement>();

		public override LanguageElementType ElementType { get { return LanguageElementType.OrderByExpression; } }

		public ExpressionCollection Orderings { get { return ToExpressions(_Orderings); } }
		public void AddOrderings(IEnumerable orderings)
		{
			AddParts(_Orderings, orderings);
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.AddRange(_Orderings);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			ReplaceInList(_Orderings, oldElement, newElement);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			OrderByExpression orderBy = source as OrderByExpression;
			_Orderings = CloneList(orderBy, orderBy == null ? null : orderBy._Orderings);
		}

		IExpressionCollection IOrderByExpression.Orderings { get { return Orderings; } }
	}

	/// <summary>select value (or, in Visual Basic, Select a, b = c): the returned elements.</summary>
	[Serializable]
	public class SelectExpression : QueryExpressionBase, ISelectExpression
	{
		List<LanguageElement> _ReturnedElements = new List<LanguageElement>();

		public override LanguageElementType ElementType { get { return LanguageElementType.SelectExpression; } }

		public LanguageElementCollection ReturnedElements { get { return new LanguageElementCollection(_ReturnedElements); } }
		public void AddReturnedElement(LanguageElement element)
		{
			AddParts(_ReturnedElements, new object[] { element });
		}
		public void AddReturnedExpression(Expression expression)
		{
			AddReturnedElement(expression);
		}
		public void AddReturnedElements(IEnumerable elements)
		{
			AddParts(_ReturnedElements, elements);
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.AddRange(_ReturnedElements);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			ReplaceInList(_ReturnedElements, oldElement, newElement);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			SelectExpression select = source as SelectExpression;
			_ReturnedElements = CloneList(select, select == null ? null : select._ReturnedElements);
		}

		IElementCollection ISelectExpression.ReturnedElements { get { return ToElements(_ReturnedElements); } }
	}

	/// <summary>group elements by keys into targets.</summary>
	[Serializable]
	public class GroupByExpression : QueryExpressionBase, IGroupByExpression
	{
		List<LanguageElement> _GroupList = new List<LanguageElement>();
		List<LanguageElement> _ByList = new List<LanguageElement>();
		List<LanguageElement> _IntoElements = new List<LanguageElement>();

		public override LanguageElementType ElementType { get { return LanguageElementType.GroupByExpression; } }

		public LanguageElementCollection GroupList { get { return new LanguageElementCollection(_GroupList); } }
		public LanguageElementCollection ByList { get { return new LanguageElementCollection(_ByList); } }
		public LanguageElementCollection IntoElements { get { return new LanguageElementCollection(_IntoElements); } }
		public void AddGroupElements(IEnumerable elements)
		{
			AddParts(_GroupList, elements);
		}
		public void AddByElements(IEnumerable elements)
		{
			AddParts(_ByList, elements);
		}
		public void AddIntoElements(IEnumerable elements)
		{
			AddParts(_IntoElements, elements);
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.AddRange(_GroupList);
			parts.AddRange(_ByList);
			parts.AddRange(_IntoElements);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			ReplaceInList(_GroupList, oldElement, newElement);
			ReplaceInList(_ByList, oldElement, newElement);
			ReplaceInList(_IntoElements, oldElement, newElement);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			GroupByExpression group = source as GroupByExpression;
			_GroupList = CloneList(group, group == null ? null : group._GroupList);
			_ByList = CloneList(group, group == null ? null : group._ByList);
			_IntoElements = CloneList(group, group == null ? null : group._IntoElements);
		}

		IElementCollection IGroupByExpression.GroupList { get { return ToElements(_GroupList); } }
		IElementCollection IGroupByExpression.ByList { get { return ToElements(_ByList); } }
		IElementCollection IGroupByExpression.IntoElements { get { return ToElements(_IntoElements); } }
	}

	/// <summary>join x in xs on key equals key: the in-expression, the joined keys and the keys they equal.</summary>
	[Serializable]
	public abstract class JoinExpressionBase : QueryExpressionBase, IJoinExpression
	{
		InExpression _InExpression;
		List<LanguageElement> _JoinExpressions = new List<LanguageElement>();
		List<LanguageElement> _EqualsExpressions = new List<LanguageElement>();

		public InExpression InExpression { get { return _InExpression; } }
		public void SetInExpression(InExpression inExpression)
		{
			SetOwnedPart(ref _InExpression, inExpression);
		}
		/// <summary>The nested joins (Visual Basic Join ... Join ...).</summary>
		public ExpressionCollection JoinExpressions { get { return ToExpressions(_JoinExpressions); } }
		public void AddJoinExpressions(IEnumerable expressions)
		{
			AddParts(_JoinExpressions, expressions);
		}
		/// <summary>The key pairs: each an equals expression, or a binary operation, of the two keys.</summary>
		public ExpressionCollection EqualsExpressions { get { return ToExpressions(_EqualsExpressions); } }
		public void AddEqualsExpressions(IEnumerable expressions)
		{
			AddParts(_EqualsExpressions, expressions);
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.Add(_InExpression);
			parts.AddRange(_JoinExpressions);
			parts.AddRange(_EqualsExpressions);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			if (_InExpression == oldElement)
				_InExpression = newElement as InExpression;
			ReplaceInList(_JoinExpressions, oldElement, newElement);
			ReplaceInList(_EqualsExpressions, oldElement, newElement);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			JoinExpressionBase join = source as JoinExpressionBase;
			_InExpression = join == null ? null : GetClonedNode(join, join._InExpression) as InExpression;
			_JoinExpressions = CloneList(join, join == null ? null : join._JoinExpressions);
			_EqualsExpressions = CloneList(join, join == null ? null : join._EqualsExpressions);
		}

		IInExpression IJoinExpression.InExpression { get { return _InExpression; } }
		IExpressionCollection IJoinExpression.JoinExpressions { get { return JoinExpressions; } }
		IExpressionCollection IJoinExpression.EqualsExpressions { get { return EqualsExpressions; } }
	}

	[Serializable]
	public class JoinExpression : JoinExpressionBase
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.JoinExpression; } }
	}

	/// <summary>join ... into targets.</summary>
	[Serializable]
	public class JoinIntoExpression : JoinExpressionBase, IJoinIntoExpression
	{
		List<LanguageElement> _IntoElements = new List<LanguageElement>();

		public override LanguageElementType ElementType { get { return LanguageElementType.JoinIntoExpression; } }

		public LanguageElementCollection IntoElements { get { return new LanguageElementCollection(_IntoElements); } }
		public void AddIntoElements(IEnumerable elements)
		{
			AddParts(_IntoElements, elements);
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			base.GetOwnedParts(parts);
			parts.AddRange(_IntoElements);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			ReplaceInList(_IntoElements, oldElement, newElement);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			JoinIntoExpression join = source as JoinIntoExpression;
			_IntoElements = CloneList(join, join == null ? null : join._IntoElements);
		}

		IElementCollection IJoinIntoExpression.IntoElements { get { return ToElements(_IntoElements); } }
	}
}
