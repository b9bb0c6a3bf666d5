/*
 * Adds a CodeRush code provider that rewrites a counting loop, C-style or Basic For...Next, so
 * that its counter runs from the old end value back toward the old start value. The availability
 * handler resets the shared flag fields and then validates the loop. Validation records whether
 * the bound is strict, whether the step size is one, whether the start and end values are
 * literals, and which way the counter moves. The preview and apply handlers read those flags to
 * build a new For element: the old end becomes the new start, the old start becomes the new bound,
 * and the step changes sign. Applying deletes the old loop text and inserts the generated code at
 * its start. The preview shows only the first generated line, over the struck-through old header.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.VSCore;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;

namespace Code_Inversion
{
    public class ReverseForLoopPlugIn : StandardPlugIn
    {

        #region Constants
        /// <summary>
        /// Semi-transparent red: alpha 166 of 255, full red, and green and blue at 19.
        /// </summary>
        public static Color StrikeThroughColor = Color.FromArgb(166, 255, 19, 19);
        #endregion

        #region Fields
        /// <summary>
        /// Cached by the ElementBuilder property; InitializeFields sets it back to null before each
        /// availability check, so the builder is fetched again from the active language.
        /// </summary>
        ElementBuilder _ElementBuilder;

        /// <summary>
        /// True for &lt; and &gt;, which exclude their end value; the new start is then moved one
        /// step inward, so i &lt; n gives a new start of n - 1.
        /// </summary>
        bool _IsStrictInequality;
        /// <summary>
        /// True when each pass moves the counter by exactly one: ++ or --, += or -= with 1, Step 1
        /// or -1, or a Basic loop with no Step. Steps other than one need literal start and end
        /// values so the last value reached can be computed.
        /// </summary>
        bool _IsStepOne;
        /// <summary>
        /// Set through IsValidExpression: true only when the start value is a literal, optionally
        /// signed or parenthesized; a reference, a call or any binary expression leaves it false.
        /// </summary>
        bool _IsBeginPrimitive;
        /// <summary>
        /// Same as _IsBeginPrimitive, but for the end value: the right side of a C-style condition,
        /// or the Basic To expression.
        /// </summary>
        bool _IsEndPrimitive;
        /// <summary>
        /// True when the counter counts up: set from &lt; or &lt;= in C-style loops, or from a
        /// positive Step in Basic; a Basic loop without Step leaves it false.
        /// </summary>
        bool _IsForward;
        #endregion

        #region PlugIn Members
        /// <summary>
        /// This method gets called by the CodeRush IDE after all other plugin programs have loaded, 
        /// before CodeRush has performed any custom initialization..
        /// </summary>
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        /// <summary>
        /// Called by the CodeRush IDE when the plugin is closed. This gives you an opportunity 
        /// to force cleanup operations for code that cannot be cleaned through normal garbage collection/unloading. 
        /// Also, you can use this to change Refactoring, Template, or Browser behavior based on user input.
        /// </summary>
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        /// <summary>
        /// Resets all shared state before each availability check; some flags are written only on
        /// some paths (a Basic loop without Step never touches _IsForward), so without this a value
        /// from an earlier loop would carry into this one.
        /// </summary>
        private void InitializeFields()
        {
            _ElementBuilder = null;

            _IsStrictInequality = false;
            _IsStepOne = false;
            _IsBeginPrimitive = false;
            _IsEndPrimitive = false;
            _IsForward = false;
        }

        /// <summary>
        /// Определяет активность рефакторинга.
        /// </summary>
        private bool IsAvailable(LanguageElement active, bool selectionExists, SourcePoint caret)
        {
            For activeFor = active as For;
            if (activeFor == null || selectionExists)
                return false;

            // The caret must lie between the start of the loop statement and its first detail
            // node; see IsValidCaretPosition.
            if (!IsValidCaretPosition(activeFor, caret))
                return false;

            // IsValidElement fills in the step, direction and primitive flags that the next check
            // reads, so it must run first.
            if (!IsValidElement(activeFor))
                return false;

            // With a step other than one, CalculateNewBeginValue computes the new start as a
            // number and needs both ends as literals; for (int i = 0; i < n; i += 2) is rejected,
            // while the same loop with i++ is accepted.
            if (!_IsStepOne)
                if (!_IsBeginPrimitive || !_IsEndPrimitive)
                    return false;

            return true;
        }

        /// <summary>
        /// Проверяет элемент цикла на необходимую структуру.
        /// </summary>
        private bool IsValidElement(For activeFor)
        {
            if (activeFor == null)
                return false;

            // Also validates the start value and records in _IsBeginPrimitive whether it is a
            // literal; an empty name rejects the loop, for example when there are two initializers
            // or the start value is not integer-typed.
            string nameInitializer = GetNameInitializer(activeFor);
            if (string.IsNullOrEmpty(nameInitializer))
                return false;

            // Basic loops carry their bound and step as To and Step expressions; the other
            // languages use a condition and one incrementor.
            if (CodeRush.Language.IsBasic)
            {
                if (!IsValidForNextLoop(activeFor))
                    return false;
            }
            else
            {
                // The condition must be checked before the incrementor, because
                // IsValidRelationalOperator sets _IsForward and the incrementor check compares its
                // own direction against it.
                if (!IsValidCondition(activeFor.Condition, nameInitializer))
                    return false;
                if (!IsValidIteration(activeFor.Incrementors, nameInitializer))
                    return false;
            }
            // Checks every reference to the counter inside the loop; IsValidParentExpression
            // decides which uses disqualify it.
            if (!IsValidChangeVariableInBodyFor(activeFor, nameInitializer))
                return false;

            return true;
        }

        /// <summary>
        /// Получить имя инициализации.
        /// </summary>
        private string GetNameInitializer(For activeFor)
        {

            // Null when the loop has no initializer or more than one, which ends up as an empty
            // name here.
            LanguageElement initializer = GetLoopInitializer(activeFor);

            if (initializer == null)
                return string.Empty;

            // A declaration such as int i = 0: the counter name is the declared variable's own
            // name.
            if (initializer is InitializedVariable)
            {
                InitializedVariable init = (InitializedVariable) initializer;
                if (!IsValidExpression(init.Expression, ref _IsBeginPrimitive))
                    return string.Empty;
                return initializer.Name;
            }

            // An assignment to an existing variable such as i = 0: the name comes from the left
            // side.
            if (initializer is AssignmentExpression)
            {
                AssignmentExpression init = (AssignmentExpression)initializer;
                if (!IsValidExpression(init.RightSide, ref _IsBeginPrimitive))
                    return string.Empty;

                if (init.LeftSide!=null)
                    return init.LeftSide.Name;
                return string.Empty;
            }
            
            // Any other initializer form gives an empty name and so rejects the loop.
            return string.Empty;
        }

        /// <summary>
        /// Проверяет условие цикла в виде To, Step.
        /// </summary>
        private bool IsValidForNextLoop(For activeFor)
        {
            // The To value must be an integer-typed expression; whether it is a literal goes into
            // _IsEndPrimitive.
            LanguageElement toExpression = activeFor.ToExpression;
            if (toExpression == null)
                return false;
            if (!IsValidExpression(toExpression, ref _IsEndPrimitive))
                return false;

            LanguageElement stepExpression = activeFor.StepExpression;
            // No Step means a step of one; _IsForward keeps the value InitializeFields gave it.
            if (stepExpression == null)
                _IsStepOne = true;
            else
            {
                // A Step must be a literal, optionally signed; zero, or a non-literal step such as
                // Step k, rejects the loop.
                long? step = GetValueElement(stepExpression);
                if (!step.HasValue || step.Value == 0)
                    return false;
                _IsForward = step.Value > 0;
                _IsStepOne = (Math.Abs(step.Value) == 1);
            }

            // Same rule as the final check in IsAvailable: steps other than one need literal ends.
            return _IsStepOne || (_IsBeginPrimitive && _IsEndPrimitive);
        }

        /// <summary>
        /// Проверяет условие цикла.
        /// </summary>
        private bool IsValidCondition(LanguageElement element, string nameInitializer)
        {

            RelationalOperation condition = element as RelationalOperation;
            if (condition == null)
                return false;

            //сравнивать можно только условию
            if (condition.LeftSide.Name != nameInitializer)
                return false;

            // The bound must be integer-typed; whether it is a literal goes into _IsEndPrimitive.
            if (!IsValidExpression(condition.RightSide, ref _IsEndPrimitive))
                return false;

            return IsValidRelationalOperator(condition.RelationalOperator);
        }

        private bool IsValidRelationalOperator(RelationalOperator relationalOperator)
        {
            // Maps the operator onto the strictness and direction flags; any operator not listed
            // falls through to default and rejects the loop.
            switch (relationalOperator)
            {
                case RelationalOperator.LessThan:
                    _IsStrictInequality = true;
                    _IsForward = true;
                    return true;
                case RelationalOperator.LessThanOrEqual:
                    _IsStrictInequality = false;
                    _IsForward = true;
                    return true;
                case RelationalOperator.GreaterThan:
                    _IsStrictInequality = true;
                    _IsForward = false;
                    return true;
                case RelationalOperator.GreaterThanOrEqual:
                    _IsStrictInequality = false;
                    _IsForward = false;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Проверяет условие приращения.
        /// </summary>
        private bool IsValidIteration(ExpressionCollection iteration, string nameInitializer)
        {
            // Exactly one incrementor is required; a header ending in i++, j-- is rejected.
            if (iteration == null || iteration.Count != 1)
                return false;

            LanguageElement incrementor = iteration[0];

            if (incrementor == null)
                return false;

            // ++ and -- always move by one, in whichever direction.
            if (incrementor is UnaryOperatorExpression)
            {
                _IsStepOne = true;
                return IsValidUnaryIncrement((UnaryOperatorExpression) incrementor, nameInitializer);
            }

            // += and -= are checked against their step value and its sign.
            if (incrementor is AssignmentExpression)
                return IsValidAssignmentExpression((AssignmentExpression) incrementor, nameInitializer);

            return false;
        }

        private bool IsValidAssignmentExpression(AssignmentExpression iteration, string nameInitializer)
        {

            if (iteration == null)
                return false;

            // Only += and -= qualify; a plain i = i + 1 is rejected.
            AssignmentOperatorType assignmentOperator = iteration.AssignmentOperator;
            if (assignmentOperator != AssignmentOperatorType.MinusAssign &&
                assignmentOperator != AssignmentOperatorType.PlusAssign)
                return false;
            if (iteration.LeftSide.Name != nameInitializer)
                return false;
            //Получение знакового значения шага
            LanguageElement stepExpression = iteration.RightSide;
            // The step must be a nonzero literal, optionally signed.
            long? step = GetValueElement(stepExpression);
            if (!step.HasValue || step.Value == 0)
                return false;
            _IsStepOne = Math.Abs(step.Value) == 1;
            // Turns the step into the counter's signed change per pass: i -= 2 gives -2, and i -=
            // -2 gives +2.
            if (assignmentOperator == AssignmentOperatorType.MinusAssign)
                step = -step;
            // The signed step must move the counter toward the bound: with i < n, a negative step
            // rejects the loop.
            if ((step.Value > 0 && _IsForward) || (step.Value < 0 && !_IsForward))
                return true;
            return false;
        }

        private bool IsValidUnaryIncrement(UnaryOperatorExpression iteration, string nameInitializer)
        {
            if (iteration == null)
                return false;
            // ++ must pair with < or <=, and -- with > or >=; the operand must be the counter
            // itself.
            if ((iteration is UnaryIncrement && _IsForward) || (iteration is UnaryDecrement && !_IsForward))
            {
                LanguageElement complexIdentifier = iteration.Expression;
                return complexIdentifier != null && complexIdentifier.Name == nameInitializer;
            }
            return false;
        }

        /// <summary>
        /// Проверяет выражение, является ли оно примитивным типом.
        /// </summary>
        private bool IsValidExpression(LanguageElement expression, ref bool isPrimitive)
        {
            // Stays empty for any expression kind not handled below, and IsValidType rejects an
            // empty name; floating-point, char or string literals fail there too, since their type
            // names are not in its list.
            string typeName = string.Empty;

            // For a literal, its own primitive type decides.
            if (expression is PrimitiveExpression)
            {
                isPrimitive = true;
                typeName = GetTypeNamePrimitive((PrimitiveExpression)expression);
            }

            // For a variable, field, property or call, the type it resolves to decides; an
            // unresolved type leaves the name empty.
            if (expression is ElementReferenceExpression || expression is MethodCallExpression)
            {
                isPrimitive = false;
                typeName = GetTypeNameExpression((Expression)expression);
            }

            if (expression is UnaryOperatorExpression)
            {
                UnaryOperatorExpression unaryOperator = (UnaryOperatorExpression) expression;
                // Only sign operators pass through to their operand; any other unary operator
                // rejects the expression.
                if (unaryOperator.OperatorText != "+" && unaryOperator.OperatorText != "-")
                    return false;
                return IsValidExpression(unaryOperator.Expression, ref isPrimitive);
            }

            if (expression is ParenthesizedExpression)
            {
                // Parentheses are looked through.
                return IsValidExpression(((ParenthesizedExpression) expression).Expression, ref isPrimitive);
            }

            if (expression is BinaryOperatorExpression)
            {
                // Every leaf of an arithmetic expression must itself be an integer-typed literal,
                // reference or call; isPrimitive is forced to false after each leaf, so n + 1, and
                // even 2 + 3, never count as a literal.
                foreach (LanguageElement element in DecomposeBinaryOperator(expression))
                {
                    if (!IsValidExpression(element, ref isPrimitive))
                        return false;
                    isPrimitive = false;
                }
                return true;
            }
            return IsValidType(typeName);
        }

        /// <summary>
        /// Разлагает бинарный оператор на простые элементы.
        /// </summary>
        private System.Collections.Generic.List<LanguageElement> DecomposeBinaryOperator(LanguageElement element)
        {
            // Flattens nested binary expressions into their leaf operands, left to right, removing
            // one pair of parentheses around each side before deciding; (a + 2) * b yields a, 2,
            // b, and a non-binary element comes back as a one-item list.
            System.Collections.Generic.List<LanguageElement> result = new System.Collections.Generic.List<LanguageElement>();
            if (element is BinaryOperatorExpression)
            {
                BinaryOperatorExpression binary = element as BinaryOperatorExpression;
                LanguageElement left = GetElementWithoutBrackets(binary.LeftSide);
                LanguageElement right = GetElementWithoutBrackets(binary.RightSide);
                if (left is BinaryOperatorExpression)
                {
                    foreach (LanguageElement element1 in DecomposeBinaryOperator(left))
                    {
                        result.Add(element1);
                    }
                }
                else
                {
                    result.Add(left);
                }
                if (right is BinaryOperatorExpression)
                {
                    foreach (LanguageElement element1 in DecomposeBinaryOperator(right))
                    {
                        result.Add(element1);
                    }
                }
                else
                {
                    result.Add(right);
                }
            }
            else
            {
                result.Add(element);
            }
            return result;
        }

        /// <summary>
        /// Removes one layer of parentheses only; ((a)) comes back as (a).
        /// </summary>
        private LanguageElement GetElementWithoutBrackets(LanguageElement element)
        {
            if (element is ParenthesizedExpression)
                return ((ParenthesizedExpression)element).Expression;
            return element;
        }

        private string GetTypeNamePrimitive(PrimitiveExpression primitive)
        {
            return CodeRush.Language.GetFullTypeName(primitive.PrimitiveType);
        }

        private string GetTypeNameExpression(Expression expression)
        {
            if (expression  == null)
                return string.Empty;
            // Resolving the expression must yield a type element; otherwise the name is empty,
            // which IsValidType rejects.
            ITypeElement type = expression.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            if (type == null)
                return string.Empty;
            return type.FullName;
        }

        /// <summary>
        /// Accepts only the full names of the eight integer types, signed and unsigned, from
        /// System.Byte to System.UInt64; short names such as int or Int32 do not match.
        /// </summary>
        public static bool IsValidType(string typeName)
        {
            foreach (string type in new string[] {
                "Byte", 
                "SByte", 
                "Int16", 
                "Int32", 
                "Int64", 
                "UInt16", 
                "UInt32", 
                "UInt64",
            }) 
            { 
                string fullName = "System." + type; 

                if (typeName == fullName) 
                    return true; 
            } 
            return false; 
        }

        private bool IsValidChangeVariableInBodyFor(For activeFor, string nameElement)
        {

            // The counter's uses are found through its declaration: the declared variable itself,
            // or the declaration that an assigned variable resolves to.
            IElement declarationInitializer = GetDeclarationInitializer(activeFor);
            if (declarationInitializer == null)
                return false;

            // The search is limited to the loop, and the header belongs to the loop, so uses in
            // the condition and incrementor are visited too.
            IElementCollection referenceElements = declarationInitializer.FindAllReferences(activeFor);

            if (referenceElements == null)
                return false;

            foreach (IElement referenceElement in referenceElements)
            {
                if (referenceElement == null || referenceElement.Name != nameElement)
                    continue;

                LanguageElement reference = referenceElement.ToLanguageElement();
                // One disqualifying parent is enough to reject the loop.
                if (reference != null && !IsValidParentExpression(reference.Parent, nameElement))
                    return false;
            }
            return true;
        }

        private bool IsValidParentExpression(LanguageElement element, string nameElement)
        { 
            // Judges each counter reference by its immediate parent. A call that stands as its own
            // statement, an object creation, an assignment whose left side is the counter, or a
            // post-decrement rejects the loop. Any other parent is accepted, including a call used
            // as a value.
            switch (element.ElementType)
            {
                case LanguageElementType.FunctionCallExpression:
                    if ((element as Expression).IsStatement)
                        return false;
                    break;
                case LanguageElementType.MethodCallExpression:
                    if ((element as Expression).IsStatement)
                        return false;
                    break;
                case LanguageElementType.New:
                    return false;
                case LanguageElementType.Assignment:
                    if ((element as Assignment).LeftSide.Name == nameElement)
                        return false;
                    break;
                case LanguageElementType.PostDecrement:
                    return false;
            }
            return true;
        }

        private bool IsValidCaretPosition(For activeFor, SourcePoint caret)
        {
            if (activeFor == null || caret.IsEmpty)
                return false;
            LanguageElement firstDetail = activeFor.FirstDetail;
            if (firstDetail == null)
                return false;
            // The range runs from the start of the loop statement to the start of its first detail
            // node, so the provider is offered only before the first part of the header, not
            // inside the header or the body.
            SourceRange rangeBetweenLastDetailAndStatement = new SourceRange(activeFor.Range.Start, firstDetail.Range.Start);
            return rangeBetweenLastDetailAndStatement.Contains(caret);
        }

        #region GetReverseFor
        private For GenerateForNextLoop(LanguageElement initializer, Expression expressionTo, Expression expressionStep, For activeFor, TextDocument document)
        {
            // BuildFor receives a condition made only from the new To expression; the result's
            // ToExpression and StepExpression are assigned explicitly further down.
            RelationalOperation condition = new RelationalOperation(expressionTo, RelationalOperator.LessThanOrEqual, expressionTo);
            //получение имени цикла
            string nameInitializer = GetNameInitializer(activeFor);
            // GetNameInitializer also re-runs IsValidExpression on the old start value, so it
            // rewrites _IsBeginPrimitive as a side effect.
            For result = ElementBuilder.BuildFor(nameInitializer, condition);
            // Overwrites the initializer at index 0 with the one that holds the new start value.
            result.Initializers[0] = initializer;
            // A counter the loop declares itself stays the loop's own: For i As Integer = 9 To 0.
            if (activeFor.ImplicitVariable != null)
            {
                result.Initializers.Clear();
                result.ImplicitVariable = initializer;
            }
            result.ToExpression = expressionTo;
            result.StepExpression = expressionStep;
            // The body statements move over unchanged.
            CopyNodes(activeFor, result);
            return result;
        }

        private For GetReverseForNextLoop(TextDocument textDocument, For activeFor)
        {
            LanguageElement initializer = GetNewInitializer(activeFor);
            if (initializer == null)
                return null;

            // The old start value becomes the new To bound, cloned so that no node is shared with
            // the old loop; For i = 0 To 10 Step 3 becomes For i = 9 To 0 Step -3.
            Expression begin = GetActiveBeginExpression(activeFor).Clone() as Expression;
            if (begin == null)
                return null;

            // Step 2 becomes -2, and a missing Step becomes -1.
            Expression step = GetNewStepExpressionForNext(activeFor);
            if (step == null)
                return null;

            return GenerateForNextLoop(initializer, begin, step, activeFor, textDocument);
        }

        private For GenerateForLoop(RelationalOperation condition, LanguageElement initializer, LanguageElement iteration, For activeFor, TextDocument document)
        {
            // The new loop gets exactly one initializer and one incrementor, matching the
            // single-initializer, single-incrementor shape that validation required.
            For result = ElementBuilder.BuildFor(condition);
            result.Initializers.Add(initializer);
            result.Incrementors.Add(iteration);
            CopyNodes(activeFor, result);
            return result;
        }

        private For GetReverseForLoop(TextDocument textDocument, For activeFor)
        {
            // Condition, start value and incrementor are each derived separately, and any null
            // aborts the rewrite; for (int i = 0; i < n; i++) becomes for (int i = n - 1; i >= 0;
            // i--).
            RelationalOperation condition = GetNewCondition(activeFor);
            if (condition == null)
                return null;
            LanguageElement initializer = GetNewInitializer(activeFor);
            if (initializer == null)
                return null;
            LanguageElement iteration = GetNewIteration(activeFor);
            if (iteration == null)
                return null;
            return GenerateForLoop(condition, initializer, iteration, activeFor, textDocument);
        }

        private LanguageElement GetActiveBeginExpression(For activeFor)
        {
            // Start value of the loop, or null when the initializer is neither a declaration nor
            // an assignment.
            LanguageElement beginExpression = null;
            LanguageElement initializer = GetLoopInitializer(activeFor);
            if (initializer is InitializedVariable)
                beginExpression = ((InitializedVariable)initializer).Expression;
            if (initializer is AssignmentExpression)
                beginExpression = ((AssignmentExpression)initializer).RightSide;
            return beginExpression;
        }

        /// <summary>
        /// Получить начальное выражение начала цикла.
        /// </summary>
        private LanguageElement GetNewInitializer(For activeFor)
        {
            LanguageElement newValue;
            if (CodeRush.Language.IsBasic)
                newValue = GetNewBeginExpressionForNext(activeFor);
            else
                newValue = GetNewBeginExpressionFor(activeFor);
            
            if (newValue == null)
                return null;

            // Keeps the shape of the old initializer, declaration or assignment, and swaps only
            // its value.
            return GetInitializer(GetLoopInitializer(activeFor), newValue);
        }

        private LanguageElement GetInitializer(LanguageElement initializer, LanguageElement newValue)
        {
            // Works on a clone, so the old loop's initializer in the current tree is not modified.
            BaseElement result = initializer.Clone();

            if (result is InitializedVariable)
            {
                InitializedVariable init = (InitializedVariable)result;
                init.Expression = (Expression) newValue;
                return init;
            }

            if (result is AssignmentExpression)
            {
                AssignmentExpression init = (AssignmentExpression)result;
                init.RightSide = (Expression) newValue;
                return init;
            }
            // Any other initializer form yields null, which aborts the rewrite.
            return null;
        }

        /// <summary>
        /// Получить новое состояние.
        /// </summary>
        private RelationalOperation GetNewCondition(For activeFor)
        {

            LanguageElement begin = GetActiveBeginExpression(activeFor);

            // The counter reference on the left of the old condition becomes the left side of the
            // new one.
            LanguageElement end = GetLeftSideCondition(activeFor);

            RelationalOperator relationalOperator;

            // A forward loop runs back down to its old start inclusively: i = 0 with i++ reverses
            // to the bound i >= 0.
            if (_IsForward)
            {
                relationalOperator = RelationalOperator.GreaterThanOrEqual;
            }
            else
            {
                // A backward loop with step one gets a strict bound one past its old start: for (i
                // = 10; i > 0; i--) reverses with i < 11.
                if (_IsStepOne)
                {
                    relationalOperator = RelationalOperator.LessThan;
                    begin = ChangeOnOne(begin, true);
                }
                else
                {
                    // With a larger step, the new start is computed from the values actually
                    // reached, and the old start stays an inclusive bound: for (i = 10; i > 0; i
                    // -= 3) reverses to i = 1; i <= 10; i += 3.
                    relationalOperator = RelationalOperator.LessThanOrEqual;
                }
            }

            // Both sides are cloned, so the new condition shares no nodes with the old loop.
            return ElementBuilder.BuildRelationalOperation(
                end.Clone(),
                relationalOperator,
                begin.Clone());

        }

        private LanguageElement GetActiveIteration(For activeFor)
        {
            // Null unless the loop has exactly one incrementor.
            if (activeFor == null || activeFor.Incrementors.Count != 1)
                return null;
            return activeFor.Incrementors[0];
        }

        private LanguageElement GetNewIteration(For activeFor)
        {
            LanguageElement iteration = GetActiveIteration(activeFor);
            if (iteration == null)
                return null;

            // i++ becomes i--, and --i becomes ++i; compound steps are rebuilt with the opposite
            // sign.
            if (iteration is UnaryOperatorExpression)
            {
                return ReverseUnaryOperator(iteration);
            }

            if (iteration is AssignmentExpression)
            {
                return ReverseAssignmentExpression(iteration);
            }

            return null;
        }

        private LanguageElement ReverseUnaryOperator(LanguageElement iteration)
        {
            if (iteration == null)
                return null;

            // At most one of the two lookups can match, because each accepts only the opposite
            // operator type.
            UnaryIncrement incrementIteration = GetIterationUnaryIncrement(iteration);
            if (incrementIteration != null)
                return incrementIteration;

            UnaryDecrement decrementIteration = GetIterationUnaryDecrement(iteration);
            if (decrementIteration != null)
                return decrementIteration;

            return null;
        }

        private UnaryIncrement GetIterationUnaryIncrement(LanguageElement iteration)
        {
            // Builds the increment that replaces a decrement, keeping the prefix or postfix form;
            // anything that is not a UnaryDecrement gives null.
            UnaryDecrement decrementOperator = iteration as UnaryDecrement;
            if (decrementOperator == null || decrementOperator.Expression == null)
                return null;
            Expression newExpression = decrementOperator.Expression.Clone() as Expression;
            if (newExpression == null)
                return null;
            return new UnaryIncrement(newExpression, decrementOperator.IsPostOperator);
        }

        private UnaryDecrement GetIterationUnaryDecrement(LanguageElement iteration)
        {
            // Mirror of GetIterationUnaryIncrement: turns an increment into a decrement.
            UnaryIncrement incrementOperator = iteration as UnaryIncrement;
            if (incrementOperator == null || incrementOperator.Expression == null)
                return null;
            Expression newExpression = incrementOperator.Expression.Clone() as Expression;
            if (newExpression == null)
                return null;
            return new UnaryDecrement(newExpression, incrementOperator.IsPostOperator);
        }

        private LanguageElement ReverseAssignmentExpression(LanguageElement iteration)
        {
            AssignmentExpression activeIteration = iteration as AssignmentExpression;
            if (activeIteration == null)
                return null;
            AssignmentExpression reverseIteration = new AssignmentExpression();
            // The left side node is reused as it is, not cloned.
            reverseIteration.LeftSide = activeIteration.LeftSide;
            long? valueStep = GetValueElement(activeIteration.RightSide);
            if (!valueStep.HasValue)
                return null;
            long value = valueStep.Value;
            // Signed change per pass: i -= 2 gives -2, and i += 3 gives 3.
            value = activeIteration.AssignmentOperator == AssignmentOperatorType.MinusAssign ? -value : value;
            // The reverse moves the other way, with the size written as a plain literal: i += 3
            // becomes i -= 3, and i -= -2 becomes i -= 2.
            reverseIteration.AssignmentOperator = value > 0 ? AssignmentOperatorType.MinusAssign : AssignmentOperatorType.PlusAssign;
            value = (Math.Abs(value));
            reverseIteration.RightSide = new PrimitiveExpression(value.ToString());
            return reverseIteration;

        }

        /// <summary>
        /// Взять сравниваемое значение в условии.
        /// </summary>
        private LanguageElement GetLeftSideCondition(For activeFor)
        {
            RelationalOperation condition = activeFor.Condition as RelationalOperation;
            if (condition == null)
                return null;
            return condition.LeftSide;
        }

        private LanguageElement GetRightSideCondition(For activeFor)
        {
            RelationalOperation condition = activeFor.Condition as RelationalOperation;
            if (condition == null)
                return null;
            return condition.RightSide;
        }

        private LanguageElement GetStepExpressionFor(For activeFor)
        {
            // The step literal of a compound incrementor; ++ and -- have none, so they give null.
            if (activeFor == null || activeFor.Incrementors.Count != 1)
                return null;

            AssignmentExpression iteration = activeFor.Incrementors[0] as AssignmentExpression;
            if (iteration == null)
                return null;
            return iteration.RightSide;
        }

        private Expression GetNewStepExpressionForNext(For activeFor)
        {
            // A missing Step counts as Step 1.
            Expression expression = activeFor.StepExpression;
            long? stepValue;
            if (expression == null)
            {
                expression = new PrimitiveExpression("1");
                stepValue = 1;
            }
            else
            {
                stepValue = GetValueElement(expression);
            }
            if (!stepValue.HasValue)
                return null;
            // A positive step is wrapped in a minus sign around the original expression, so Step 2
            // gives -2; other steps become their absolute value as a literal, so Step -2 gives 2.
            if (stepValue.Value > 0)
                return new UnaryOperatorExpression(UnaryOperatorType.Minus, expression, false);
            return new PrimitiveExpression(Math.Abs(stepValue.Value).ToString());
        }

        private LanguageElement GetNewBeginExpressionFor(For activeFor)
        {
            // The old bound from the right side of the condition, cloned.
            LanguageElement end = GetRightSideCondition(activeFor).Clone() as LanguageElement;
            // A strict bound excludes its own value, so the new start is one step inside it: i < n
            // gives n - 1, and i > 0 gives 1.
            if (_IsStepOne && _IsStrictInequality)
                return ChangeOnOne(end, !_IsForward);

            // An inclusive bound is itself the first value: i <= 9 starts the reverse at 9.
            if (_IsStepOne && !_IsStrictInequality)
                return end;

            // Other steps need the last value the loop actually reaches, which is computed as a
            // number.
            if (!_IsStepOne)
                return GetNewPrimitiveExpressionWithStep(activeFor);
            
            return null;
        }

        private LanguageElement GetNewBeginExpressionForNext(For activeFor)
        {
            // Basic To bounds are inclusive, so with step one the old To value is the new start.
            LanguageElement begin = activeFor.ToExpression.Clone() as LanguageElement;
            if (_IsStepOne)
                return begin;

            LanguageElement endExpression = activeFor.ToExpression;
            LanguageElement beginExpression = GetActiveBeginExpression(activeFor);
            LanguageElement stepExpression = activeFor.StepExpression;

            if (endExpression == null || beginExpression == null)
                return null;

            // _IsStrictInequality is still false from InitializeFields on this path, so the To
            // value is used as it is; isNegativeStep is false because the Basic Step value already
            // carries its sign.
            return GeneratePrimitiveExpressionWithStep(beginExpression, endExpression, stepExpression, false);
        }

        private LanguageElement GetNewPrimitiveExpressionWithStep(For activeFor)
        {
            LanguageElement endExpression = GetRightSideCondition(activeFor);
            LanguageElement beginExpression = GetActiveBeginExpression(activeFor);
            LanguageElement stepExpression = GetStepExpressionFor(activeFor);

            if (endExpression == null || beginExpression == null || stepExpression == null)
                return null;

            AssignmentExpression iteration = GetActiveIteration(activeFor) as AssignmentExpression;
            if (iteration == null)
                return null;

            // A C-style step is written unsigned with -= or +=, so the sign comes from the
            // operator: i -= 3 passes step 3 with isNegativeStep true.
            bool isNegativeStep = iteration.AssignmentOperator == AssignmentOperatorType.MinusAssign;
            return GeneratePrimitiveExpressionWithStep(beginExpression, endExpression, stepExpression, isNegativeStep);
        }

        private LanguageElement GeneratePrimitiveExpressionWithStep(LanguageElement beginExpression, LanguageElement endExpression, LanguageElement stepExpression, bool isNegativeStep)
        {
            long? startBegin = GetValueElement(beginExpression);
            long? startEnd = GetValueElement(endExpression);
            // A missing step counts as one.
            long? startStep = stepExpression != null ? GetValueElement(stepExpression) : 1;

            if (!startBegin.HasValue || !startEnd.HasValue || !startStep.HasValue)
                return null;

            long begin = startBegin.Value;
            long end = startEnd.Value;
            long step = startStep.Value;
            // A strict bound turns into the last value the loop allows: < 10 becomes 9, and > 0
            // becomes 1.
            if (_IsStrictInequality)
                end += _IsForward ? -1 : 1;

            step = isNegativeStep ? -step : step;

            return new PrimitiveExpression(
                CalculateNewBeginValue(
                begin, end, step).ToString());
        }

        /// <summary>
        /// Returns the last value reached when going from begin toward an inclusive end in steps of
        /// step. (end - begin) / step truncates toward zero: begin 0, end 9, step 3 gives 3 steps
        /// and 9; end 10 also gives 9; begin 10, end 1, step -3 gives 3 steps and 1.
        /// </summary>
        private long CalculateNewBeginValue(long begin, long end, long step)
        {
            // When the end lies behind the start in the step's direction, the loop would make no
            // passes, and the end itself is returned.
            if (begin > end && step > 0)
                return end;
            if (begin < end && step < 0)
                return end;
            long countStep = (end - begin) / step;
            return begin + step * countStep;
        }

        /// <summary>
        /// Возвращает значение выражения либо null.
        /// </summary>
        private long? GetValueElement(LanguageElement element)
        {
            // Only literals, with leading + or - signs, have a value; names, arithmetic and
            // parentheses give null, so (3) and 2 + 1 count as having no value.
            if (element is UnaryOperatorExpression)
            {
                UnaryOperatorExpression unaryExpression = (UnaryOperatorExpression)element;
                if (unaryExpression.OperatorText == "-")
                {
                    long? value = GetValueElement(unaryExpression.Expression);
                    if (!value.HasValue)
                        return null;
                    return -value.Value;
                }
                if (unaryExpression.OperatorText == "+")
                    return GetValueElement(unaryExpression.Expression);
            }
            // Convert.ToInt64 widens the literal's value to long.
            if (element is PrimitiveExpression)
                return Convert.ToInt64(((PrimitiveExpression)element).PrimitiveValue);

            return null;
        }
        #endregion

        #region Tools

        //Копирует тело исходного цикла в тело обращённого цикла
        private void CopyNodes(For startingFor, For reversedFor)
        {
            // Collects the old body's statements into a fresh collection, so AddNodes receives its
            // own list rather than the old loop's Nodes; the statements themselves are not cloned.
            LanguageElementCollection nodesClone = new LanguageElementCollection();
            foreach (LanguageElement element in startingFor.Nodes)
            {
                nodesClone.Add(element);
            }
            CodeRush.Language.GetActiveElementBuilder().AddNodes(reversedFor, nodesClone);
            // The body keeps its braces, or their absence.
            reversedFor.HasDelimitedBlock = startingFor.HasDelimitedBlock;
        }

        private string GetElementCode(LanguageElement element)
        {
            // Puts the TextCommands.Caret marker in front of the generated code;
            // ReplaceActiveForByReverse inserts the result as a text expansion, which interprets
            // such markers.
            return TextCommands.Caret + CodeRush.Language.GenerateElement(element);
        }

        private void RemoveElement(LanguageElement element, TextDocument document)
        {
            if (element == null || document == null)
                return;

            // The range is bound to the document so it follows text changes during the deletion,
            // and its bindings are dropped afterward.
            SourceRange range = element.Range;
            range.BindToCode(document);
            document.DeleteText(range);
            range.RemoveAllBindings();
        }

        /// <summary>
        /// The loop's one initializer, or the counter a Basic loop declares itself (For i As Integer = 0 To 9).
        /// </summary>
        private LanguageElement GetLoopInitializer(For activeFor)
        {
            // More than one initializer yields null, which makes GetNameInitializer return an
            // empty name and rejects the loop.
            if (activeFor.Initializers.Count > 0)
                return activeFor.Initializers.Count == 1 ? activeFor.Initializers[0] : null;
            // With no initializers, the implicit counter is used, and it may be null.
            return activeFor.ImplicitVariable;
        }

        private IElement GetDeclarationInitializer(For activeFor)
        {
            LanguageElement initializer = GetLoopInitializer(activeFor);
            if (initializer == null)
                return null;
            // A declaration serves as its own declaration.
            if (initializer is InitializedVariable)
                return initializer;
            // For i = 0, the declaration of i is looked up, so that all its references can be
            // found.
            if (initializer is AssignmentExpression)
                return ((AssignmentExpression)initializer).LeftSide.GetDeclaration();
            return null;
        }

        #endregion

        #region ChangeOnOne

        /// <summary>
        /// Builds an expression one greater (isDoGreat true) or one smaller than the given one,
        /// folding literal arithmetic where it can, and returns null for kinds it does not handle.
        /// The order of the checks matters: a unary expression with no constant value is caught
        /// before the literal case, which would give null for it.
        /// </summary>
        private LanguageElement ChangeOnOne(LanguageElement element, bool isDoGreat)
        {

            // -n becomes -n + 1 or -n - 1.
            if (element is UnaryOperatorExpression && !GetValueElement(element).HasValue)
                return ChangeOnOneNotValue(element, isDoGreat);
            // Literals are computed: 5 gives 6 or 4, and 0 made smaller gives -1.
            if (element is PrimitiveExpression || element is UnaryOperatorExpression)
                return ChangeOnOneValue(element, isDoGreat);
            // Names and calls get + 1 or - 1 appended: n gives n - 1.
            if (element is ElementReferenceExpression || element is MethodCallExpression)
                return ChangeOnOneNotValue(element, isDoGreat);
            if (element is BinaryOperatorExpression)
            {
                // n + 2 made smaller folds to n + 1; other arithmetic such as a * b becomes (a *
                // b) + 1.
                if (IsSimpleBinaryOperator((BinaryOperatorExpression)element))
                    return ChangeOnOneSimpleBinaryOperator((BinaryOperatorExpression) element, isDoGreat);
                return ChangeOnOneBinaryOperator((BinaryOperatorExpression) element, isDoGreat);
            }

            // (n) is handled like n.
            if (element is ParenthesizedExpression)
                return ChangeOnOne(GetElementWithoutBrackets(element), isDoGreat);
            return null;
        }

        /// <summary>
        /// Заменет у значимого элемента(числового литерала и знака) размера
        /// </summary>
        private LanguageElement ChangeOnOneValue(LanguageElement element, bool isDoGreat)
        {
            if (element==null)
                return null;
            long? itemp = GetValueElement(element);
            if (!itemp.HasValue)
                return null;
            long oldValue = itemp.Value;
            // -3 made one greater gives -2, which is built as a minus sign around the literal 2.
            long newValue = oldValue + (isDoGreat ? 1 : -1);

            PrimitiveExpression newElement = new PrimitiveExpression(Math.Abs(newValue).ToString());
            if (newValue >= 0)
                return newElement;
            return new UnaryOperatorExpression(UnaryOperatorType.Minus, newElement, false);
        }

        private LanguageElement ChangeOnOneNotValue(LanguageElement element, bool isDoGreat)
        {
            if (element == null)
                return null;
            // Cloned, so the new expression shares no node with the original.
            Expression oldValue = (Expression)((BaseElement)element).Clone();
            if (oldValue == null)
                return null;

            PrimitiveExpression step =
                new PrimitiveExpression("1");
            BinaryOperatorType resultOperator = isDoGreat ? BinaryOperatorType.Add : BinaryOperatorType.Subtract;
            return new BinaryOperatorExpression(oldValue, resultOperator, step);
        }

        private bool IsSimpleBinaryOperator (BinaryOperatorExpression binaryOperator)
        {
            if (binaryOperator == null)
                return false;
            // Only + and - can be folded, and at least one side must be a literal or a unary
            // expression; n + -m passes here, but it has no constant side, so
            // ChangeOnOneSimpleBinaryOperator then returns null.
            if (binaryOperator.BinaryOperator != BinaryOperatorType.Add &&
                binaryOperator.BinaryOperator != BinaryOperatorType.Subtract)
                return false;
            LanguageElement right = binaryOperator.RightSide;
            LanguageElement left = binaryOperator.LeftSide;
            if ((left is PrimitiveExpression || left is UnaryOperatorExpression)
                || (right is PrimitiveExpression || right is UnaryOperatorExpression))
                return true;
            return false;
        }

        private Expression GetPartSimpleBinary(BinaryOperatorExpression binaryOperator ,bool isRight,bool isDoGreat, out bool hasValue, out long changedValue)
        {
            hasValue = false;
            changedValue = 0;
            if (binaryOperator == null)
                return null;
            // Clones the requested side; when that side is constant, its value becomes a signed
            // term, with a subtracted right side counting negative, and the ±1 is added to it.
            Expression part = isRight ? (Expression)((BaseElement)binaryOperator.RightSide).Clone() : (Expression)((BaseElement)binaryOperator.LeftSide).Clone();
            long? itemp = GetValueElement(part);
            if (itemp.HasValue)
            {
                changedValue = itemp.Value;
                // For n - 3, the right side counts as -3, and making the whole one greater turns
                // it into -2.
                if (isRight && binaryOperator.BinaryOperator == BinaryOperatorType.Subtract)
                    changedValue = -changedValue; 
                changedValue = changedValue + (isDoGreat ? 1 : -1);
            }
            hasValue = itemp.HasValue;
            return part;
        }

        private LanguageElement ChangeOnOneSimpleBinaryOperator(BinaryOperatorExpression binaryOperator, bool isDoGreat)
        {
            if (binaryOperator == null)
                return null;

            bool isCalculatedLeft, isCalculatedRight;
            long changedValueLeft, changedValueRight;

            // Both sides are computed with the ±1 applied; the cases below decide which side
            // absorbs it.
            Expression expressionRight = GetPartSimpleBinary(binaryOperator, true, isDoGreat, out isCalculatedRight,
                                                             out changedValueRight);
            Expression expressionLeft = GetPartSimpleBinary(binaryOperator, false, isDoGreat, out isCalculatedLeft,
                                                              out changedValueLeft);
            // Without a constant side there is nothing to fold.
            if (expressionLeft == null || expressionRight == null || (!isCalculatedLeft && !isCalculatedRight))
                return null;

            // The adjusted constant cancels out: n - 1 made one greater is just n.
            if (isCalculatedRight && changedValueRight == 0)
                return expressionLeft;
            // The left constant cancels out: -1 + n made one greater is n, and -1 - n becomes -n.
            if (isCalculatedLeft && changedValueLeft == 0)
            {
                if (binaryOperator.BinaryOperator == BinaryOperatorType.Subtract)
                    return new UnaryOperatorExpression(UnaryOperatorType.Minus, expressionRight, false);
                return expressionRight;
            }
            // Only the right side is constant: n - 3 made one smaller gives -4, written as n - 4.
            if (!isCalculatedLeft)
            {
                BinaryOperatorType newOperator = changedValueRight > 0 ? BinaryOperatorType.Add : BinaryOperatorType.Subtract;
                return new BinaryOperatorExpression(expressionLeft, newOperator, GenerateExpressionByValue(Math.Abs(changedValueRight)));
            }

            // Only the left side is constant: 5 - n made one greater gives 6 - n, keeping the
            // original operator.
            if (!isCalculatedRight)
                return new BinaryOperatorExpression(GenerateExpressionByValue(changedValueLeft), binaryOperator.BinaryOperator, expressionRight);
            // Both sides are constant: the left keeps the ±1 and the right side's adjustment is
            // undone, so 2 - 3 made one greater gives 3 - 3.
            changedValueRight -= isDoGreat ? 1 : -1;
            BinaryOperatorType curretnOperator = changedValueRight >= 0 ? BinaryOperatorType.Add : BinaryOperatorType.Subtract;
            return new BinaryOperatorExpression(GenerateExpressionByValue(changedValueLeft), curretnOperator, GenerateExpressionByValue(Math.Abs(changedValueRight)));
        }

        private LanguageElement ChangeOnOneBinaryOperator(BinaryOperatorExpression binaryOperator, bool isDoGreat)
        {
            if (binaryOperator == null)
                return null;
            Expression binary = (Expression)((BaseElement) binaryOperator).Clone();

            if (binary == null)
                return null;
            
            // Parenthesizes the whole expression before appending, so a * b made one smaller reads
            // (a * b) - 1.
            ParenthesizedExpression binaryCortage = new ParenthesizedExpression(binary);
            BinaryOperatorType resultOperator = isDoGreat ? BinaryOperatorType.Add : BinaryOperatorType.Subtract;
            PrimitiveExpression step =
                new PrimitiveExpression("1");
            return new BinaryOperatorExpression(binaryCortage,
                                                resultOperator,
                                                step);
        }

        private Expression GenerateExpressionByValue(long value)
        {
            // A negative value becomes a unary minus node over its absolute value, so -4 is a
            // minus sign over the literal 4.
            if (value >= 0)
                return new PrimitiveExpression(value.ToString());
            PrimitiveExpression primitive = new PrimitiveExpression(Math.Abs(value).ToString());
            return new UnaryOperatorExpression(UnaryOperatorType.Minus, primitive, false);
        }
        #endregion

        #region GenerateAndReplaceText

        /// <summary>
        /// Производит реализацию рефакторинга.
        /// </summary>
        private void ReplaceActiveForByReverse(For activeFor, For reverseFor, TextDocument document)
        {
            string result = CodeRush.StrUtil.RemoveLastLineTerminator(GetElementCode(reverseFor));
            // The start point is taken before the old loop is deleted, and the new code is
            // inserted there, so the reversed loop takes the old one's place.
            SourcePoint selectionPoint = activeFor.Range.Start;
            RemoveElement(activeFor, document);
            CodeRush.TextExpansions.Insert(document, selectionPoint, result, false, true);
        }

        private void ApplyRefactoring(For activeFor, TextDocument textDocument)
        {
            // Reads the flags left by the latest availability check; this path does not reset them
            // first.
            For reverseFor;
            if (CodeRush.Language.IsBasic)
                reverseFor = GetReverseForNextLoop(textDocument, activeFor);
            else
                reverseFor = GetReverseForLoop(textDocument, activeFor);

            // A null result, from any part that could not be built, leaves the document unchanged.
            if (reverseFor == null)
                return;
            ReplaceActiveForByReverse(activeFor, reverseFor, textDocument);
        }

        #endregion

        #region Events
        void cpReverseForLoop_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            // Every check starts from default flags, and the preview and apply handlers later read
            // what this check recorded.
            InitializeFields();
            ea.Available = IsAvailable(ea.Element, ea.SelectionExists, ea.Caret);
        }

        void cpReverseForLoop_Apply(object sender, ApplyContentEventArgs ea)
        {
            For activeFor = ea.Element as For;
            if (activeFor == null)
                return;
            ApplyRefactoring(activeFor, ea.TextDocument);
        }

        void cpReverseForLoop_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            For activeFor = ea.Element as For;
            if (activeFor == null)
                return;
            // Builds the same reversed loop as Apply, but keeps only its first generated line as
            // text.
            string code = GetNewForString(activeFor, ea.TextDocument);

            SourceRange range = GetPreviewRange(activeFor);
            if (string.IsNullOrEmpty(code) || range.IsEmpty)
                return;
            // The new first line is shown at the top of the old header's range, and that range is
            // then struck through.
            ea.AddCodePreview(range.Top, code);

            ea.AddStrikethrough(range);
        }

        private string GetNewForString(For activeFor, TextDocument textDocument)
        {
            For reverseFor;
            if (CodeRush.Language.IsBasic)
                reverseFor = GetReverseForNextLoop(textDocument, activeFor);
            else
                reverseFor = GetReverseForLoop(textDocument, activeFor);

            if (reverseFor == null)
                return string.Empty;
            return GetPreviewString(reverseFor);
        }



        private string GetPreviewString(For reverseFor)
        {
            //Генерация строки кода
            string result = CodeRush.Language.GenerateElement(reverseFor);
            // The preview covers only the old header range, so only the first line of the
            // generated loop is kept.
            result = CodeRush.StrUtil.GetLineText(result, 0);
            result = CodeRush.StrUtil.RemoveLastLineTerminator(result);
            return result;
        }

        private SourceRange GetPreviewRange(For activeFor)
        {
            SourcePoint start = activeFor.Range.Start;
            SourcePoint end;
            // For a Basic loop with a Next expression list, the range ends at the Step expression,
            // or at the To expression when there is no Step; otherwise it ends at the last detail
            // node.
            if (CodeRush.Language.IsBasic && activeFor.NextExpressionList != NodeList.Empty)
            {
                LanguageElement last = activeFor.StepExpression;
                if (last == null)
                    last = activeFor.ToExpression;
                if (last == null)
                    return SourceRange.Empty;
                end = last.Range.End;
            }
            else
                end = (activeFor.DetailNodes[activeFor.DetailNodeCount - 1] as LanguageElement).Range.End;
            return new SourceRange(start, end);
        }
        #endregion

        public ReverseForLoopPlugIn()
        {
            //
            // Required for Windows.Forms Class Composition Designer support
            //
            InitializeComponent();
        }

        #region User Interface Text Loader

        public void LoadUserInterfaceText()
        {
        }

        /// <summary>
        /// Fetches the active language's element builder on first use and caches it until
        /// InitializeFields clears the cache.
        /// </summary>
        ElementBuilder ElementBuilder
        {
            get { return _ElementBuilder ?? (_ElementBuilder = CodeRush.Language.GetActiveElementBuilder()); }
        }

        #endregion

        #region Component Designer generated code


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the code provider and subscribes the availability, preview and apply handlers;
        /// NeedsSelection is false, in line with IsAvailable rejecting any selection.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.cpReverseForLoop = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cpReverseForLoop)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cpReverseForLoop
            // 
            this.cpReverseForLoop.ActionHintText = "";
            this.cpReverseForLoop.AutoActivate = true;
            this.cpReverseForLoop.AutoUndo = true;
            this.cpReverseForLoop.Description = "Inverts the for loop, converting it to an reversed incrementing/decrementing for" +
    "-loop.";
            this.cpReverseForLoop.NeedsSelection = false;
            this.cpReverseForLoop.ProviderName = "Reverse For Loop";
            this.cpReverseForLoop.Register = true;
            this.cpReverseForLoop.SupportsAsyncMode = false;
            this.cpReverseForLoop.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpReverseForLoop_Apply);
            this.cpReverseForLoop.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpReverseForLoop_CheckAvailability);
            this.cpReverseForLoop.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpReverseForLoop_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.cpReverseForLoop)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        /// <summary>
        /// Designer container that owns the code provider and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The code provider whose CheckAvailability, PreparePreview and Apply events drive this
        /// class.
        /// </summary>
        private DevExpress.CodeRush.Core.CodeProvider cpReverseForLoop;
        #endregion
    }
}
