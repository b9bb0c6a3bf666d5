using System;
using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>lock (expression) { body }</summary>
	[Serializable]
	public class Lock : ParentingStatement, ILockStatement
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
	}

	/// <summary>case value: (or default:) with its statements as child nodes.</summary>
	[Serializable]
	public class Case : ParentingStatement, ICaseStatement
	{
		bool _IsDefault;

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

		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			return _IsDefault == ((Case)other)._IsDefault;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Case statement = source as Case;
			if (statement != null)
				_IsDefault = statement._IsDefault;
		}

		IExpression ICaseStatement.Expression { get { return Expression; } }
	}
}
