/*
 * Rewrites query expressions by applying a rule set chosen for the expression's language. After
 * the rules run, the shared TransparentIdentifierBinder processes transparent identifiers in the
 * result. Rules reach the binder through IteratorBinder while translating, and the binder is
 * cleared after every Translate call.
 */
using System;
namespace DevExpress.CodeRush.StructuralParser.Query
{
	public class QueryExpressionTranslator : SourceTreeModifier
	{
		bool _SimplifySelectExpressions;
		TransparentIdentifierBinder _IteratorBinder;
		public QueryExpressionTranslator()
			: this(null)
		{
		}
		public QueryExpressionTranslator(IExpression expression)
			: base()
		{
			// Select simplification is on except for Visual Basic. A null expression is passed to
			// ParserServices unchanged.
			_SimplifySelectExpressions = !ParserServices.IsInVisualBasic(expression);
			_IteratorBinder = new TransparentIdentifierBinder();
			SetRules(LoadTranslationRules(expression));
		}
		SourceTreeModificationRuleCollection LoadTranslationRules(IExpression expression)
		{
			SourceTreeModificationRuleCollection res = new SourceTreeModificationRuleCollection();
			// AggregateQueryRule comes first, followed by the split and continuation rules.
			// ExplicitRangeVariableTypeRule and DegenerateRule are added only for C#.
			// FromLetWhereJoinOrderbyRule is always last.
			res.Add(new AggregateQueryRule(this));
			res.Add(new SplitFromDeclarationsRule(this));
			res.Add(new SplitLetDeclarationsRule(this));
			res.Add(new RepalceContinuationsRule(this));
			if (ParserServices.IsInCSharp(expression))
			{
				res.Add(new ExplicitRangeVariableTypeRule(this));
				res.Add(new DegenerateRule(this));
			}
			res.Add(new FromLetWhereJoinOrderbyRule(this));
			return res;
		}
		public override LanguageElement Translate(LanguageElement element)
		{
			try
			{
				LanguageElement result = base.Translate(element);
				// Transparent identifiers are processed only after all rules have run, because
				// rules register iterators on the binder while translating.
				_IteratorBinder.ProcessTransparentIdentifiers(result);
				return result;
			}
			catch (Exception exc)
			{
				DevExpress.CodeRush.Diagnostics.General.Log.SendException(exc);
				// Any exception is logged and turned into a null result, so callers must handle
				// null.
				return null;
			}
			finally
			{
				// Clearing in finally runs on both success and failure, so iterators from one
				// translation never leak into the next call.
				_IteratorBinder.Clear();
			}
		}
		internal bool SimplifySelectExpressions
		{
			get { return _SimplifySelectExpressions; }
			set { _SimplifySelectExpressions = value; }
		}
		internal TransparentIdentifierBinder IteratorBinder
		{
			get { return _IteratorBinder; }
		}
	}
}
