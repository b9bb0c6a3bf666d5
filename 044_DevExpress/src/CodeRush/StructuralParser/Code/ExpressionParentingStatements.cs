using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>lock (expression) { body }</summary>
	[Serializable]
	public class Lock : ParentToSingleStatement, ILockStatement
	{
		public Lock()
		{
		}
		public Lock(Expression expression)
		{
			Expression = expression;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Lock; } }

		IExpression ILockStatement.Expression { get { return Expression; } }
	}

	/// <summary>switch (expression) { cases }: the cases are the child nodes.</summary>
	[Serializable]
	public class Switch : ParentingStatement, ISwitchStatement
	{
		public Switch()
		{
		}
		public Switch(Expression expression)
		{
			Expression = expression;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Switch; } }

		public void AddCaseStatement(Case caseStatement)
		{
			AddNode(caseStatement);
		}
		public void AddCaseStatements(ICollection cases)
		{
			if (cases != null)
				foreach (object item in cases)
					AddNode(item as LanguageElement);
		}
		/// <summary>The case (and default) sections, in order.</summary>
		public LanguageElementCollection CaseStatements
		{
			get
			{
				LanguageElementCollection result = new LanguageElementCollection();
				for (int i = 0; i < NodeCount; i++)
					if (Nodes[i] is Case)
						result.Add(Nodes[i]);
				return result;
			}
		}

		IExpression ISwitchStatement.Expression { get { return Expression; } }
		ICaseStatementCollection ISwitchStatement.CaseStatements
		{
			get
			{
				CaseStatementCollection result = new CaseStatementCollection();
				result.AddRange(CaseStatements);
				return result;
			}
		}
	}

	/// <summary>case value: (or default:) with its statements as child nodes.</summary>
	[Serializable]
	public class Case : ParentingStatement, ICaseStatement
	{
		bool _IsDefault;
		CaseClausesList _CaseClauses;

		public Case()
		{
		}
		public Case(Expression expression)
		{
			Expression = expression;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Case; } }

		public bool IsDefault
		{
			get { return _IsDefault; }
			set { _IsDefault = value; }
		}

		/// <summary>Visual Basic: the clauses of the case (Case 1, 3 To 5), or null.</summary>
		public CaseClausesList CaseClauses
		{
			get { return _CaseClauses; }
			set { SetOwnedPart(ref _CaseClauses, value); }
		}
		public void AddCaseClauses(CaseClausesList clauses)
		{
			if (clauses == null)
				return;
			if (_CaseClauses == null)
				CaseClauses = clauses;
			else
				_CaseClauses.AddCaseClauses(clauses.Clauses);
		}
		public void AddCaseClause(CaseClause clause)
		{
			if (clause == null)
				return;
			if (_CaseClauses == null)
				CaseClauses = new CaseClausesList();
			_CaseClauses.AddCaseClause(clause);
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			base.GetOwnedParts(parts);
			parts.Add(_CaseClauses);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			if (_CaseClauses == oldElement)
				_CaseClauses = newElement as CaseClausesList;
		}
		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			return _IsDefault == ((Case)other)._IsDefault;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Case statement = source as Case;
			if (statement == null)
				return;
			_IsDefault = statement._IsDefault;
			_CaseClauses = GetClonedNode(statement, statement._CaseClauses) as CaseClausesList;
		}

		IExpression ICaseStatement.Expression { get { return Expression; } }
		ICaseClausesList ICaseStatement.CaseClauses { get { return _CaseClauses; } }
	}
}
