/*
 * Offers a refactoring that collapses an if/else, an if followed by a return, a conditional
 * expression, or a two-case boolean switch into one statement or expression. It applies only when
 * both branches match except for inverted boolean literals. ActiveCondition picks the candidate
 * from the caret position, the ConditionIsValid overloads split it into a true and a false
 * ConditionBranch, and BranchChecker decides whether the pair is redundant. To simplify, the true
 * branch is cloned, its flagged literals are replaced by the condition or its negation, and the
 * generated code replaces the original range in the active document. Availability, preview and
 * apply each recompute the branches from the current caret rather than caching them.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using System.Collections;

namespace DevExpress.Refactor.Core
{
	using CodeRush = DevExpress.CodeRush.Core.CodeRush;
	/// <summary>
	/// Represents refactoring that removes redundant conditional expressions.
	/// </summary>
	public class RemoveRedundantConditionRefactoring : BaseRefactoring
	{
		/// <summary>
		/// Only its length is used, to size the keyword span that the caret must hit in ActiveIf;
		/// two characters also fit Visual Basic's If.
		/// </summary>
		string _IfKeyWord = "if";
		SourceRange _PreviewRange = SourceRange.Empty;

		/// <summary>
		/// Covers the active condition and extends to its next code sibling's end when that sibling
		/// completes it, or when it is the Return serving as an if's false branch, so the
		/// strikethrough matches what gets replaced.
		/// </summary>
		private SourceRange GetPreviewRange()
		{
			LanguageElement activeCondition = ActiveCondition;

			if (activeCondition == null || activeCondition.Range.IsEmpty)
				return SourceRange.Empty;

			SourceRange result = activeCondition.Range;
			LanguageElement next = activeCondition.NextCodeSibling;

			if ((next != null) && (next.CompletesPrevious || (activeCondition is If && next is Return)))
				result = new SourceRange(result.Start, next.Range.End);

			return result;
		}
		private void GetConditionKinds(Expression expr, out ConditionBranchKind first, out ConditionBranchKind second)
		{
			first = ConditionBranchKind.TrueBranch;
			second = ConditionBranchKind.FalseBranch;

			if (expr is LogicalInversion)
			{
				first = ConditionBranchKind.FalseBranch;
				second = ConditionBranchKind.TrueBranch;
			}
		}
		/// <summary>
		/// Accepts an if whose test is not a literal and whose body holds exactly one statement. It
		/// must pair either with a one-statement else or, lacking an else, with a Return as next
		/// sibling; else-if chains are rejected. The true branch takes the body's statement and the
		/// false branch takes the else statement or that Return, both sharing the if's expression.
		/// For example, if (x) return true; return false; yields branches return true and return
		/// false.
		/// </summary>
		private bool ConditionIsValid(If condition, out ConditionBranch first, out ConditionBranch second)
		{
			first = second = null;

			if (condition == null || condition.Expression == null || condition.Expression is PrimitiveExpression)
				return false;

			Return ret = condition.NextCodeSibling as Return;
			if (!condition.HasElseStatement && ret == null)
				return false;

			if (((BaseElement)condition).NodeCount != 1 ||
					(condition.HasElseStatement && ((BaseElement)condition.ElseStatement).NodeCount != 1 ||
					!condition.HasElseStatement && ret == null))
				return false;

			if (condition.ElseStatement is ElseIf)
				return false;

			LanguageElement statement2 = ret;
			if (condition.HasElseStatement)
			{
				statement2 = ((BaseElement)condition.ElseStatement).Nodes[0] as LanguageElement;

				ElseIf ef = condition.ElseStatement as ElseIf;
				if (ef != null && ef.HasElseStatement)
					return false;
			}

			first = new ConditionBranch(ConditionBranchKind.TrueBranch, condition.Expression, ((BaseElement)condition).Nodes[0] as LanguageElement);
			second = new ConditionBranch(ConditionBranchKind.FalseBranch, condition.Expression, statement2);

			return (first != null && second != null);
		}
		/// <summary>
		/// Validates one switch section: a single label that must be a boolean literal, a first
		/// statement, and optionally a trailing Break and nothing more. The label's value decides
		/// the kind, so case false gives FalseBranch. The element is the section's first statement
		/// and is set even when the check fails.
		/// </summary>
		private bool ConditionIsValid(Case condition, out ConditionBranchKind kind, out LanguageElement element)
		{
			kind = ConditionBranchKind.TrueBranch;
			element = null;

			if (condition == null || ((BaseElement)condition).DetailNodeCount != 1 || ((BaseElement)condition).NodeCount > 2)
				return false;

			if (((BaseElement)condition).NodeCount > 1 && !(((BaseElement)condition).Nodes[1] is Break))
				return false;

			LanguageElement pe = ((BaseElement)condition).DetailNodes[0] as LanguageElement;
			LanguageElement stmt = ((BaseElement)condition).Nodes[0] as LanguageElement;

			bool conditionIsOk =
				pe != null &&
				pe is PrimitiveExpression &&
				((PrimitiveExpression)pe).IsBooleanLiteral;

			bool statementIsOk = (stmt != null);
			element = stmt;

			// A case label that is not a boolean literal returns false before the cast runs.
			if (!conditionIsOk)
				return false;
			object primitiveValue = ((PrimitiveExpression)pe).PrimitiveValue;
			if (!((bool)primitiveValue))
				kind = ConditionBranchKind.FalseBranch;

			return conditionIsOk && statementIsOk;
		}
		/// <summary>
		/// Requires exactly two sections over a non-literal switch expression, each passing the
		/// Case check. The branch kinds come from the case labels rather than from the order of the
		/// sections.
		/// </summary>
		private bool ConditionIsValid(Switch condition, out ConditionBranch first, out ConditionBranch second)
		{
			first = null;
			second = null;

			if (((BaseElement)condition).DetailNodeCount == 0 || ((BaseElement)condition).NodeCount != 2)
				return false;

			Expression expr = ((BaseElement)condition).DetailNodes[0] as Expression;

			if (expr == null || expr is PrimitiveExpression)
				return false;

			ConditionBranchKind kind1;
			ConditionBranchKind kind2;

			LanguageElement statement1;
			LanguageElement statement2;

			if (!ConditionIsValid(((BaseElement)condition).Nodes[0] as Case, out kind1, out statement1) ||
					!ConditionIsValid(((BaseElement)condition).Nodes[1] as Case, out kind2, out statement2))
				return false;

			first = new ConditionBranch(kind1, condition.Expression, statement1);
			second = new ConditionBranch(kind2, condition.Expression, statement2);

			return (first != null && second != null);
		}
		/// <summary>
		/// For a ternary, the condition must exist and not be a literal, and both result
		/// expressions must exist; a &gt; b ? true : false gives branches true and false.
		/// </summary>
		private bool ConditionIsValid(ConditionalExpression condition, out ConditionBranch first, out ConditionBranch second)
		{
			first = second = null;

			if (condition.Condition == null || condition.Condition is PrimitiveExpression)
				return false;

			if (condition.TrueExpression == null || condition.FalseExpression == null)
				return false;

			first = new ConditionBranch(ConditionBranchKind.TrueBranch, condition.Condition, condition.TrueExpression);
			second = new ConditionBranch(ConditionBranchKind.FalseBranch, condition.Condition, condition.FalseExpression);

			return (first != null && second != null);
		}
		private bool ConditionIsValid(LanguageElement condition, out ConditionBranch first, out ConditionBranch second)
		{
			first = second = null;

			if (condition == null)
				return false;

			// Each condition kind is dispatched to its own overload.
			if (condition is If)
				return ConditionIsValid(condition as If, out first, out second);

			if (condition is Switch)
				return ConditionIsValid(condition as Switch, out first, out second);

			if (condition is ConditionalExpression && ConditionIsValid(condition as ConditionalExpression, out first, out second))
				return true;

			return false;
		}

		/// <summary>
		/// Returns an empty list when the candidate fails validation, otherwise the two branches in
		/// the order the matching overload produced them.
		/// </summary>
		private ArrayList GetConditionBranches(LanguageElement condition)
		{
			ArrayList list = new ArrayList();

			ConditionBranch first;
			ConditionBranch second;

			if (!ConditionIsValid(condition, out first, out second))
				return list;

			if (first != null)
				list.Add(first);

			if (second != null)
				list.Add(second);

			return list;
		}
		/// <summary>
		/// Redundant only when exactly two branches exist and all three BranchChecker tests pass on
		/// them; this result drives IsAvailable.
		/// </summary>
		private bool IsRedundantCondition(LanguageElement condition)
		{
			if (condition == null)
				return false;

			ArrayList branches = GetConditionBranches(condition);
			if (branches == null || branches.Count != 2)
				return false;

			ConditionBranch branch10 = branches[0] as ConditionBranch;
			ConditionBranch branch2 = branches[1] as ConditionBranch;

			return (BranchChecker.BranchesAreValid(branch10, branch2) &&
							BranchChecker.StructuresAreEqual(branch10, branch2) &&
							BranchChecker.HasInvertedBoolArgumentNumbers(branch10, branch2));
		}
		/// <summary>
		/// Maps a boolean literal in the kept branch onto the condition. A true literal with a
		/// plain condition, or a false literal with an inverted one, becomes the condition itself;
		/// otherwise it becomes its negation, parenthesized first when the expression has more than
		/// one detail node. With condition a, true gives a and false gives !a; with condition !a,
		/// stripped to a, true gives !a and false gives a. Non-literal input yields null.
		/// </summary>
		private Expression ProcessArgument(PrimitiveExpression argToProcess, Expression replExpr, bool exprIsInverted)
		{
			if (argToProcess == null || !argToProcess.IsBooleanLiteral)
				return null;

			bool primitiveValue = (bool) argToProcess.PrimitiveValue;
			if ((!exprIsInverted && primitiveValue) || (exprIsInverted && !primitiveValue))
				return replExpr.Simplify();

			if (((BaseElement)replExpr).DetailNodeCount > 1)
				replExpr = new ParenthesizedExpression(replExpr);

			Expression nexpr = new LogicalInversion(replExpr);
			return nexpr.Simplify();
		}
		/// <summary>
		/// Strips one outer logical inversion from the condition and records it, then replaces each
		/// boolean argument whose position is listed in invertedArguments with ProcessArgument's
		/// result. A listed argument with no parent is the whole element, so the element itself is
		/// replaced through the ref parameter and the loop stops.
		/// </summary>
		private void SetNewArguments(ref LanguageElement element, Expression expr, ArrayList invertedArguments)
		{
			if (element == null || expr == null)
				return;

			bool b = false;
			if (expr is LogicalInversion)
			{
				b = true;
				expr = ((LogicalInversion)expr).Expression;
			}

			LanguageElementCollection args = BranchChecker.GetBoolArguments(new SourceTreeEnumerator(element));
			if (args == null)
				return;

			int count = invertedArguments.Count;
			for (int i = 0; i < count; i++)
			{
				int index = (int) invertedArguments[i];

				if (index <= args.Count)
				{
					LanguageElement nodeParent = args[index].Parent;
					Expression replacement = ProcessArgument(args[index] as PrimitiveExpression, expr, b);

					if (nodeParent == null)
					{
						element = replacement;
						return;
					}
					if (replacement != null)
					{
						// Detail nodes and ordinary child nodes sit in separate collections, so
						// the matching replace call must be used.
						if (args[index].IsDetailNode)
							nodeParent.ReplaceDetailNode(args[index], replacement);
						else
							nodeParent.ReplaceNode(args[index], replacement);
					}
				}
			}
		}
		/// <summary>
		/// Keeps only the true branch, whose literals map directly onto the condition. The element
		/// and expression are cloned so that SetNewArguments edits copies rather than the elements
		/// of the active condition.
		/// </summary>
		private LanguageElement SimplifyConditionBranches(ArrayList branches)
		{
			if (branches == null || branches.Count != 2)
				return null;

			ConditionBranch b = branches[0] as ConditionBranch;

			if (b.Kind == ConditionBranchKind.FalseBranch)
				b = branches[1] as ConditionBranch;

			// Argument positions are computed from both branches in their original order.
			ArrayList args = BranchChecker.GetInvertedBoolArgumentNumbers(branches[0] as ConditionBranch, branches[1] as ConditionBranch);

			LanguageElement le = ((BaseElement)b.Element).Clone() as LanguageElement;
			Expression expr = ((BaseElement)b.Expression).Clone() as Expression;

			SetNewArguments(ref le, expr, args);

			return le;
		}
		/// <summary>
		/// Computes what the replacement overwrites. For an if without else, the range reaches the
		/// end of a following Return, since that Return served as the false branch. With an else,
		/// it spans from the if to the else's end unless the if's range already contains it. Non-if
		/// elements use their own range.
		/// </summary>
		private SourceRange GetElementRange(LanguageElement element)
		{
			if (element == null)
				return SourceRange.Empty;

			if (!(element is If))
				return element.Range;

			If ifStatement = (If) element;

			if (!ifStatement.HasElseStatement)
			{
				if (!(((LanguageElement)ifStatement).NextCodeSibling is Return))
					return ((LanguageElement)ifStatement).Range;

				LanguageElement end = ((LanguageElement)ifStatement).NextCodeSibling;
				return new SourceRange(((LanguageElement)ifStatement).Range.Start, end.Range.End);
			}

			SourceRange first = ((LanguageElement)ifStatement).Range;
			SourceRange second = ((LanguageElement)ifStatement.ElseStatement).Range;

			if (first.Contains(second))
				return first;

			return new SourceRange(first.Start, second.End);
		}
		/// <summary>
		/// Deletes the range and inserts the new text at its start. The caret moves to that start
		/// in the finally block, so it lands there even if the edit throws. An empty range is
		/// logged and nothing changes.
		/// </summary>
		private void ReplaceCondition(string newExpansion)
		{
			if (newExpansion == null)
				return;

			TextDocument doc = CodeRush.Documents.ActiveTextDocument;
			if (doc == null)
				return;

			SourceRange replRange = GetElementRange(ActiveCondition);

			if (replRange.IsEmpty)
			{ 
				Diagnostics.Log.SendError("Can not make replacement. SourceRange is empty");
				return;
			}
			try
			{
				doc.DeleteText(replRange);
				doc.InsertText(replRange.Start, newExpansion);
			}
			finally
			{
				CodeRush.TextViews.Active.Caret.MoveTo(replRange.Start);
			}
		}
		/// <summary>
		/// Regenerates source text for the simplified element in the active language. An empty
		/// string means no simplification was possible, which Apply and the preview both treat as
		/// nothing to do.
		/// </summary>
		private string GetNewExpansion()
		{
			ArrayList branches = GetConditionBranches(ActiveCondition);

			LanguageElement le = SimplifyConditionBranches(branches);

			if (le == null)
				return string.Empty;

			string expansion = CodeRush.Language.GenerateElement(le);
			return expansion.Trim();
		}
		/// <summary>
		/// Returns True if languageID is C#, Visual Basic or C++.
		/// </summary>
		/// <param name="languageID">Current language ID</param>
		/// <returns>True if languageID is C#, Visual Basic or C++.</returns>
		public override bool LanguageSupported(string languageID)
		{
			return (languageID == "CSharp") || (languageID == "Basic") || (languageID == "C/C++");
		}
		/// <summary>
		/// Razor views and embedded ASP code are excluded before any analysis.
		/// </summary>
		protected override bool IsAvailable(RefactoringContext context)
		{
			if (CodeRush.Language.IsRazorView || context.Element is AspCodeEmbedding)
				return false;

			return IsRedundantCondition(ActiveCondition);
		}
		protected override void Apply(RefactoringContext context)
		{
			string newExpansion = GetNewExpansion();

			if ((newExpansion != null) && (newExpansion.Length > 0))
				ReplaceCondition(newExpansion);
		}
		/// <summary>
		/// Shows the generated text at the range's top line and strikes through the range being
		/// replaced; nothing is added when either is empty.
		/// </summary>
		protected override void PrepareForPreview(PrepareContentPreviewEventArgs ea, out bool wantPaintPreview)
		{
			wantPaintPreview = false;
			SourceRange range = GetPreviewRange();
			string text = GetNewExpansion();
			if (range.IsEmpty || String.IsNullOrEmpty(text))
				return;
			ea.AddCodePreview(range.Top, text);
			ea.AddStrikethrough(range);
		}

		/// <summary>
		/// Tries if, then conditional expression, then switch, so an if whose keyword is under the
		/// caret wins over a ternary inside it.
		/// </summary>
		private LanguageElement ActiveCondition
		{
			get
			{
				If curIfStatement = ActiveIf;
				if (curIfStatement != null)
					return curIfStatement;

				ConditionalExpression condExpr = ActiveCondExpression;

				if (condExpr != null)
					return condExpr;

				Switch switchStmt = ActiveSwitch;

				if (switchStmt != null)
					return switchStmt;

				return null;
			}
		}
		/// <summary>
		/// An if qualifies only when the caret sits on its keyword, the two-character span from the
		/// statement's start. With the caret inside the body, the if is not offered.
		/// </summary>
		private If ActiveIf
		{
			get
			{
				If ifStatement = CodeRush.Source.CodeActive as If;

				if (ifStatement == null)
					return null;

				TextView activeTextView = CodeRush.Documents.ActiveTextView;
				if (activeTextView == null || activeTextView.Caret == null)
					return null;

				SourcePoint start = ((LanguageElement)ifStatement).Range.Start;
				SourcePoint end = start.OffsetPoint(0, _IfKeyWord.Length);
				SourceRange keyWordRange = new SourceRange(start, end);

				SourcePoint CaretPoint = activeTextView.Caret.SourcePoint;

				if (!keyWordRange.Contains(CaretPoint))
					return null;

				return ifStatement;
			}
		}
		/// <summary>
		/// Uses the active element or its nearest ConditionalExpression ancestor. It is accepted
		/// only when the caret lies between the expression's start and the end of its condition,
		/// e.g. on a &gt; b in a &gt; b ? true : false but not on the result expressions.
		/// </summary>
		private ConditionalExpression ActiveCondExpression
		{
			get
			{
				LanguageElement codeActive = CodeRush.Source.CodeActive;
				TextView activeTextView = CodeRush.Documents.ActiveTextView;

				if (codeActive == null || activeTextView == null)
					return null;

				ConditionalExpression condExpr = codeActive as ConditionalExpression;
				if (condExpr == null)
					condExpr = codeActive.GetParent(LanguageElementType.ConditionalExpression) as ConditionalExpression;

				if (condExpr == null || condExpr.Condition == null)
					return null;

				SourcePoint CaretPoint = activeTextView.Caret.SourcePoint;
				SourceRange conditionRange = new SourceRange(((LanguageElement)condExpr).Range.Start, ((LanguageElement)condExpr.Condition).Range.End);

				if (CaretPoint.IsEmpty || !conditionRange.Contains(CaretPoint))
					return null;

				return condExpr;
			}
		}
		/// <summary>
		/// Unlike the other candidates, a switch gets no caret position check; being the active
		/// element is enough.
		/// </summary>
		private Switch ActiveSwitch
		{
			get
			{
				return CodeRush.Source.CodeActive as Switch;
			}
		}

		/// <summary>
		/// Caption and Name return the same resource string.
		/// </summary>
		public override string Caption
		{
			get
			{
				return UI.RemoveRedundantConditional.Name;
			}
		}
		public override string Description
		{
			get
			{
				return UI.RemoveRedundantConditional.Description;
			}
		}
		public override string Name
		{
			get
			{
				return UI.RemoveRedundantConditional.Name;
			}
		}
	}
}
