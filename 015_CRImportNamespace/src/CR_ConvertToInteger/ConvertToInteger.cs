/*
 * Offers a CodeRush refactoring that wraps a floating-point expression in Math.Floor, Math.Ceiling
 * or Math.Round and casts the result to int. CheckAvailability, Apply and PreparePreview each
 * start by searching for the convertible element with GetPossibleConvertElement, so all three
 * agree on what is replaced. That search tries three shapes in turn: an operand of an int-valued
 * binary expression, a call argument that could take an int instead, or the right side of an int
 * declaration, assignment or return. The chosen submenu item's name is parsed back into
 * ConversionType, and the generated text replaces the element's range.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;

namespace CR_ConvertToInteger
{
    public partial class ConvertToInteger : StandardPlugIn
    {
        // Fields
        private static Color StrikeThroughColor = Color.FromArgb(166, 0xff, 0x13, 0x13);
        /// <summary>
        /// Container that owns cpConvertToInteger, so disposing it in Dispose also disposes the
        /// provider.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private DevExpress.CodeRush.Core.CodeProvider cpConvertToInteger;
        // Constants
        const String STR_SystemInt32 = "System.Int32";
        /// <summary>
        /// Floating-point type names accepted by IsExpressionFloat; STR_SystemInt32 is the integer
        /// type that every left side, operand and parameter is checked against.
        /// </summary>
        const String STR_SystemDecimal = "System.Decimal";
        const String STR_SystemDouble = "System.Double";
        const String STR_SystemSingle = "System.Single";
        // Enums
        public enum ConversionType { None, Floor, Ceiling, Round }

        /// <summary>
        /// Builds the provider and subscribes its Apply, CheckAvailability and PreparePreview
        /// handlers through InitializeComponent.
        /// </summary>
        public ConvertToInteger()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup: the provider is configured between BeginInit and EndInit so its
        /// properties and event handlers are applied as one batch before registration.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConvertToInteger));
            this.cpConvertToInteger = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cpConvertToInteger)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cpConvertToInteger
            // 
            this.cpConvertToInteger.ActionHintText = "Convert To Integer";
            this.cpConvertToInteger.AutoActivate = true;
            this.cpConvertToInteger.AutoUndo = true;
            this.cpConvertToInteger.Description = "Converts this expression to an integer, using a call to Math.Ceiling() (or Math.Floor() or Math.Round()).";
            this.cpConvertToInteger.NeedsSelection = false;
            this.cpConvertToInteger.ProviderName = "Convert to Integer";
            this.cpConvertToInteger.Register = true;
            this.cpConvertToInteger.SupportsAsyncMode = false;
            this.cpConvertToInteger.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpConvertToInteger_Apply);
            this.cpConvertToInteger.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpConvertToInteger_CheckAvailability);
            this.cpConvertToInteger.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpConvertToInteger_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.cpConvertToInteger)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        // Overriden methods
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// Walks from element up the Parent chain and reports whether parent is reached before
        /// scope or the root. Element itself counts as a match, and scope is never tested, so
        /// passing parent == scope yields false.
        /// </summary>
        private bool IsParentForElement(LanguageElement scope, LanguageElement element, LanguageElement parent)
        {
            if (element == null || parent == null)
                return false;
            LanguageElement parentToTest = element;
            while (parentToTest != null && parentToTest != scope)
            {
                if (parentToTest == parent)
                    return true;
                parentToTest = parentToTest.Parent;
            }
            return false;
        }
        /// <summary>
        /// True for float, decimal or double expressions; these are the only types the refactoring
        /// will wrap.
        /// </summary>
        private bool IsExpressionFloat(Expression expression)
        {
            if (expression == null)
                return false;
            return expression.Is(STR_SystemSingle) || expression.Is(STR_SystemDecimal) || expression.Is(STR_SystemDouble);
        }
        /// <summary>
        /// The active side is the left operand only when the active element lies inside it; in
        /// every other case, including a caret on the operator itself, the right operand is treated
        /// as active.
        /// </summary>
        private void GetExpressionSides(BinaryOperatorExpression binaryExpression, LanguageElement activeElement, out Expression activeSide, out Expression notActiveSide)
        {
            activeSide = null;
            notActiveSide = null;
            if (binaryExpression == null || activeElement == null)
                return;
            Expression leftSide = binaryExpression.LeftSide;
            Expression rightSide = binaryExpression.RightSide;
            if (IsParentForElement(binaryExpression, activeElement, leftSide))
            {
                activeSide = leftSide;
                notActiveSide = rightSide;
            }
            else
            {
                activeSide = rightSide;
                notActiveSide = leftSide;
            }
        }
        /// <summary>
        /// Decides whether the binary expression's value is consumed as an int, climbing through
        /// enclosing binary expressions. Example for int r = d * n + m with int n and m: the parent
        /// of d * n is (d * n) + m, whose other side m is int, so the check recurses; that
        /// expression's parent is the int declaration, so the result is true.
        /// </summary>
        private bool ExpectedIntegerBinaryExpression(BinaryOperatorExpression binaryExpression)
        {
            if (binaryExpression == null)
                return false;
            LanguageElement parentAsStatementOrVariable = binaryExpression.Parent;
            if (parentAsStatementOrVariable == null)
                return false;
            Assignment assignmentParent = parentAsStatementOrVariable as Assignment;
            if (assignmentParent != null)
                return assignmentParent.LeftSide != null && assignmentParent.LeftSide.Is(STR_SystemInt32);
            InitializedVariable initializedVariableParent = parentAsStatementOrVariable as InitializedVariable;
            if (initializedVariableParent != null)
                return initializedVariableParent.MemberTypeReference != null && initializedVariableParent.MemberTypeReference.Is(STR_SystemInt32);
            BinaryOperatorExpression binaryExpressionParent = parentAsStatementOrVariable as BinaryOperatorExpression;
            if (binaryExpressionParent != null)
            {
                // The sibling operand of the enclosing expression must be int; the operator kind
                // is not inspected.
                if (binaryExpressionParent.LeftSide == binaryExpression)
                {
                    if (binaryExpressionParent.RightSide == null || !binaryExpressionParent.RightSide.Is(STR_SystemInt32))
                        return false;
                }
                else if (binaryExpressionParent.RightSide == binaryExpression)
                {
                    if (binaryExpressionParent.LeftSide == null || !binaryExpressionParent.LeftSide.Is(STR_SystemInt32))
                        return false;
                }
                else
                    return false;
                return ExpectedIntegerBinaryExpression(binaryExpressionParent);
            }
            return false;
        }
        /// <summary>
        /// Uses the nearest enclosing binary expression. The caret's side must be floating-point,
        /// the other side a non-literal int, and the whole expression must be expected as an int.
        /// </summary>
        private LanguageElement GetPossibleConvertExpressionPart(LanguageElement activeElement)
        {
            if (activeElement == null)
                return null;
            BinaryOperatorExpression binaryExpression = activeElement.GetParent(LanguageElementType.BinaryOperatorExpression) as BinaryOperatorExpression;
            if (binaryExpression == null)
                return null;
            Expression activeSide, notActiveSide;
            GetExpressionSides(binaryExpression, activeElement, out activeSide, out notActiveSide);
            if (activeSide == null || notActiveSide == null)
                return null;
            // Literal operands are rejected even when their type is int, so d * 2 is not offered
            // here, though it may still match as a whole statement right side.
            if (notActiveSide is PrimitiveExpression || !notActiveSide.Is(STR_SystemInt32))
                return null;
            if (!(IsExpressionFloat(activeSide) && ExpectedIntegerBinaryExpression(binaryExpression)) )
                return null;
            return activeSide;
        }
        /// <summary>
        /// Normalizes the two call node kinds to their argument list; any other element, including
        /// null, gives null.
        /// </summary>
        private ExpressionCollection GetArguments(LanguageElement methodCall)
        {
            if (methodCall is MethodCall)
                return ((MethodCall)methodCall).Arguments;
            if (methodCall is MethodCallExpression)
                return ((MethodCallExpression)methodCall).Arguments;
            return null;
        }
        /// <summary>
        /// Returns the first argument that contains the active element and its index, or null with
        /// -1 when none does.
        /// </summary>
        private Expression GetActiveArgument(LanguageElement methodCall, LanguageElement activeElement, out int argumentNumber)
        {
            argumentNumber = -1;
            ExpressionCollection arguments = GetArguments(methodCall);
            if (arguments == null || arguments.Count == 0)
                return null;
            for (int i = 0; i < arguments.Count; i++)
            {
                Expression argument = arguments[i];
                if(argument != null)
                    if (IsParentForElement(methodCall, activeElement, argument))
                    {
                       argumentNumber =  i;
                       return argument;
                    }
            }
            return null;
        }
        /// <summary>
        /// Resolves the call as if the chosen argument were an int: a clone of the call gets the
        /// original's parent so resolution sees the same context, each argument is wrapped in a
        /// cast, int at argumentNumber and a dynamic type elsewhere, and GetDeclaration looks up
        /// the matching member. A non-null result means some overload accepts an int in that
        /// position.
        /// </summary>
        private IElement GetPossibleMethodDeclaration(LanguageElement methodCall, int argumentNumber)
        {
            if (methodCall == null)
                return null;
            LanguageElement methodCallClone = methodCall.Clone() as LanguageElement;
            if (methodCallClone == null)
                return null;
            methodCallClone.SetParent(methodCall.Parent);
            ExpressionCollection arguments = GetArguments(methodCallClone);
            if (arguments == null || arguments.Count <= argumentNumber)
                return null;
            for (int i = 0; i < arguments.Count; i++)
            {
                Expression argument = arguments[i];
                TypeReferenceExpression typeExpresion = null;
                if (i == argumentNumber)
                    typeExpresion = new TypeReferenceExpression(STR_SystemInt32);
                else
                {
                    typeExpresion = new TypeReferenceExpression();
                    typeExpresion.IsDynamic = true;
                }
                TypeCastExpression cast = new TypeCastExpression(typeExpresion, argument);
                arguments[i] = cast;
            }
            return methodCallClone.GetDeclaration();
        }
        private LanguageElement GetPossibleConvertMethodCallArgument(LanguageElement activeElement)
        {
            // Takes the nearest enclosing call of either kind; when there is none, GetArguments
            // returns null and the argument search ends with null.
            LanguageElement methodCall = activeElement.GetParent(LanguageElementType.MethodCall, LanguageElementType.MethodCallExpression);
            int argumentNumber;
            Expression argument = GetActiveArgument(methodCall, activeElement, out argumentNumber);
            // A floating-point argument where the call, with an integer in its place, finds a declaration.
            if (argument == null || !IsExpressionFloat(argument) || GetPossibleMethodDeclaration(methodCall, argumentNumber) == null)
                return null;
            return argument;
        }
        /// <summary>
        /// True for an int variable declaration, an assignment to an int target, or a return inside
        /// a method returning int. A return inside a property gives false, because only Method
        /// parents are accepted.
        /// </summary>
        private bool LeftSideIsInteger(LanguageElement statement)
        {
            if (statement == null)
                return false;
            InitializedVariable initializedVariable = statement as InitializedVariable;
            if (initializedVariable != null)
                return initializedVariable.Is(STR_SystemInt32);
            Assignment assignment = statement as Assignment;
            if (assignment != null)
                return assignment.LeftSide.Is(STR_SystemInt32);
            Return returnStatement = statement as Return;
            if (returnStatement != null)
            {
                Method parentMethod = returnStatement.GetParentMethodOrProperty() as Method;
                return parentMethod != null && parentMethod.Is(STR_SystemInt32);
            }
            return false;
        }
        /// <summary>
        /// Extracts the value being stored or returned for the same three statement kinds that
        /// LeftSideIsInteger recognizes; any other element gives null.
        /// </summary>
        private static Expression GetRightSide(LanguageElement statement)
        {
            InitializedVariable initializedVariable = statement as InitializedVariable;
            if (initializedVariable != null)
                return initializedVariable.Expression;
            Assignment assignment = statement as Assignment;
            if (assignment != null)
                return assignment.Expression;
            Return returnStatement = statement as Return;
            if (returnStatement != null)
                return returnStatement.Expression;
            return null;
        }
        private bool RightSideIsFloat(LanguageElement element)
        {
            Expression expression = GetRightSide(element);
            if (expression == null)
                return false;
            return IsExpressionFloat(expression);
        }
        /// <summary>
        /// Statement-level fallback: the entire right side of an int declaration, assignment or
        /// return becomes the element to wrap when it is floating-point.
        /// </summary>
        private LanguageElement GetPossibleConvertStatementRightSide(LanguageElement activeElement)
        {
            if (activeElement == null)
                return null;
            LanguageElement statement = activeElement.GetParentStatementOrVariable();
            if (LeftSideIsInteger(statement) && RightSideIsFloat(statement))
                return GetRightSide(statement);
            return null;
        }
        /// <summary>
        /// Order sets priority: the narrowest match, a binary operand, wins over a call argument,
        /// which wins over the whole right side.
        /// </summary>
        private LanguageElement GetPossibleConvertElement(LanguageElement activeElement)
        {
            if (activeElement == null)
                return null;
            LanguageElement convertible = GetPossibleConvertExpressionPart(activeElement);
            if (convertible != null)
                return convertible;
            convertible = GetPossibleConvertMethodCallArgument(activeElement);
            if (convertible != null)
                return convertible;
            convertible = GetPossibleConvertStatementRightSide(activeElement);
            return convertible;
        }
        /// <summary>
        /// Item names are the ConversionType member names so GetConversionType can parse the
        /// selection back with Enum.Parse; the captions show the Math method that will be called.
        /// </summary>
        private void AddSubMenuItems(CheckContentAvailabilityEventArgs ea)
        {
            ea.AddSubMenuItem(ConversionType.Floor.ToString(), "Math.Floor", String.Empty);
            ea.AddSubMenuItem(ConversionType.Ceiling.ToString(), "Math.Ceiling", String.Empty);
            ea.AddSubMenuItem(ConversionType.Round.ToString(), "Math.Round", String.Empty);
        }
        /// <summary>
        /// In Visual Basic the offer depends on Option Strict: with it Off, or with no file node,
        /// nothing is offered. When a selection exists it must exactly cover the convertible
        /// element's range.
        /// </summary>
        private bool CanConvertToInteger(LanguageElement activeElement, bool selectionExists, SourceRange selection)
        {
            if (activeElement == null)
                return false;
            if (CodeRush.Language.IsBasic)
            {
                var sourceFile = activeElement.FileNode;
                if (sourceFile == null || sourceFile.OptionStrict == OptionStrict.Off)
                    return false;
            }
            LanguageElement convertibleElement = GetPossibleConvertElement(activeElement);
            if (convertibleElement == null)
                return false;
            if (!selectionExists)
                return true;
            return !selection.IsEmpty && selection == convertibleElement.Range;
        }
        /// <summary>
        /// Marks the copied element text inside the generated code: a caret before it and, with a
        /// selection, a block anchor after it. The anchor goes in first so insertIndex still points
        /// at the element when the caret is inserted. Example: code (int)Math.Floor(d * 2) with
        /// element d * 2 gives index 16, anchor at 21, then caret at 16. When the text cannot be
        /// found, the code is returned unmarked.
        /// </summary>
        private String InsertCommandsInCode(String code, LanguageElement element, TextDocument document, bool selectionExists)
        {
            if (String.IsNullOrEmpty(code) || element == null || document == null)
                return String.Empty;
            String elementText = document.GetText(element.Range);
            if (String.IsNullOrEmpty(elementText))
                return code;
            int insertIndex = code.LastIndexOf(elementText);
            if (insertIndex < 0)
                return code;
            if(selectionExists)
                code = code.Insert(insertIndex + elementText.Length, TextCommands.BlockAnchor);
            return code.Insert(insertIndex, TextCommands.Caret);
        }
        /// <summary>
        /// Builds Math.&lt;kind&gt;(expr) around a clone, so the live syntax tree is not
        /// reparented, then wraps it in CInt for Visual Basic or an (int) cast spelled with the
        /// language's simple type name, and renders it as text.
        /// </summary>
        private string GetConvertFromFloatCode(Expression expression, ConversionType converstionType)
        {
            Expression cloneExpression = expression.Clone() as Expression;
            MethodCallExpression methodCallExpression = new MethodCallExpression(new MethodReferenceExpression(String.Format("Math.{0}", converstionType.ToString()), SourceRange.Empty));
            methodCallExpression.AddArgument(cloneExpression);
            TypeCastExpression castExpression = null;
            if (CodeRush.Language.IsBasic)
                castExpression = new CastTargetExpression(STR_SystemInt32, "CInt", methodCallExpression.Range, methodCallExpression);
            else
                castExpression = new TypeCastExpression(new TypeReferenceExpression(CodeRush.Language.GetSimpleTypeName(STR_SystemInt32)), methodCallExpression);
            return CodeRush.Language.GenerateElement(castExpression);
        }
        private string GetConvertToIntegerCode(LanguageElement convertElement, ConversionType converstionType)
        {
            Expression expression = convertElement as Expression;
            if (expression == null)
                return String.Empty;
            return GetConvertFromFloatCode(expression, converstionType);
        }
        /// <summary>
        /// Relies on the item names set by AddSubMenuItems; a name outside the enum would make
        /// Enum.Parse throw.
        /// </summary>
        private ConversionType GetConversionType(SubMenuItem selectedSubMenuItem)
        {
            if (selectedSubMenuItem == null)
                return ConversionType.None;
            return (ConversionType)Enum.Parse(typeof(ConversionType), selectedSubMenuItem.Name);
        }
        /// <summary>
        /// Recomputes the convertible element rather than trusting the availability check, then
        /// replaces its text with the marked-up code.
        /// </summary>
        private void ApplyRefactoring(LanguageElement activeElement, TextDocument document, SubMenuItem selectedSubMenuItem, bool selectionExists)
        {
            if(activeElement == null || document == null || selectedSubMenuItem == null)
                return;
            LanguageElement convertibleElement = GetPossibleConvertElement(activeElement);
            if (convertibleElement == null)
                return;
            ConversionType converstionType = GetConversionType(selectedSubMenuItem);
            if (converstionType == ConversionType.None)
                return;
            String code = GetConvertToIntegerCode(convertibleElement, converstionType);
            code = InsertCommandsInCode(code, convertibleElement, document, selectionExists);
            if (String.IsNullOrEmpty(code))
                return;
            // The start point is captured before deletion, because the element's range no longer
            // describes the text afterwards.
            SourceRange range = convertibleElement.Range;
            SourcePoint location = range.Start;
            document.DeleteText(range);
            // Inserted as a text expansion so the caret and block-anchor commands are processed
            // rather than left in the code as literal text.
            CodeRush.TextExpansions.Insert(document, location, code, false, true);
            // Math lives in System, so the namespace reference is declared for the generated call.
            CodeRush.Source.DeclareNamespaceReference("System");
        }
        /// <summary>
        /// Submenu items are only added when the conversion is available, so Apply and
        /// PreparePreview always receive one of the three names.
        /// </summary>
        private void cpConvertToInteger_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            bool available = CanConvertToInteger(ea.Element, ea.SelectionExists, ea.SelectionRange);
            if (available)
                AddSubMenuItems(ea);
            ea.Available = available;
        }
        private void cpConvertToInteger_Apply(object sender, ApplyContentEventArgs ea)
        {
            ApplyRefactoring(ea.Element, ea.TextDocument, ea.SelectedSubMenuItem, ea.SelectionExists);
        }
        private void cpConvertToInteger_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea);
        }
        /// <summary>
        /// Shows the generated code without caret commands above the element's range and strikes
        /// through the original text; a missing element or no conversion kind shows nothing.
        /// </summary>
        private void PreparePreview(PrepareContentPreviewEventArgs ea)
        {
            LanguageElement convertibleElement = GetPossibleConvertElement(ea.Element);
            if (convertibleElement == null)
                return;
            ConversionType converstionType = GetConversionType(ea.SelectedSubMenuItem);
            if (converstionType == ConversionType.None)
                return;
            String code = GetConvertToIntegerCode(convertibleElement, converstionType);
            SourceRange range = convertibleElement.Range;
            ea.AddCodePreview(range.Top, code);
            ea.AddStrikethrough(range);
        }
    }
}
