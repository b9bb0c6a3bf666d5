/*
 * Turns a local constant into a constant at class, struct or module level. The local constant's
 * value must be a literal, a reference to a type-level constant, or a binary expression built from
 * these. The availability check resets the per-run fields and checks the caret. Apply then picks a
 * unique name, queues replacements for other matching literals in the scope, works out where the
 * new constant goes and its text, renames the local references, deletes the local declaration and
 * inserts the new one. If replacements were queued, the change representor runs them; otherwise,
 * and when it stops or is cancelled, the new constant and its references become linked
 * identifiers. The private fields carry state between these steps, so their order matters.
 */
using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_PromoteConstantToClass
{
    public class PromoteConstantToClassPlugIn : StandardPlugIn
    {
        private DevExpress.Refactor.Core.RefactoringProvider rpPromoteConstant;
        private DevExpress.CodeRush.PlugInCore.ChangeRepresentor crPromoteConstant;
        private System.ComponentModel.IContainer components;

        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        /// <summary>
        /// InitializeComponent must run first, because LoadUserInterfaceText writes to
        /// rpPromoteConstant, which is only created there.
        /// </summary>
        public PromoteConstantToClassPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Sets the display name and replaces the description and hint text assigned in
        /// InitializeComponent with the values from
        /// DevExpress.Refactor.Core.UI.PromoteConstantToClass.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            this.rpPromoteConstant.DisplayName = DevExpress.Refactor.Core.UI.PromoteConstantToClass.Name;
            this.rpPromoteConstant.Description = DevExpress.Refactor.Core.UI.PromoteConstantToClass.Description;
            this.rpPromoteConstant.ActionHintText = DevExpress.Refactor.Core.UI.PromoteConstantToClass.ActionHintText;
        }

        /// <summary>
        /// Creates the provider and the change representor inside the components container and
        /// configures them between BeginInit and EndInit. It also wires the availability, apply,
        /// preview, start, stop and cancel handlers. NeedsSelection is false, which fits
        /// IsValidSelection, since that rejects any existing selection.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PromoteConstantToClassPlugIn));
            this.rpPromoteConstant = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.crPromoteConstant = new DevExpress.CodeRush.PlugInCore.ChangeRepresentor(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpPromoteConstant)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.crPromoteConstant)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

            // 
            // rpPromoteConstant
            // 
            this.rpPromoteConstant.ActionHintText = "$Promote Constant";
            this.rpPromoteConstant.ApplicationSphere.CodeMoving = false;
            this.rpPromoteConstant.ApplicationSphere.CodeSimplification = false;
            this.rpPromoteConstant.ApplicationSphere.MemberSignature = false;
            this.rpPromoteConstant.AutoActivate = true;
            this.rpPromoteConstant.AutoUndo = true;
            this.rpPromoteConstant.CodeIssueMessage = null;
            this.rpPromoteConstant.Description = "$Moves this local constant to a class level and replaces all similar values with" +
                " reference to a constant.";
            this.rpPromoteConstant.NeedsSelection = false;
            this.rpPromoteConstant.ParentMenu = null;
            this.rpPromoteConstant.ProviderName = "Widen Scope (promote constant)";
            this.rpPromoteConstant.Register = true;
            this.rpPromoteConstant.RequiresSubMenuChoice = false;
            this.rpPromoteConstant.SupportsAsyncMode = false;
            this.rpPromoteConstant.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpPromoteConstant_CheckAvailability);
            this.rpPromoteConstant.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpPromoteConstant_Apply);
            this.rpPromoteConstant.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpPromoteConstant_PreparePreview);
            // 
            // crPromoteConstant
            // 
            this.crPromoteConstant.IsPaused = false;
            this.crPromoteConstant.LeaveMarkers = false;
            this.crPromoteConstant.Cancel += new System.EventHandler(this.crPromoteConstant_Cancel);
            this.crPromoteConstant.Stopped += new System.EventHandler(this.crPromoteConstant_Stopped);
            this.crPromoteConstant.PrepareForStart += new DevExpress.CodeRush.PlugInCore.ChangeRepresentorPrepareEventHandler(this.crPromoteConstant_PrepareForStart);
            ((System.ComponentModel.ISupportInitialize)(this.rpPromoteConstant)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.crPromoteConstant)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        #region private members
        /// <summary>
        /// Passes only when no text is selected and the caret is at the start of the constant's
        /// range or inside its name range. A caret elsewhere on the declaration, such as on its
        /// value, is rejected.
        /// </summary>
        private bool IsValidSelection(DevExpress.CodeRush.StructuralParser.Const active, TextViewSelection selection, SourcePoint caret)
        {
            if (active == null || selection == null)
                return false;
            if (selection.Exists)
                return false;
            if (active.Range.Start == caret)
                return true;
            return active.NameRange.Contains(caret);
        }

        /// <summary>
        /// Works recursively. It accepts literals, references whose declaration is a Const placed
        /// directly in a class, struct or module, and binary expressions whose two sides both pass.
        /// For example, 60 * 60 passes, while x * 60 fails when x is a local variable, because x's
        /// declaration is not a Const.
        /// </summary>
        private bool IsValidExpression(Expression expression)
        {
            if (expression == null)
                return false;
            if (expression is PrimitiveExpression)
                return true;
            ElementReferenceExpression referenceExpression = expression as ElementReferenceExpression;
            if (referenceExpression != null)
            {
                // Validating references to constants and refusing the others
                Const declaration = referenceExpression.GetDeclaration(true) as Const;
                if (declaration == null)
                    return false;
                LanguageElement parent = declaration.Parent;
                if (parent == null)
                    return false;
                // A reference to another local constant fails here because that constant's parent
                // is not a type. Only type-level constants still resolve once the value moves out
                // of the method.
                return parent is Class || parent is Struct || parent is Module;
            }
            BinaryOperatorExpression arithmeticalExpression = expression as BinaryOperatorExpression;
            if (arithmeticalExpression == null)
                return false;
            return IsValidExpression(arithmeticalExpression.LeftSide) && IsValidExpression(arithmeticalExpression.RightSide);
        }

        /// <summary>
        /// Checks, in order, that a Const is found, that it is local, that its value passes
        /// IsValidExpression, and that the selection and caret pass IsValidSelection. Any failure
        /// returns None.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            if (ea == null)
                return RefactoringAvailability.None;
            Const active = GetActiveConstant(ea.Element);
            if (active == null)
                return RefactoringAvailability.None;
            if (!active.IsLocal)
                return RefactoringAvailability.None;
            Expression expression = active.Expression;
            if (!IsValidExpression(expression))
                return RefactoringAvailability.None;
            if (!IsValidSelection(active, ea.TextView.Selection, ea.Caret))
                return RefactoringAvailability.None;
            return RefactoringAvailability.Available;
        }

        /// <summary>
        /// Scans only the scope's direct child nodes and returns the first Const named
        /// _ConstantName, or null. It depends on PromoteConstantToClass having set _ConstantName.
        /// </summary>
        private Const FindConstantInScope(LanguageElement scope)
        {
            if (scope == null)
                return null;
            for (int i = 0; i < scope.NodeCount; i++)
            {
                Const element = scope.Nodes[i] as Const;
                if (element != null && element.Name == _ConstantName)
                    return element;
            }
            return null;
        }

        /// <summary>
        /// Uses the element itself when it is a Const; otherwise it takes the enclosing Const from
        /// GetParent, so elements inside the declaration also resolve to it.
        /// </summary>
        private Const GetActiveConstant(LanguageElement element)
        {
            if (element == null)
                return null;
            Const constElement = element as Const;
            if (constElement == null)
                constElement = element.GetParent(LanguageElementType.Const) as Const;
            return constElement;
        }

        /// <summary>
        /// Clones the declaration, renames the clone, applies the code-style constant visibility,
        /// makes it static for C++, and generates its text. The result depends on _ClassHasConsts,
        /// so GetConstantPoint must run first. When the constant goes after existing constants, the
        /// text starts with a newline and loses its trailing terminator.
        /// </summary>
        private string GetConstantCode(Const active, string constName)
        {
            if (active == null || constName == null ||constName.Length == 0)
                return string.Empty;
            Const cloneConst = (Const)active.Clone();
            cloneConst.Name = constName;
            cloneConst.Visibility = CodeRush.CodeStyle.ScopeConstant;
            if (CodeRush.Language.IsCPlusPlus)
                cloneConst.IsStatic = true;
            string constantCode = CodeRush.Language.GenerateElement(cloneConst);
            if (_ClassHasConsts)
            {
                constantCode = Environment.NewLine + constantCode;
                return CodeRush.StrUtil.RemoveLastLineTerminator(constantCode);
            }
            // Inserted before the class's first member: the code generator ends it with no line terminator.
            return CodeRush.StrUtil.AddLineTerminatorIfNecessery(constantCode);
        }

        /// <summary>
        /// Starts from the local name and makes it unique inside the enclosing type, or inside the
        /// file when there is no type. When the result equals the local name,
        /// ReplaceLocalReferences skips renaming.
        /// </summary>
        private string GetConstantName(Const active)
        {
            if (active == null)
                return string.Empty;
            LanguageElement scopeElement = active.GetParentClassInterfaceStructOrModule();
            if (scopeElement == null)
                scopeElement = active.FileNode;
            return NameCollision.GetUniqueNameInsideScope(scopeElement, active.Name);
        }

        private SourcePoint GetConstantPoint(Const active)
        {
            SourcePoint constantPoint = SourcePoint.Empty;
            if (active == null)
                return constantPoint;
            LanguageElement parent = active.GetParentClassInterfaceStructOrModule();
            if (parent == null)
                return GetConstantPointAboveMember(active);
            constantPoint = GetLastConstantPosition(parent);
            if (constantPoint == SourcePoint.Empty)
            {
                _ClassHasConsts = false;
                CodeRush.Language.GetCodeBlockStart(parent, ref constantPoint);
            }
            if (constantPoint.IsEmpty || ((constantPoint.Line == 1) && (constantPoint.Offset == 1)))
            {
                LanguageElement parentMethod = active.GetParentMethod();
                if (parentMethod != null)
                {
                    if (((Method)parentMethod).MethodType == MethodTypeEnum.Constructor)
                    {
                        SourceRange range = parentMethod.Range;
                        return new SourcePoint(range.Start.Line, 1);
                    }
                    return parentMethod.Range.Start;
                }
            }
            return constantPoint;
        }

        /// <summary>
        /// Used when the constant has no enclosing type. The point goes above the enclosing method.
        /// Failing that, it goes to the first variable of a multi-variable declaration, then to the
        /// enclosing statement or variable, and finally to the constant itself.
        /// </summary>
        private SourcePoint GetConstantPointAboveMember(Const active)
        {
            LanguageElement parentMethod = active.GetParentMethod();
            if (parentMethod != null)
            {
                if (((Method)parentMethod).MethodType == MethodTypeEnum.Constructor)
                {
                    SourceRange range = parentMethod.Range;
                    return new SourcePoint(range.Start.Line, 1);
                }
                return parentMethod.Range.Start;
            }
            else
            {
                LanguageElement parentElement = active.Parent;
                if (parentElement is Variable)
                    return ((Variable)parentElement).FirstVariable.Range.Start;
                LanguageElement parentStatement = active.GetParentStatementOrVariable();
                if (parentStatement != null)
                    return parentStatement.Range.Start;
            }
            return active.Range.Start;
        }

        /// <summary>
        /// Records that the type already has constants. The end point moves past ordinary comments
        /// that directly follow the last constant, but stops before an XML doc comment, since that
        /// comment precedes the member it documents.
        /// </summary>
        private SourcePoint GetLastConstantEndPoint(LanguageElement element)
        {
            if (element == null)
                return SourcePoint.Empty;
            _ClassHasConsts = true;
            while ((element.NextSibling is Comment) && !(element.NextSibling is XmlDocComment))
            {
                element = element.NextSibling;
                if (element == null)
                    return SourcePoint.Empty;
            }
            return element.Range.End;
        }

        /// <summary>
        /// Walks the type's direct children and skips comments. It returns the end of the last
        /// Const before the first non-Const child. For example, children [Const A, Const B, Method
        /// M] give B's end, while [Method M, Const A] give Empty, because the first non-comment
        /// child is not a Const.
        /// </summary>
        private SourcePoint GetLastConstantPosition(LanguageElement scope)
        {
            if (scope == null)
                return SourcePoint.Empty;
            LanguageElement lastElement = null;
            for (int i = 0; i < scope.NodeCount; i++)
            {
                LanguageElement element = (LanguageElement)scope.Nodes[i];
                if (element is Comment)
                    continue;
                Const constElement = element as Const;
                if (constElement == null)
                {
                    if (lastElement != null)
                        return GetLastConstantEndPoint(lastElement);
                    else
                        return SourcePoint.Empty;
                }
                lastElement = constElement;
            }
            return SourcePoint.Empty;
        }

        private SourcePoint GetMarkerPoint(Const active, SourceRange constRange)
        {
            if (active == null)
                return constRange.End;
            LanguageElement nextSibling = active.NextCodeSibling;
            if (nextSibling != null)
            {
                int lineOffset = nextSibling.StartLine - active.EndLine;
                if (lineOffset == 1 || lineOffset == 2)
                    return nextSibling.Range.Start;
            }
            return constRange.End;
        }

        /// <summary>
        /// The marker point is bound to the document before the deletion so that it follows the
        /// edits. Its bindings are removed only after the marker has been dropped.
        /// </summary>
        private void MoveConstant(TextDocument document, Const active, SourcePoint constPoint, string constCode)
        {
            if (document == null || active == null
                || CodeRush.StrUtil.IsNullOrEmpty(constCode))
                return;
            SourceRange constRange = ElementDeletion.GetDeletionRange(active).Clone();
            SourcePoint markerPoint = GetMarkerPoint(active, constRange);
            markerPoint.BindToCode(document);
            document.DeleteText(constRange);
            SourceRange insertedRange = document.InsertText(constPoint, constCode);
            insertedRange = document.Format(insertedRange);
            // Records where the new constant lands for SetupLinkedIdentifiers. It is the end of
            // the inserted text when that text follows existing constants and so starts with a
            // newline; otherwise it is the start.
            _ConstantPoint = _ClassHasConsts ? insertedRange.End : insertedRange.Start;
            CodeRush.Markers.Drop(document, markerPoint, MarkerStyle.Standard, 0, false, true);
            markerPoint.RemoveAllBindings();
        }

        /// <summary>
        /// Renames each reference inside the enclosing method, property or event. This must run
        /// before MoveConstant, while the declaration still exists to be found.
        /// </summary>
        private void ReplaceLocalReferences(TextDocument document, Const active, string constName)
        {
            if (document == null || active == null ||
                CodeRush.StrUtil.IsNullOrEmpty(constName))
                return;
            if (active.Name == constName)
                return;
            LanguageElement parentMethod = active.GetParentMethodOrPropertyOrEvent();
            IElementCollection references = CodeRush.Refactoring.FindAllReferences(parentMethod, active);
            if (references == null)
                return;
            // Walks from last to first so that the ranges still to be edited stay valid after each
            // replacement changes the text length.
            for (int i = references.Count - 1; i >= 0; i--)
            {
                SourceRange nameRange = references[i].FirstNameRange;
                document.DeleteText(nameRange);
                document.InsertText(nameRange.Start, constName);
            }
        }

        private void SelectConstant(Const @const)
        {
            if (@const == null)
                return;
            SourceRange nameRange = @const.NameRange;
            // Does nothing when there is no active text view.
            TextView textView = CodeRush.TextViews.Active;
            if (textView != null)
                textView.Selection.Set(nameRange.End, nameRange.Start);
        }

        /// <summary>
        /// Links the declaration's name with every reference name so they can be edited together,
        /// then selects the declaration's name.
        /// </summary>
        private void SetupLinkedIdentifiers(Const @const, IElementCollection references)
        {
            if (@const == null || references == null)
                return;
            ILinkedIdentifierList identifiers = CodeRush.LinkedIdentifiers.ActiveStorage.NewList();
            identifiers.Add(@const.NameRange);
            foreach (IElement reference in references)
                identifiers.Add(reference.FirstNameRange);
            identifiers.Invalidate();
            SelectConstant(@const);
        }

        /// <summary>
        /// Reparses the source, then finds the new constant at _ConstantPoint or, failing that, by
        /// _ConstantName in the active type or file. It then links the constant with all its
        /// references in that scope, including literals that were replaced. It does nothing while
        /// _ConstantPoint is empty.
        /// </summary>
        private void SetupLinkedIdentifiers()
        {
            if (_ConstantPoint.IsEmpty)
                return;
            CodeRush.Source.ParseIfTextChanged();
            LanguageElement scope = CodeRush.Source.ActiveType;
            if (scope == null)
                scope = CodeRush.Source.ActiveSourceFile;
            Const active = CodeRush.Source.GetNodeAt(_ConstantPoint) as Const;
            if (active == null)
                active = FindConstantInScope(scope);
            if (active == null)
                return;
            IElementCollection references = CodeRush.Refactoring.FindAllReferences(scope, active);
            SetupLinkedIdentifiers(active, references);
        }

        /// <summary>
        /// When the name collides inside the method that holds the literal, it is qualified with
        /// the type's name and the language's type access operator. For example, Max colliding in a
        /// method of class Calc becomes Calc.Max when the operator is a dot. A source-file scope is
        /// never used as a qualifier.
        /// </summary>
        private void CorrectConstantName(LanguageElement scope, LanguageElement exp, ref string constName)
        {
            if (scope == null || exp == null)
                return;
            LanguageElement method = exp.GetParentMethodOrPropertyOrEvent();
            if (method != null)
            {
                string uniqueName = NameCollision.GetUniqueNameInsideScope(method, constName);
                if ((constName != uniqueName) && !(scope is SourceFile))
                    constName = scope.Name + CodeRush.Language.TypeAccessOperator + constName;
            }
        }

        /// <summary>
        /// Targets the element's open TextDocument when there is one; otherwise it uses a source
        /// file proxy from SourceModelUtils.
        /// </summary>
        private DocChangeElement CreateDocChangeElement(LanguageElement exp)
        {
            if (exp == null)
                return null;
            DocChangeElement docElement;
            if (exp.Document == null)
                docElement = new DocChangeElement(SourceModelUtils.GetSourceFileProxy(exp));
            else
                docElement = new DocChangeElement((TextDocument)exp.Document);
            return docElement;
        }

        /// <summary>
        /// Builds one change that replaces the literal's whole range with the name, qualified by
        /// CorrectConstantName when needed. It returns null for null inputs.
        /// </summary>
        private DocChangeElement GetDocChangeElement(LanguageElement scope, LanguageElement exp, string constName)
        {
            DocChangeElement docElement = null;
            if (scope == null || exp == null || constName == null)
                return docElement;
            docElement = CreateDocChangeElement(exp);
            CorrectConstantName(scope, exp, ref constName);
            SetTextChange textChange = new SetTextChange(docElement, exp.Range, constName);
            if (textChange != null)
                docElement.AddChange(textChange);
            return docElement;
        }

        /// <summary>
        /// Excludes literals inside the promoted constant itself, inside any method named
        /// InitializeComponent, and inside any other constant declaration.
        /// </summary>
        private bool IsValidExpression(Const active, LanguageElement exp)
        {
            if (active == null || exp == null)
                return false;
            if (active.Range.Contains(exp.Range))
                return false;
            LanguageElement parentMethod = exp.GetParentMethod();
            if (parentMethod != null && parentMethod.Name == "InitializeComponent")
                return false;
            if (exp.GetParent(LanguageElementType.Const) != null)
                return false;
            return true;
        }

        /// <summary>
        /// Starts the change representor only when there are valid queued changes. Otherwise it
        /// links the identifiers right away, which the Stopped and Cancel handlers do at the end of
        /// a representor run.
        /// </summary>
        private void ReplaceSimilarExpressions()
        {
            if (_CodeReplacer == null || _CodeReplacer.ValidDocChangeElements.Count == 0)
            {
                SetupLinkedIdentifiers();
                return;
            }
            crPromoteConstant.Start();
        }

        /// <summary>
        /// Finds the scope's literals whose Name matches the name of the constant's value
        /// expression, and queues a change for each one that passes IsValidExpression. This must
        /// run before MoveConstant, so that literals inside the still-present declaration are
        /// excluded by range. _CodeReplacer is created even when nothing matches, so
        /// ReplaceSimilarExpressions then sees a count of zero.
        /// </summary>
        private void SetupChangeReplacer(Const active, string constName)
        {
            if (active == null || active.Expression == null ||
                constName == null)
                return;
            _CodeReplacer = new CodeReplacer();
            LanguageElement scope = active.GetParentClassInterfaceStructOrModule();
            if (scope == null)
                scope = CodeRush.Source.ActiveSourceFile;
            string expName = active.Expression.Name;
            ArrayList expressions = CodeRush.Refactoring.FindAllPrimitiveExpressions(scope, expName);
            if (expressions == null || expressions.Count == 0)
                return;
            for (int i = 0; i < expressions.Count; i++)
            {
                PrimitiveExpression exp = expressions[i] as PrimitiveExpression;
                if (exp != null && IsValidExpression(active, exp))
                {
                    DocChangeElement docElement = GetDocChangeElement(scope, exp, constName);
                    if (docElement != null)
                        _CodeReplacer.AddChangeElement(docElement);
                }
            }
        }

        /// <summary>
        /// The order is required. GetConstantPoint sets _ClassHasConsts before GetConstantCode
        /// reads it. The name is also stored in _ConstantName for the later lookup by
        /// FindConstantInScope.
        /// </summary>
        private void PromoteConstantToClass(TextDocument document, Const active)
        {
            if (document == null || active == null)
                return;
            string constName = _ConstantName = GetConstantName(active);
            SetupChangeReplacer(active, constName);
            SourcePoint constPoint = GetConstantPoint(active);
            string constCode = GetConstantCode(active, constName);
            ReplaceLocalReferences(document, active, constName);
            MoveConstant(document, active, constPoint, constCode);
            ReplaceSimilarExpressions();
        }
        
        private void ApplyRefactoring(TextDocument document, Const active)
        {
            if (document == null)
            {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            if (active == null)
            {
                Log.SendErrorWithStackTrace("Active Const is null.");
                return;
            }
            PromoteConstantToClass(document, active);
        }

        /// <summary>
        /// Clears the run state before each availability check, so a previous run's queue, name or
        /// constant flag does not carry over.
        /// </summary>
        private void InitializeFields()
        {
            _CodeReplacer = null;
            _ConstantName = null;
            _ClassHasConsts = false;
        }
        #endregion
        #region Fields
        /// <summary>
        /// Holds the queued literal replacements from Apply until the change representor takes
        /// them; it is cleared when the representor stops or is cancelled.
        /// </summary>
        CodeReplacer _CodeReplacer;
        /// <summary>
        /// Position of the inserted constant, set by MoveConstant and used to find the constant
        /// again after reparsing.
        /// </summary>
        SourcePoint _ConstantPoint;
        string _ConstantName;
        /// <summary>
        /// True when the new constant follows existing type-level constants. It controls the line
        /// terminators in GetConstantCode and which end of the inserted range becomes
        /// _ConstantPoint.
        /// </summary>
        bool _ClassHasConsts;
        #endregion

        #region Refactoring provider
        /// <summary>
        /// Resets the fields before each check, since Apply relies on starting from a clean state.
        /// </summary>
        private void rpPromoteConstant_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            InitializeFields();
            ea.Availability = GetAvailability(ea);
        }

        private void rpPromoteConstant_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            Const active = GetActiveConstant(ea.Element);
            ApplyRefactoring(ea.TextDocument, active);
        }
        #endregion
        #region Change representor
        private void crPromoteConstant_PrepareForStart(object sender, out IDocChangeElementCollection docChanges)
        {
            // Only reached after ReplaceSimilarExpressions has confirmed that _CodeReplacer has
            // valid changes.
            docChanges = (IDocChangeElementCollection)_CodeReplacer.ValidDocChangeElements;
        }

        private void crPromoteConstant_Stopped(object sender, EventArgs e)
        {
            _CodeReplacer = null;
            // Both ways a representor run can end clear the queue and then link the new constant
            // with all its references.
            SetupLinkedIdentifiers();
        }

        private void crPromoteConstant_Cancel(object sender, EventArgs e)
        {
            _CodeReplacer = null;
            SetupLinkedIdentifiers();
        }
        #endregion

        private void rpPromoteConstant_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            Const active = GetActiveConstant(ea.Element);
            if (active == null)
                return;
            // The preview strikes through the local declaration that Apply removes.
            ea.AddStrikethrough(active.Range);
        }
    }
}
