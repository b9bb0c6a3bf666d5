/*
 * Decides whether the expression at the caret or selection can be turned into a new parameter of
 * the enclosing method or property accessor. GetAvailability finds the enclosing member, picks the
 * target expression and attaches it to the source tree for the checks. It then runs either the
 * single-expression check or the scope check, which also needs the expression to appear at least
 * twice in the member. CanBeExtracted applies the rejection rules in turn: the expression must not
 * be a variable's whole initializer, a parenthesized call qualifier, a loop expression that reads
 * variables the loop changes, or inside a catch.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using System;
using System.Collections;

namespace Refactor_Extractions
{
    public class IntroduceParameterPlugIn : StandardPlugIn
    {
        /// <summary>
        /// GetAvailability compares the enclosing method's name with this and refuses the
        /// refactoring inside such a method.
        /// </summary>
        const string STR_InitializeComponent = "InitializeComponent";

        /// <summary>
        /// Built in InitializeComponent; its CheckAvailability and Apply events are wired to the
        /// handlers at the end of the class.
        /// </summary>
        RefactoringProvider rpIntroduceParameter;
        System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Set only by the scope check, to an expression that passed every rule and occurs at least
        /// twice in its scope.
        /// </summary>
        Expression _ActiveExpression;

        #region Constructors
        public IntroduceParameterPlugIn()
        {
            //
            // Required for Designer support
            //
            InitializeComponent();
        }
        #endregion // Constructors
        #region Methods
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion
        #region Generated code
        /// <summary>
        /// The provider is created inside the component container, and its hint text, description
        /// and event wiring are set between BeginInit and EndInit.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.rpIntroduceParameter = new DevExpress.Refactor.Core.RefactoringProvider(components);
            ((System.ComponentModel.ISupportInitialize)(this.rpIntroduceParameter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpIntroduceParameter
            // 
            this.rpIntroduceParameter.ActionHintText = "Introduce Parameter";
            this.rpIntroduceParameter.AutoActivate = true;
            this.rpIntroduceParameter.AutoUndo = false;
            this.rpIntroduceParameter.Description = "Generates new parameters based on existing code.";
            this.rpIntroduceParameter.ProviderName = "Introduce Parameter";
            this.rpIntroduceParameter.Register = false;
            this.rpIntroduceParameter.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpIntroduceParameter_CheckAvailability);
            this.rpIntroduceParameter.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpIntroduceParameter_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpIntroduceParameter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        /// <summary>
        /// True for a variable whose direct parent is a for statement, such as i in for (int i = 0;
        /// ...); IsInitExpression uses this so a for header's initializer stays eligible.
        /// </summary>
        bool IsForLoopVariable(BaseVariable variable)
        {
            if (variable == null)
                return false;
            return variable.Parent is For;
        }

        /// <summary>
        /// Literals bypass the general checks in CanBeExtracted, so the only rule left for them is
        /// that they must not be a variable's own initializer.
        /// </summary>
        bool PrimitiveCanBeExtracted(Expression expression)
        {
            if (expression == null)
                return false;

            return !IsInitExpression(expression);

        }

        /// <summary>
        /// Returns true at the first reference whose source range lies within the expression's
        /// range; entries that aren't LanguageElement are skipped.
        /// </summary>
        bool IsVariableReferencedInside(BaseVariable var, Expression expression)
        {
            if (var == null || expression == null)
                return false;
            ArrayList refs = var.References;
            if (refs == null)
                return false;
            for (int i = 0, n = refs.Count; i < n; i++)
            {
                LanguageElement reference = refs[i] as LanguageElement;
                if (reference == null)
                    continue;
                if (expression.Range.Contains(reference.Range))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only ElementReferenceExpression entries that are flagged as modified and sit inside the
        /// loop element count, so a reference that only reads the variable in the loop gives false.
        /// </summary>
        bool IsVariableModifiedInsideLoop(LanguageElement loop, BaseVariable var)
        {
            if (loop == null || var == null)
                return false;

            ArrayList refs = var.References;
            if (refs == null || refs.Count == 0)
                return false;

            for (int i = 0, n = refs.Count; i < n; i++)
            {
                ElementReferenceExpression reference = refs[i] as ElementReferenceExpression;
                if (reference == null)
                    continue;
                if (reference.IsModified && loop.Contains(reference))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps locals whose scope ends before the loop starts, plus those the loop holds in its
        /// details, such as a for header's counter; locals declared in the loop body match neither
        /// test and are dropped.
        /// </summary>
        LanguageElementCollection GetOutsideLoopLocals(ArrayList locals, LanguageElement loop)
        {
            if (locals == null || loop == null)
                return LanguageElementCollection.Empty;

            LanguageElementCollection result = new LanguageElementCollection();
            for (int i = 0, n = locals.Count; i < n; i++)
            {
                BaseVariable local = locals[i] as BaseVariable;
                if (local == null)
                    continue;

                if (local.EndsBefore(loop.Range.Start) || loop.HasInDetails(local))
                    result.Add(local);

            }
            return result;
        }

        /// <summary>
        /// Collects every local declared in the enclosing method or accessor, narrows them to those
        /// outside the loop body, and returns the ones written somewhere inside the loop.
        /// </summary>
        LanguageElementCollection GetVariablesChangedByTheLoop(LanguageElement loop)
        {
            if (loop == null)
                return LanguageElementCollection.Empty;

            LanguageElementCollection result = new LanguageElementCollection();
            ArrayList locals = SourceModelUtils.CollectLocalDeclarations(loop.GetParentMethodOrPropertyAccessor());
            LanguageElementCollection outsideLocals = GetOutsideLoopLocals(locals, loop);
            // i holds the count and j is the running index.
            for (int i = outsideLocals.Count, j = 0; j < i; j++)
            {
                LanguageElement local = outsideLocals[j];
                if (local == null)
                    continue;

                if (IsVariableModifiedInsideLoop(loop, local as BaseVariable))
                    result.Add(local);
            }
            return result;
        }

        /// <summary>
        /// For while (n &gt; 0) { n--; } the condition n &gt; 0 references n, which the body
        /// modifies, so the result is true.
        /// </summary>
        bool LoopExpressionIsChanged(LanguageElement loop, Expression expression)
        {
            if (loop == null || expression == null)
                return false;

            LanguageElementCollection varsChangedByLoop = GetVariablesChangedByTheLoop(loop);
            if (varsChangedByLoop == null)
                return false;

            for (int i = varsChangedByLoop.Count, j = 0; j < i; j++)
            {
                BaseVariable var = varsChangedByLoop[j] as BaseVariable;
                if (var == null) continue;
                if (IsVariableReferencedInside(var, expression))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only an expression whose direct parent is a loop and which sits in that loop's details,
        /// such as its condition, can fail here. It fails when it reads a variable the loop
        /// modifies, because its value then changes between iterations. Non-loop parents and
        /// expressions in the loop body pass.
        /// </summary>
        bool CanExtractLoopExpression(Expression expression)
        {
            if (expression == null)
                return false;
            LanguageElement loop = expression.Parent;
            if (loop == null)
                return false;

            if (!SourceUtils.IsLoopStatement(loop))
                return true;
            if (!loop.HasInDetails(expression))
                return true;
            if (!LoopExpressionIsChanged(loop, expression))
                return true;

            return false;
        }

        /// <summary>
        /// Rejects an expression whose nearest enclosing statement or variable is a catch clause.
        /// </summary>
        bool IsInsideCatch(Expression expression)
        {
            if (expression == null)
                return false;
            return expression.GetParentStatementOrVariable() is Catch;
        }

        /// <summary>
        /// Matches both int x = expr; and int x = (expr);, and compares the element objects
        /// themselves rather than their text.
        /// </summary>
        bool IsVariableInitializedWith(InitializedValue variable, Expression expression)
        {
            if (variable == null || expression == null)
                return false;
            if (variable.Expression == expression)
                return true;
            if (variable.Expression is ParenthesizedExpression &&
                ((ParenthesizedExpression)variable.Expression).Expression == expression)
                return true;
            return false;
        }

        /// <summary>
        /// An expression wrapped directly in parentheses is rejected when those parentheses qualify
        /// a call, as in (a + b).ToString(). Parentheses used anywhere else, or no parentheses at
        /// all, pass.
        /// </summary>
        bool CanBeExtractedFromParens(Expression expression)
        {
            if (expression == null)
                return false;
            LanguageElement par = expression.Parent;
            if (!(par is ParenthesizedExpression))
                return true;
            MethodCallExpression mce = par.Parent as MethodCallExpression;
            if (mce != null && mce.Qualifier == par)
                return false;
            MethodCall call = par.Parent as MethodCall;
            if (call != null && call.Qualifier == par)
                return false;
            return true;
        }

        /// <summary>
        /// With int x = 5; the literal 5 is the whole initializer, so the result is true. With for
        /// (int i = 0; ...) the variable's parent is a for, so 0 gives false and stays eligible.
        /// </summary>
        bool IsInitExpression(Expression expression)
        {
            if (expression == null)
                return false;
            LanguageElement parent = expression.GetParentStatementOrVariable();
            if (parent is InitializedValue)
            {
                InitializedValue variable = (InitializedValue)parent;
                if (IsVariableInitializedWith(variable, expression) &&
                    !IsForLoopVariable(variable))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when no rule rejects the expression. Primitives return early with the
        /// initializer rule alone.
        /// </summary>
        bool CanBeExtracted(Expression expression)
        {
            if (expression is PrimitiveExpression)
                return PrimitiveCanBeExtracted(expression);

            if (!ExtractionUtils.ExpressionCanBeExtracted(expression))
                return false;



            // Used only for the foreach exemption in the loop rule below.
            LanguageElement statement = expression.GetParentStatementOrVariable();

            if (IsInitExpression(expression))
                return false;

            if (!CanBeExtractedFromParens(expression))
                return false;

            // When the enclosing statement is a foreach, the expression passes even if the loop
            // check fails.
            if (!CanExtractLoopExpression(expression) && !(statement is ForEach))
                return false;

            if (IsInsideCatch(expression))
                return false;


            return true;
        }

        /// <summary>
        /// The finally block detaches the expression on every early return. The basic check must
        /// succeed first. IntroduceLocal.GetExpressionsToReplace must then find at least two
        /// matching expressions in the scope, so a single occurrence gives Unavailable.
        /// </summary>
        RefactoringAvailability CheckAvailabilityForEpxression(LanguageElement scope, Expression expression, TextView textView)
        {
            SourceUtils.AttachToSourceTree(expression);
            try
            {
                if (scope == null || expression == null)
                    return RefactoringAvailability.Unavailable;

                if (CheckAvailabilityForEpxression(expression, textView) != RefactoringAvailability.Available)
                    return RefactoringAvailability.Unavailable;

                LanguageElementCollection expressions = IntroduceLocal.GetExpressionsToReplace(scope, expression);
                if (expressions.Count >= 2)
                {
                    _ActiveExpression = expression;
                    return RefactoringAvailability.Available;
                }
                return RefactoringAvailability.Unavailable;
            }
            finally
            {
                SourceUtils.DetachFromSourceTree(expression);
            }
        }

        /// <summary>
        /// When the selection is empty, the expression's own range and document text are used in
        /// its place, so a bare caret on an expression counts as fully selected.
        /// </summary>
        RefactoringAvailability CheckAvailabilityForEpxression(Expression expression, TextView textView)
        {
            if (expression == null)
                return RefactoringAvailability.Unavailable;
            if (textView == null)
                return RefactoringAvailability.Unavailable;

            TextViewSelection selection = textView.Selection;
            if (selection == null)
                return RefactoringAvailability.Unavailable;
            string selectedText = selection.Text;
            SourceRange selectedRange = selection.LogicalRange;
            if (selectedText == null || selectedText.Length == 0)
            {
                selectedRange = expression.Range;
                selectedText = textView.TextDocument.GetText(selectedRange);
            }

            if (CanBeExtracted(expression) &&
                SourceUtils.IsFullySelected(selectedText, expression, selectedRange))
                return RefactoringAvailability.Available;
            return RefactoringAvailability.Unavailable;
        }

        /// <summary>
        /// Both outputs are set to empty values first, so every return path leaves them assigned.
        /// When no expression matches the selection but the caret element is a literal, that
        /// literal and its range become the target.
        /// </summary>
        void GetTargetExpression(LanguageElement parent, LanguageElement active, TextViewSelection selection, out Expression expression, out SourceRange range)
        {
            range = SourceRange.Empty;
            expression = null;
            if (active == null || selection == null)
                return;

            range = selection.LogicalRange;
            expression = SourceUtils.GetSelectedExpression(parent, range);
            if (expression == null && active is PrimitiveExpression)
            {
                expression = (PrimitiveExpression)active;
                range = expression.Range;
            }
        }

        /// <summary>
        /// checkScope chooses between the occurrence-counting scope check and the single-expression
        /// check. Either way, a caret outside any method or accessor, or inside
        /// InitializeComponent, gives Unavailable.
        /// </summary>
        RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea, bool checkScope)
        {
            LanguageElement active = ea.CodeActive;
            if (active == null)
                return RefactoringAvailability.Unavailable;

            if (!(active is Method) && !(active is PropertyAccessor))
                active = active.GetParentMethodOrPropertyAccessor();
            if (active == null)
                return RefactoringAvailability.Unavailable;

            if (active is Method && ((Method)active).Name == STR_InitializeComponent)
                return RefactoringAvailability.Unavailable;

            SourceRange range;
            Expression expression;
            // The enclosing member is the root for the selected-expression search, and the caret
            // element is what the literal fallback tests.
            LanguageElement scope = ea.CodeActive;
            GetTargetExpression(active, scope, ea.TextView.Selection, out expression, out range);
            // Attached for the length of the checks; the finally block detaches it even if a check
            // throws.
            SourceUtils.AttachToSourceTree(expression);
            try
            {
                if (checkScope)
                    return CheckAvailabilityForEpxression(active, expression, ea.TextView);
                else
                    return CheckAvailabilityForEpxression(expression, ea.TextView);
            }
            finally
            {
                SourceUtils.DetachFromSourceTree(expression);
            }
        }
        #endregion // Methods
        #region EventHandlers
        private void rpIntroduceParameter_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
        }

        private void rpIntroduceParameter_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
        }
        #endregion // EventHandlers
    }
}
