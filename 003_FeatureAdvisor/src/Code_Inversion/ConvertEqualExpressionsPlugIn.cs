/*
 * Two CodeRush code providers convert in both directions between an equality comparison ("x == y"
 * or "x != y") and a call to Equals ("x.Equals(y)" or "!x.Equals(y)"). Each provider has three
 * event handlers: CheckAvailability, Apply and PreparePreview. Each handler works out the target
 * again from the active element and the selection, so nothing is kept between the availability
 * check and the apply step. Replacement text is built as syntax nodes with the active
 * ElementBuilder and turned into text by CodeRush.Language.GenerateElement. ReplaceText then
 * deletes the old range, inserts the new text and selects it.
 */
using System;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Code_Inversion
{
    public partial class ConvertEqualExpressionsPlugIn : StandardPlugIn
    {
        /// <summary>
        /// IsValidExpression compares a resolved type's full name against this value to reject a
        /// left operand that has no value.
        /// </summary>
        private const string STR_Void = "System.Void";
        private const string STR_Equals = "Equals";

        /// <summary>
        /// InitializeComponent creates both CodeProvider components and subscribes the
        /// availability, apply and preview handlers below.
        /// </summary>
        public ConvertEqualExpressionsPlugIn()
        {
            InitializeComponent();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        public void LoadUserInterfaceText()
        {
        }

        /// <summary>
        /// This function walks the expression to find a matching relational expression
        /// </summary>
        private RelationalOperation GetSelectedRelational(RelationalOperation relational, SourceRange selection)
        {
            // The search is depth-first and checks the left side before the right. It stops at any
            // side that is not itself a RelationalOperation, because the "as" cast then gives
            // null. For "(a == b) == c", selecting exactly "a == b" matches the left child.
            if (relational == null) return null;
            // A match needs the selection to equal the range exactly; a selection that only
            // contains the operation or lies inside it does not count.
            if (selection == relational.Range)
                return relational;
            RelationalOperation match = GetSelectedRelational(relational.LeftSide as RelationalOperation, selection);
            if (match != null) return match;
            match = GetSelectedRelational(relational.RightSide as RelationalOperation, selection);
            if (match != null) return match;
            return null;
        }

        private RelationalOperation GetSelectedOperation(RelationalOperation activeRelational, bool selectionExists, SourceRange selection)
        {
            // Use Equals needs a real, non-empty selection; a caret alone never makes it
            // available.
            if (!selectionExists || activeRelational == null || selection.IsEmpty)
                return null;
            return GetSelectedRelational(activeRelational, selection);
        }

        private bool IsValidExpression(Expression expression, bool canBeNull)
        {
            if (expression == null)
                return false;
            // A side whose type cannot be resolved is rejected, whichever value canBeNull has.
            ITypeElement type = expression.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            if (type == null)
                return false;
            // When canBeNull is false, a side that resolves to System.Void is also rejected. When
            // it is true, resolving is enough.
            return canBeNull || type.FullName != STR_Void;
        }

        private bool IsAvailableUseEquals(LanguageElement active, bool selectionExists, SourceRange selection)
        {
            RelationalOperation relational = GetActiveEqualityOperator(active);
            if (relational == null)
                return false;
            RelationalOperation selectedOperation = GetSelectedOperation(relational, selectionExists, selection);
            if (selectedOperation == null)
                return false;
            // The left side becomes the receiver of Equals, so it must not be void. The right side
            // only becomes the argument and needs only to resolve.
            return IsValidExpression(selectedOperation.LeftSide, false) && IsValidExpression(selectedOperation.RightSide, true);
        }

		private bool IsValidSelection(Expression expression, bool selectionExists, SourceRange selection, SourcePoint caret)
		{
            if (expression == null)
                return false;
			if (selectionExists)
            {
                // A selection may match any layer of parentheses or the bare expression. For
                // "((x.Equals(y)))", selecting either pair of parentheses or just the call is
                // accepted.
                while (expression is ParenthesizedExpression)
                {
                    if (selection == expression.Range)
                        return true;
                    expression = ((ParenthesizedExpression)expression).Expression;
                }
                return selection == expression.Range;
            }
			// With no selection, the caret must sit on the method name. A caret inside the
			// argument of "x.Equals(y)" does not count. This branch is reached only with the
			// method call itself, because the inversion is passed in only when a selection exists.
			if ((expression as MethodCallExpression).NameRange.Contains(caret))
                return true;
            return false;
		}

        private bool IsAvailableUseEqualityOperator(LanguageElement active, bool selectionExists, SourceRange selection, SourcePoint caret)
        {
			MethodCallExpression methodCall = GetActiveMethodCall(active);
			if (methodCall == null)
                return false;
            // When the call is under a "!", a selection must cover the inversion rather than the
            // bare call. The whole "!x.Equals(y)" is then replaced by "x != y".
            LogicalInversion inversion = GetLogicalInversion(methodCall);
			if (inversion != null && selectionExists)
				return IsValidSelection(inversion, selectionExists, selection, caret);

			return IsValidSelection(methodCall, selectionExists, selection, caret);
		}

		private LogicalInversion GetLogicalInversion(LanguageElement expression)
		{
            if (expression == null)
                return null;
            if (expression is LogicalInversion)
                return ((LogicalInversion)expression);
            // A call that is not itself an inversion is treated as negated if GetParent finds a
            // LogicalInversion above it.
            return (expression.GetParent(LanguageElementType.LogicalInversion)) as LogicalInversion;
		}

        private void ReplaceText(TextDocument textDocument, SourceRange rangeRefactoring, string insertionString)
        {
            // The start point is saved before the deletion so the new text goes where the old text
            // began. The inserted range is then selected.
            SourcePoint start = rangeRefactoring.Start;
            textDocument.DeleteText(rangeRefactoring);
            SourceRange before_parens = textDocument.InsertText(start, insertionString);
            CodeRush.Selection.SelectRange(before_parens);
        }

        private void ApplyRefactoringUseEquals(LanguageElement active, TextDocument textDocument, SourceRange selection)
        {
            // Apply works out the same operation again that the availability check found, passing
            // true because that check already required a selection.
            RelationalOperation relational = GetActiveEqualityOperator(active);
            relational = GetSelectedOperation(relational, true, selection);
            if (relational == null)
                return;
            // An inequality such as "a != b" turns into "!a.Equals(b)".
            bool isInequality = relational.RelationalOperator == RelationalOperator.NotEquality;
            string newExpr = GetEqualsString(relational.LeftSide, relational.RightSide, isInequality);
			if (string.IsNullOrEmpty(newExpr))
				return;
			// The selection equals the operation's range exactly, because GetSelectedRelational
			// demands an exact match, so only that operation is replaced.
			ReplaceText(textDocument, selection, newExpr);
        }
        private void ApplyRefactoringUseEqualityOperator(LanguageElement active, TextDocument document, SourceRange selection)
        {
            string newExpr = GetEqualityOperatorString(active);

			if (string.IsNullOrEmpty(newExpr))
				return;
			// With the caret on the method's name and no selection, the call, or the "!" over it, is replaced.
			if (selection.IsPoint)
			{
				MethodCallExpression methodCall = GetActiveMethodCall(active);
				selection = ((Expression)GetLogicalInversion(methodCall) ?? methodCall).Range;
			}
			ReplaceText(document, selection, newExpr);
        }

		private MethodCallExpression GetActiveMethodCall(LanguageElement active)
        {
            // Parentheses around the active element are unwrapped first. Then the loop walks up
            // the parents to the first call named Equals with one argument. From a caret on "y" in
            // "x.Equals(y)" it climbs to the call.
            if (active is ParenthesizedExpression)
                return GetActiveMethodCall(((ParenthesizedExpression)active).Expression);
            for (LanguageElement cursor = active; cursor != null; cursor = cursor.Parent)
            {
                MethodCallExpression call = cursor as MethodCallExpression;
                if (IsValidMethodCall(call))
                    return call;
            }
            return null;
        }

        private RelationalOperation GetActiveEqualityOperator(LanguageElement active)
        {
            if (active == null)
                return null;
            if (active is ParenthesizedExpression)
                return GetActiveEqualityOperator(((ParenthesizedExpression)active).Expression);
            RelationalOperation relational = active as RelationalOperation;
            if (relational == null)
                relational = (active.GetParent(LanguageElementType.RelationalOperation)) as RelationalOperation;
            if (relational == null)
                return null;
            // The search climbs to the outermost of a chain of directly nested relational
            // operations and stops at any other parent, such as "&&".
            RelationalOperation parent; // Set equal operator to eldest relational parent
            while ((parent = (relational.Parent as RelationalOperation)) != null)
                relational = parent;

			// Only the outermost operator is tested. In "(a == b) < c" the outer "<" makes the
			// result null even though an equality is nested inside it.
			if (relational.RelationalOperator != RelationalOperator.Equality && 
				relational.RelationalOperator != RelationalOperator.NotEquality)
			{
				return null;
			}
			return relational;
        }

        private bool IsValidMethodCall(MethodCallExpression methodCall)
        {
            if (methodCall == null)
                return false;
            // Only the name and the argument count are checked, so a two-argument static Equals(a,
            // b) is not offered, and the receiver's type is never looked at.
            return methodCall.Name == STR_Equals && methodCall.ArgumentsCount == 1;
        }

        private string GetStringFromMethodCall(MethodCallExpression methodCall, bool isInequality)
        {
            if (methodCall == null || methodCall.ArgumentsCount != 1)
                return string.Empty;
			Expression argument = methodCall.Arguments[0];
            if (argument == null)
                return string.Empty;
			// The left operand is read two levels down: the call's Qualifier must implement
			// IHasQualifier, and that element's own Qualifier becomes the left side. If any step
			// is missing, the result is empty and the callers do nothing.
			IHasQualifier value = methodCall.Qualifier as IHasQualifier;
            if (value == null)
                return string.Empty;
            Expression qualifier = value.Qualifier;
            if (qualifier == null)
                return string.Empty;
            return GenerateOperatorString(qualifier, argument, isInequality);
        }
        private string GenerateOperatorString(LanguageElement left, LanguageElement right, bool isInequality)
        {
            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
            if (builder == null || left == null || right == null)
                return string.Empty;
            LanguageElement leftClone = (LanguageElement)left.Clone();
            LanguageElement rightClone = (LanguageElement)right.Clone();
            // An argument that binds no tighter than the comparison ("b ?? c", "b == c", "b ? c : d") keeps its grouping.
            if (rightClone is LogicalOperation || rightClone is NullCoalescingExpression || rightClone is ConditionalExpression || rightClone is AssignmentExpression || rightClone is RelationalOperation)
                rightClone = new ParenthesizedExpression((Expression)rightClone);
            // For example, "x.Equals(a ?? b)" gives "x == (a ?? b)", and under an inversion it
            // gives "x != (a ?? b)".
            RelationalOperator compOp = isInequality ? RelationalOperator.NotEquality : RelationalOperator.Equality;
            RelationalOperation relationalOpBuilt = builder.BuildRelationalOperation(leftClone, compOp, rightClone);
            return CodeRush.Language.GenerateElement(relationalOpBuilt);
        }

        private string GetEqualityOperatorString(LanguageElement active)
        {
            MethodCallExpression methodCall = GetActiveMethodCall(active);
            if (methodCall == null)
                return string.Empty;
            // The result is an inequality when the call is an inversion or GetLogicalInversion
            // finds one above it.
            bool isInequality = GetLogicalInversion(methodCall) != null;
            return GetStringFromMethodCall(methodCall, isInequality);
        }

        private Expression GetCopyWithoutParens(Expression expression)
        {
            // Every layer of parentheses is removed, because the argument list already groups the
            // argument. The right side "((y))" becomes the argument "y".
            Expression trueExpr = expression;
            while (trueExpr is ParenthesizedExpression)
                trueExpr = ((ParenthesizedExpression)trueExpr).Expression;
            if (trueExpr == null)
                return null;

            return trueExpr.Clone() as Expression;
        }

		private Expression AddParensIfNeeded(Expression expression)
		{
			if (expression == null)
				return null;

			Expression expr = expression.Clone() as Expression;
            if (expr == null)
                return null;
            // Binary and unary operands are wrapped so that Equals binds to the whole operand. "a
            // + b == c" becomes "(a + b).Equals(c)" and "-a == b" becomes "(-a).Equals(b)".
            if (expr is BinaryOperatorExpression || expr is UnaryOperatorExpression)
				expr = new ParenthesizedExpression(expr);
			return expr;
		}

		private string GetEqualsString(Expression left, Expression right, bool isNeedLogicalNot)
        {
            left = AddParensIfNeeded(left);
            if (left == null || right == null)
                return string.Empty;
            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
            if (builder == null)
                return string.Empty;
            string preParams = string.Empty;
            // The callee is put together as text from the generated left side, the active
            // language's PointerAccessOperator and "Equals", and the builder then turns that text
            // into a method call.
            preParams += CodeRush.Language.GenerateElement(left);
            preParams += CodeRush.Language.PointerAccessOperator;
            preParams += STR_Equals;
            MethodCallExpression equalsMethodCall = builder.BuildMethodCallExpression(preParams);
            Expression secondArgument = GetCopyWithoutParens(right);
            if (secondArgument == null)
                return string.Empty;
            equalsMethodCall.AddArgument(secondArgument);
            // The wrapper is added only for inequalities, so "a != b" produces "!a.Equals(b)".
            LanguageElement element = isNeedLogicalNot ? AddLogicalNot(equalsMethodCall) : (LanguageElement)equalsMethodCall;
            return CodeRush.Language.GenerateElement(element);
        }
        private LanguageElement AddLogicalNot(Expression expression)
        {
            return new LogicalInversion(expression);
        }

        private void cpUseEquals_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            // Only the Use Equals check ignores the caret, because without a selection it is never
            // available.
            ea.Available = this.IsAvailableUseEquals(ea.Element, ea.Selection.Exists, ea.SelectionRange);
        }

		private void cpUseEquals_Apply(object sender, ApplyContentEventArgs ea)
		{
            this.ApplyRefactoringUseEquals(ea.Element, ea.TextDocument, ea.SelectionRange);
		}

        private void cpUseEqualityOperator_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
            // The caret is passed as well, because this provider can be available with only the
            // caret on the method name.
            ea.Available = this.IsAvailableUseEqualityOperator(ea.Element, ea.Selection.Exists, ea.SelectionRange, ea.Caret);
		}

        private void cpUseEqualityOperator_Apply(object sender, ApplyContentEventArgs ea)
        {
            this.ApplyRefactoringUseEqualityOperator(ea.Element, ea.TextDocument, ea.SelectionRange);
        }

		public static System.Drawing.Color StrikeThroughColor = System.Drawing.Color.FromArgb(0xA6, 0xFF, 0x13, 0x13);
        private void cpUseEquals_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			// The preview works out the same target again as Apply. It shows the new text at the
			// top of the operation's range and strikes through that whole range.
			RelationalOperation relational = GetActiveEqualityOperator(ea.Element);
            relational = GetSelectedOperation(relational, true, ea.SelectionRange);
            if (relational == null)
                return;

            bool isInequality = relational.RelationalOperator == RelationalOperator.NotEquality;
            string replacementText = GetEqualsString(relational.LeftSide, relational.RightSide, isInequality);
            SourceRange strikeRange = relational.Range.Clone();
			ea.AddCodePreview(strikeRange.Top, replacementText);
			ea.AddStrikethrough(strikeRange);
		}

        private void cpUseEqualityOperator_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            string replacementText = GetEqualityOperatorString(ea.Element);
            SourceRange strikeRange = ea.SelectionRange;
			// No preview is drawn without a non-empty selection. When one exists, the
			// strikethrough covers the selection itself rather than a range worked out from the
			// parse tree.
			if (string.IsNullOrEmpty(replacementText) || strikeRange.IsEmpty)
                return;
            ea.AddCodePreview(strikeRange.Top, replacementText);
            ea.AddStrikethrough(strikeRange);
        }

    }
}
