/*
 * Implements an interactive Add Parameter refactoring that works either on a method declaration or
 * on a call site at the caret. Availability checks decide which case applies. Applying the
 * refactoring pushes an undo marker, opens a cascade change through the manager and inserts a text
 * expansion whose fields take the new parameter's type and name, or the new argument. Field events
 * store what was typed in shared fields. When every field is committed, the typed text is read
 * back, the buffer is undone to the marker, and the manager replays the change as an add-parameter
 * instruction. Undo, outside edits, leaving or deleting the fields, and closing the document each
 * cancel the session.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.ZenmeRix.Constants;
using DevExpress.ZenmeRix.Parser;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.ZenmeRix.Undo;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using System;
using System.ComponentModel;
using System.Linq;

namespace Refactor_Parameters
{
    public partial class AddParameterPlugIn : StandardPlugIn
    {
        #region Constans

        /// <summary>
        /// Raw base of the default parameter name; it always passes through the FormatParamName
        /// naming string before use.
        /// </summary>
        const string STR_ParameterName = "Name";
        #endregion

        #region Fields

        /// <summary>
        /// Prompt of the type field. It also identifies that field later, because IsTypeField
        /// compares a field's Description with this text, so the text must not change while a
        /// session's fields exist.
        /// </summary>
        [NonSerialized]
        string STR_Step1Message = "Step 1 -- specify the object type";
        /// <summary>
        /// Prompt of the name field and, through IsNameField, the key that recognises it;
        /// LoadUserInterfaceText replaces it in the constructor, before any field can be created.
        /// </summary>
        [NonSerialized]
        string STR_Step2Message = "Step 2 -- specify the parameter name";
        /// <summary>
        /// Prompt and identifying key of the single field inserted at a call site; IsArgumentField
        /// matches on it.
        /// </summary>
        [NonSerialized]
        string STR_ArgumentMessage = "Specify the argument";
        IContainer components;
        /// <summary>
        /// Provider that registers the refactoring. Its CheckAvailability, PreparePreview and Apply
        /// events route into this class, and Activate/Deactivate bracket an interactive session.
        /// </summary>
        RefactoringProvider rpIntroduceParameter;
        /// <summary>
        /// Method found when the session began. After reparsing, its Range.Start is used to find
        /// the edited method again, so it must be set before the fields are committed.
        /// </summary>
        Method _InitialMethod;
        /// <summary>
        /// Part of the original signature that is removed before the expansion goes in. Only a lone
        /// unnamed C++ parameter sets it. While it is empty the expansion gets a separating comma.
        /// </summary>
        SourceRange _DeleteRange;
        /// <summary>
        /// Whether the new text goes before the neighbour it is placed against (comma after the
        /// text) or after it (comma before the text).
        /// </summary>
        ParameterLocation _ParameterLocation;
        string _ParamType;
        string _ParamName;
        bool _ParamNameWasSet;
        /// <summary>
        /// Zero-based position the new parameter or argument will take; set while the insertion
        /// point is chosen and reset to -1 by ClearVariables.
        /// </summary>
        int _ParamIndex;
        /// <summary>
        /// Feedback shown when a session is cancelled with displayFeedback set.
        /// </summary>
        BigFeedback bfCancelled;
        /// <summary>
        /// Point tied to the new parameter: the insertion point while a preview is built, then the
        /// end of the name or argument field once that field is read.
        /// </summary>
        SourcePoint _ParamPoint;
        /// <summary>
        /// Guard set while RollbackUndoStackToMarkerUnit runs. With it set, the undo and
        /// buffer-change handlers ignore the changes the rollback makes, and a nested rollback
        /// returns at once.
        /// </summary>
        bool _RollingBackUndoStack;
        /// <summary>
        /// True while the buffer-change, buffer-removal and caret handlers are attached;
        /// _WatchedTextBuffer holds the buffer that was active when watching began.
        /// </summary>
        bool _WatchingForTextChanges;
        ITextBuffer _WatchedTextBuffer;
        /// <summary>
        /// Document the session edits. It is null outside a session, and the template and
        /// auto-declare handlers test for that before acting.
        /// </summary>
        TextDocument _AppliedTextDocument;
        /// <summary>
        /// Type last typed into the type field, with line breaks removed. ClearVariables leaves it
        /// alone, so it becomes the suggested type of the next session until the document language
        /// changes.
        /// </summary>
        string _SpecifiedType;
        AddParameterOptions _Options;
        /// <summary>
        /// Cascade manager obtained in StartRefactoring. BeginChanges opens the change and
        /// ApplyProcessInstruction or EndChanges finishes it, after which the field is set back to
        /// null.
        /// </summary>
        CascadeReplacementManager _Manager;
        #endregion

        #region Constructors

        /// <summary>
        /// Components are created first because LoadUserInterfaceText writes into the provider and
        /// the feedback object.
        /// </summary>
        public AddParameterPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Replaces the placeholder texts set in InitializeComponent with localized resource
        /// strings, including the two field prompts that later identify the fields.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpIntroduceParameter.DisplayName = DevExpress.Refactor.Core.UI.AddParameter.Name;
            rpIntroduceParameter.Description = DevExpress.Refactor.Core.UI.AddParameter.Description;
            rpIntroduceParameter.ActionHintText = DevExpress.Refactor.Core.UI.AddParameter.ActionHintText;
            bfCancelled.Text = DevExpress.Refactor.Core.UI.AddParameter.CancelText;
            STR_Step1Message = DevExpress.Refactor.Core.UI.AddParameter.Step1Message;
            STR_Step2Message = DevExpress.Refactor.Core.UI.AddParameter.Step2Message;
        }
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Refactor_Parameters.AddParameterPlugIn));
            this.rpIntroduceParameter = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.bfCancelled = new DevExpress.CodeRush.Core.BigFeedback(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpIntroduceParameter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpIntroduceParameter
            // 
            this.rpIntroduceParameter.ActionHintText = "$Introduce Parameter";
            this.rpIntroduceParameter.AutoActivate = false;
            this.rpIntroduceParameter.AutoUndo = false;
            this.rpIntroduceParameter.ApplicationSphere.MemberSignature = true;
            this.rpIntroduceParameter.CodeIssueMessage = null;
            this.rpIntroduceParameter.Description = "$Introduces a new parameter at the caret.";
            this.rpIntroduceParameter.NeedsSelection = false;
            this.rpIntroduceParameter.ParentMenu = null;
            this.rpIntroduceParameter.ProviderName = "Add Parameter";
            this.rpIntroduceParameter.Register = true;
            this.rpIntroduceParameter.RequiresSubMenuChoice = false;
            this.rpIntroduceParameter.SupportsAsyncMode = true;
            this.rpIntroduceParameter.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpIntroduceParameter_CheckAvailability);
            this.rpIntroduceParameter.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpIntroduceParameter_LanguageSupported);
            this.rpIntroduceParameter.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpIntroduceParameter_Apply);
            this.rpIntroduceParameter.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpIntroduceParameter_PreparePreview);
            // 
            // bfCancelled
            // 
            this.bfCancelled.Text = "$Introduce Parameter Cancelled";
            // 
            // AddParameterPlugIn
            // 
            this.DocumentClosing += new DevExpress.CodeRush.Core.DocumentEventHandler(this.AddParameterPlugIn_DocumentClosing);
            this.DocumentLanguageChanged += new DevExpress.CodeRush.Core.DocumentLanguageChangedHandler(this.AddParameterPlugIn_DocumentLanguageChanged);
            ((System.ComponentModel.ISupportInitialize)(this.rpIntroduceParameter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        /// <summary>
        /// Attaches the global field, auto-declare, template and undo handlers for one interactive
        /// session. IntroduceParameter and IntroduceArgument call it just before inserting the
        /// fields.
        /// </summary>
        void SubscribeEvents()
        {
            DevExpress.CodeRush.Core.EventNexus.TextFieldCommitted += new DevExpress.CodeRush.Core.TextFieldEventHandler(this.EventNexus_TextFieldCommitted);
            DevExpress.CodeRush.Core.EventNexus.TextFieldDeactivated += new DevExpress.CodeRush.Core.TextFieldEventHandler(this.EventNexus_TextFieldDeactivated);
            DevExpress.CodeRush.Core.EventNexus.TextFieldActivated += new DevExpress.CodeRush.Core.TextFieldEventHandler(this.EventNexus_TextFieldActivated);
            DevExpress.CodeRush.Core.EventNexus.AllTextFieldsCommitted += new DevExpress.CodeRush.Core.SimpleEventHandler(this.EventNexus_AllTextFieldsCommitted);
            DevExpress.CodeRush.Core.EventNexus.BeforeAutoDeclare += new DevExpress.CodeRush.Core.BeforeAutoDeclareEventHandler(this.EventNexus_BeforeAutoDeclare);
            DevExpress.CodeRush.Core.EventNexus.GetAutoDeclareInfo += new DevExpress.CodeRush.Core.GetAutoDeclareInfoEventHandler(this.EventNexus_GetAutoDeclareInfo);
            DevExpress.CodeRush.Core.EventNexus.ProcessTemplateExpansion += new DevExpress.CodeRush.Core.ProcessTemplateExpansionEventHandler(this.EventNexus_ProcessTemplateExpansion);
            DevExpress.CodeRush.Core.EventNexus.UndoActionExecuting += new DevExpress.ZenmeRix.Undo.UndoRedoActionExecutingEventHandler(this.EventNexus_UndoActionExecuting);
            DevExpress.CodeRush.Core.EventNexus.TextFieldDeleted += new DevExpress.CodeRush.Core.TextFieldEventHandler(this.EventNexus_TextFieldDeleted);
        }
        /// <summary>
        /// Called from StopRefactoring and from the all-fields-committed handler. Delegate removal
        /// matches on target and method, so the new delegates created here remove the ones added by
        /// SubscribeEvents.
        /// </summary>
        void UnsubscribeEvents()
        {
            DevExpress.CodeRush.Core.EventNexus.TextFieldCommitted -= new DevExpress.CodeRush.Core.TextFieldEventHandler(this.EventNexus_TextFieldCommitted);
            DevExpress.CodeRush.Core.EventNexus.TextFieldDeactivated -= new DevExpress.CodeRush.Core.TextFieldEventHandler(this.EventNexus_TextFieldDeactivated);
            DevExpress.CodeRush.Core.EventNexus.TextFieldActivated -= new DevExpress.CodeRush.Core.TextFieldEventHandler(this.EventNexus_TextFieldActivated);
            DevExpress.CodeRush.Core.EventNexus.AllTextFieldsCommitted -= new DevExpress.CodeRush.Core.SimpleEventHandler(this.EventNexus_AllTextFieldsCommitted);
            DevExpress.CodeRush.Core.EventNexus.BeforeAutoDeclare -= new DevExpress.CodeRush.Core.BeforeAutoDeclareEventHandler(this.EventNexus_BeforeAutoDeclare);
            DevExpress.CodeRush.Core.EventNexus.GetAutoDeclareInfo -= new DevExpress.CodeRush.Core.GetAutoDeclareInfoEventHandler(this.EventNexus_GetAutoDeclareInfo);
            DevExpress.CodeRush.Core.EventNexus.ProcessTemplateExpansion -= new DevExpress.CodeRush.Core.ProcessTemplateExpansionEventHandler(this.EventNexus_ProcessTemplateExpansion);
            DevExpress.CodeRush.Core.EventNexus.UndoActionExecuting -= new DevExpress.ZenmeRix.Undo.UndoRedoActionExecutingEventHandler(this.EventNexus_UndoActionExecuting);
            DevExpress.CodeRush.Core.EventNexus.TextFieldDeleted -= new DevExpress.CodeRush.Core.TextFieldEventHandler(this.EventNexus_TextFieldDeleted);
        }
        /// <summary>
        /// Returns the first optional or params parameter in declaration order. Returns null when
        /// the method is null, has no parameters or has none of that kind, and skips null entries.
        /// Callers use it to keep a new parameter ahead of such parameters.
        /// </summary>
        IParameterElement GetFirstOptionalOrArrayParameter(IMethodElement method)
        {
            if (method == null || method.Parameters.Count == 0)
                return null;
            int count = method.Parameters.Count;
            for (int i = 0; i < count; i++)
            {
                IParameterElement param = method.Parameters[i];
                if (param == null)
                    continue;
                if (IsOptionalOrArray(param))
                    return param;
            }
            return null;
        }
        /// <summary>
        /// Finds the argument list of a call. A method reference is first replaced by its parent,
        /// then the element is tried as a call statement, a call expression and an object creation,
        /// in that order; any other element gives null.
        /// </summary>
        IExpressionCollection GetArguments(IElement active)
        {
            IExpressionCollection args = null;
            if (active == null)
                return args;
            if (active is IMethodReferenceExpression)
                active = active.Parent;
            IMethodCallStatement callStatement = active as IMethodCallStatement;
            if (callStatement != null)
                args = callStatement.Arguments;
            if (args == null)
            {
                IMethodCallExpression callExpression = active as IMethodCallExpression;
                if (callExpression != null)
                    args = callExpression.Arguments;
            }
            if (args == null)
            {
                IObjectCreationExpression objectCreation = active as IObjectCreationExpression;
                if (objectCreation != null)
                    args = objectCreation.Arguments;
            }
            return args;
        }
        /// <summary>
        /// Returns the argument at argIndex. It gives null when there is no argument list or the
        /// call passes fewer arguments: with two arguments, index 2 gives null because 2 &gt; 1.
        /// </summary>
        IExpression GetArgument(IElement active, int argIndex)
        {
            if (active == null)
                return null;
            IExpressionCollection args = GetArguments(active);
            if (args == null)
                return null;
            if (argIndex > args.Count - 1)
                return null;
            return args[argIndex];
        }
        /// <summary>
        /// Accepts a caret with no selection only when it sits in the method name or in the
        /// parentheses range. The end point of the parentheses range is excluded explicitly, even
        /// though Contains would accept it.
        /// </summary>
        bool IsValidSelection(Method method, TextViewSelection selection, SourcePoint caretPos)
        {
            if ((method == null) || (selection == null))
                return false;
            if (selection.Exists)
                return false;
            SourceRange MethodNameRange = method.NameRange;
            SourceRange ParensRange = method.ParensRange;
            return (MethodNameRange.Contains(caretPos) || ParensRange.Contains(caretPos)) && (caretPos != ParensRange.End);
        }
        /// <summary>
        /// Rejects operators, extern methods, destructors, partial methods and static constructors;
        /// every other method passes, instance constructors included.
        /// </summary>
        bool ValidMethodAttributes(IMethodElement method)
        {
            if (method == null)
                return false;
            if (method.IsClassOperator)
                return false;
            if (method.IsExtern)
                return false;
            if (method.IsDestructor)
                return false;
            if (method.IsPartial)
                return false;
            if (method.IsConstructor && method.IsStatic)
                return false;
            return true;
        }
        bool IsOptionalOrArray(IParameterElement param)
        {
            return (param != null) && (param.IsOptional || param.IsParamArray);
        }
        /// <summary>
        /// A new parameter may not follow an optional or params parameter. With no such parameter
        /// any non-empty point passes. Otherwise the point must be at or before that parameter's
        /// start: in M(int a, int b = 0), points inside a qualify and points past the start of b do
        /// not.
        /// </summary>
        bool CanAddParameterAtPoint(Method method, SourcePoint point)
        {
            if ((method == null) || (point.IsEmpty))
                return false;
            IParameterElement param = GetFirstOptionalOrArrayParameter(method);
            if (param == null)
                return true;
            return point <= param.FirstRange.Start;
        }
        bool IsValidMethod(Method method)
        {
            if (method == null)
                return false;
            if (method.HasCharacteristics(MethodCharacteristics.Signature | MethodCharacteristics.Abstract))
                return false;
            return true;
        }
        /// <summary>
        /// Availability at a call site. The call's nearest declaration must be a method with
        /// acceptable attributes. If that declaration has an optional or params parameter, the
        /// caret must not be past the start of the matching argument. For M(int a, int b = 0)
        /// called as M(1, 2), index 1 gives the argument 2, and a caret after its start makes the
        /// refactoring unavailable.
        /// </summary>
        RefactoringAvailability GetAvailabilityForMethodCall(CheckAvailabilityEventArgs ea, LanguageElement active)
        {
            if (ea.Selection.Exists)
                return RefactoringAvailability.Unavailable;
            IMethodElement method = CascadeReplacementManager.GetNearestDeclaration(active) as IMethodElement;
            if (method == null)
                return RefactoringAvailability.Unavailable;
            if (!ValidMethodAttributes(method))
                return RefactoringAvailability.Unavailable;
            IParameterElement param = GetFirstOptionalOrArrayParameter(method);
            if (param != null)
            {
                int iArgIndex = method.Parameters.IndexOf(param);
                IExpression arg = GetArgument(active, iArgIndex);
                if (arg != null && ea.Caret > arg.FirstRange.Start)
                    return RefactoringAvailability.Unavailable;
            }
            LanguageElement methodReference = GetActiveMethodReference(active, ea.SelectionRange);
            if (InReferencedAssembly(ea, methodReference))
                return RefactoringAvailability.Unavailable;
            return RefactoringAvailability.Available;
        }
        /// <summary>
        /// Availability on a declaration. The checks run in order, from the file node test to the
        /// cascade analysis in InReferencedAssembly, and the first failure stops them.
        /// </summary>
        RefactoringAvailability GetAvailabilityForMethod(CheckAvailabilityEventArgs ea, Method method)
        {
            if (method.FileNode == null)
                return RefactoringAvailability.Unavailable;
            if (!IsValidSelection(method, ea.TextView.Selection, ea.Caret))
                return RefactoringAvailability.Unavailable;
            if (!ValidMethodAttributes(method))
            {
                return RefactoringAvailability.Unavailable;
            }
            if (!IsValidMethod(method))
                return RefactoringAvailability.Unavailable;
            if (!CanAddParameterAtPoint(method, ea.Caret))
                return RefactoringAvailability.Unavailable;
            if (InReferencedAssembly(ea, method))
                return RefactoringAvailability.Unavailable;
            return RefactoringAvailability.Available;
        }
        /// <summary>
        /// Returns the negated result of ApplyAnalyzeInstruction, so a manager that refuses the
        /// analysis makes the element unavailable. With no manager the check passes.
        /// </summary>
        bool InReferencedAssembly(CheckAvailabilityEventArgs ea, LanguageElement element)
        {
            CascadeReplacementManager manager = ea.GetCascadeManager();
            if (manager == null)
                return false;
            return !manager.ApplyAnalyzeInstruction(element, new AnalizeInstruction());
        }
        /// <summary>
        /// Finds the method reference for the element. When the selection is a bare point exactly
        /// at the element's end, the parent's method reference is preferred if there is one, so a
        /// caret right after a nested element resolves to the call that contains it.
        /// </summary>
        LanguageElement GetActiveMethodReference(LanguageElement element, SourceRange selection)
        {
            LanguageElement methodReference = CascadeReplacementManager.GetActiveMethodReference(element);
            if (methodReference == null)
                return methodReference;
            selection = selection.LogicalRange;
            if (!selection.IsPoint || selection.Start != element.Range.End)
                return methodReference;
            LanguageElement methodReferenceInParent = CascadeReplacementManager.GetActiveMethodReference(element.Parent);
            if (methodReferenceInParent == null)
                return methodReference;
            return methodReferenceInParent;
        }
        /// <summary>
        /// Call sites are checked before declarations, so an element that yields a method reference
        /// never reaches the declaration checks. Macro calls are rejected, and so is editing while
        /// editing during debugging is not allowed.
        /// </summary>
        RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            if (ea == null)
                return RefactoringAvailability.Unavailable;
            if (ea.InMacroCall)
                return RefactoringAvailability.Unavailable;
            if (!CodeRush.Editor.AllowEditsWhileDebugging)
                return RefactoringAvailability.Unavailable;
            LanguageElement methodReference = GetActiveMethodReference(ea.Element, ea.SelectionRange);
            if (methodReference != null)
                return GetAvailabilityForMethodCall(ea, methodReference);
            Method method = CascadeReplacementManager.GetActiveMethod(ea.Element);
            if (method != null)
                return GetAvailabilityForMethod(ea, method);
            return RefactoringAvailability.Unavailable;
        }
        /// <summary>
        /// Preview for a declaration. GetParameterPoint computes the insertion point and also sets
        /// _ParamIndex, _ParameterLocation and possibly _DeleteRange. The preview shows a parameter
        /// built from the default or remembered type and the default name. The strikethrough marks
        /// a lone unnamed C++ parameter that would be replaced.
        /// </summary>
        void PreparePreviewForMethod(PrepareContentPreviewEventArgs ea, Method method)
        {
            if (method == null)
                return;
            _ParamPoint = GetParameterPoint(method, ea.Caret);
            DevExpress.CodeRush.StructuralParser.Param param = new Param(GetParameterType(method), GetParameterName(method));
            string preview = CodeRush.Language.GenerateElement(param);
            // Generated element text ends with a line terminator, which would break the
            // single-line preview; the other inline generations below are trimmed the same way.
            preview = CodeRush.StrUtil.RemoveLastLineTerminator(preview);
            ea.AddInsertSymbol(_ParamPoint);
            ea.AddCodePreview(_ParamPoint, preview);
            if (_DeleteRange != SourceRange.Empty)
                ea.AddStrikethrough(_DeleteRange);
        }
        /// <summary>
        /// Preview for a call site: shows a placeholder argument at the point GetArgumentPoint
        /// picks. Nothing is struck out because the argument path never sets _DeleteRange.
        /// </summary>
        void PreparePreviewForReference(PrepareContentPreviewEventArgs ea, LanguageElement methodReference)
        {
            if (methodReference == null)
                return;
            _ParamPoint = GetArgumentPoint(methodReference, ea.Caret);
            DevExpress.CodeRush.StructuralParser.ElementReferenceExpression arg = new ElementReferenceExpression(GetArgumentName(methodReference));
            string preview = CodeRush.Language.GenerateElement(arg);
            preview = CodeRush.StrUtil.RemoveLastLineTerminator(preview);
            ea.AddInsertSymbol(_ParamPoint);
            ea.AddCodePreview(_ParamPoint, preview);
        }
        /// <summary>
        /// Removes the session's fields from the document. Adornments are removed and both views
        /// are repainted before the collection is cleared. It reads _AppliedTextDocument, so
        /// CancelRefactoring calls it before StopRefactoring sets that field to null.
        /// </summary>
        void ClearAllFields()
        {
            if ((_AppliedTextDocument == null) || (_AppliedTextDocument.TextFieldCount == 0))
                return;
            TextView activeView = _AppliedTextDocument.ActiveView;
            TextView inactiveView = _AppliedTextDocument.InactiveView;
            for (int i = 0; i < _AppliedTextDocument.TextFields.Count; i++)
            {
                DevExpress.CodeRush.Core.TextField field = _AppliedTextDocument.TextFields[i];
                field.RemoveFieldAdornment();
                field.GdiInvalidate(activeView, ReorderSelectorSign.GradientBorder);
                if (inactiveView != null)
                    field.GdiInvalidate(inactiveView, ReorderSelectorSign.GradientBorder);
            }
            _AppliedTextDocument.TextFields.Clear();
        }
        /// <summary>
        /// Returns the field's current text from the session document, or an empty string when
        /// there is no field or no document.
        /// </summary>
        string GetFieldText(DevExpress.CodeRush.Core.TextField textField)
        {
            if ((textField == null) || (_AppliedTextDocument == null))
                return string.Empty;
            SourceRange textRange = textField.Range;
            string fieldText = _AppliedTextDocument.GetText(textRange);
            return fieldText;
        }
        /// <summary>
        /// Picks the parameter the new one is placed against. It is the parameter whose range
        /// contains the caret, except that an extension-method receiver hands over to the parameter
        /// after it, or to null when the receiver is last. When the caret lies outside every
        /// parameter, such as just after a comma, the Param that follows the node before the caret
        /// is used.
        /// </summary>
        Param GetLeftParameter(LanguageElementCollection parameters, SourcePoint caretPos)
        {
            if (parameters == null)
                return null;
            for (int i = 0; i < parameters.Count; i++)
            {
                Param param = (Param)parameters[i];
                if (param.Range.Contains(caretPos))
                {
                    if (param is ExtensionMethodParam)
                    {
                        if (i >= parameters.Count - 1)
                            return null;
                        return (Param)parameters[i + 1];
                    }
                    else
                        return param;
                }
            }
            Param nodeBefore = CodeRush.Source.GetNodeBefore(caretPos) as Param;
            if (nodeBefore != null)
                return nodeBefore.NextSibling as Param;
            return null;
        }
        /// <summary>
        /// Chooses the insertion point and sets _ParamIndex and _ParameterLocation. For M(int a,
        /// int b), a caret at the end of a gives index 0 + 1 = 1 and a's end, so the text goes
        /// after a with a leading comma. A caret inside b gives index 1 and b's start, with a
        /// trailing comma. When no parameter is found, the result is the start of the parentheses,
        /// or the point after an extension receiver at index 1.
        /// </summary>
        SourcePoint GetLeftParameterPoint(LanguageElementCollection parameters, SourcePoint parensStart, SourcePoint caretPos)
        {
            if (parameters == null || parameters.Count == 0)
                return parensStart;
            // A single C++ parameter with an empty name is marked for deletion and replaced by the
            // new parameter at index 0. Because _DeleteRange is then non-empty,
            // GetParameterExpansion adds no comma.
            if (parameters.Count == 1 && CodeRush.Language.IsCPlusPlus && parameters[0] != null && String.IsNullOrEmpty(parameters[0].Name))
            {
                _DeleteRange = parameters[0].Range;
                _ParamIndex = 0;
                _ParameterLocation = ParameterLocation.Start;
                return parensStart;
            }
            Param leftParam = GetLeftParameter(parameters, caretPos);
            if (leftParam == null)
            {
                if (parameters[0] is ExtensionMethodParam)
                {
                    _ParamIndex++;
                    _ParameterLocation = ParameterLocation.End;
                    return ((Param)parameters[0]).Range.End;
                }
                else
                {
                    _ParameterLocation = ParameterLocation.Start;
                    return parensStart;
                }
            }
            _ParamIndex = parameters.IndexOf(leftParam);
            if (leftParam.Range.End == caretPos)
            {
                _ParamIndex++;
                _ParameterLocation = ParameterLocation.End;
                return leftParam.Range.End;
            }
            _ParameterLocation = ParameterLocation.Start;
            return leftParam.Range.Start;
        }
        /// <summary>
        /// Builds the text-expansion string for the declaration. The type field is wrapped in
        /// block-anchor and caret commands, so the type is selected for typing first, and the name
        /// field follows it. Languages without type support get an implicitly typed lambda
        /// parameter holding only the name field. The comma follows the text for Start and precedes
        /// it for End, e.g. 'T n, ' versus ', T n'.
        /// </summary>
        string GetParameterExpansion(Method method)
        {
            if (method == null)
                return string.Empty;
            bool addComma = (method.Parameters.Count > 0) && (_DeleteRange.IsEmpty);
            string name = TextCommands.Field(GetParameterName(method), STR_Step2Message);
            Param param = new Param(TextCommands.BlockAnchor + TextCommands.FieldStart(STR_Step1Message) + GetParameterType(method) + TextCommands.FieldEnd() + TextCommands.Caret, name);
            if (!CodeRush.Language.SupportsTypes())
            {
                name = TextCommands.Caret + TextCommands.Field(GetParameterName(method), STR_Step2Message) + TextCommands.BlockAnchor;
                param = new LambdaImplicitlyTypedParam(name);
            }
            string result = CodeRush.Language.GenerateElement(param);
            result = CodeRush.StrUtil.RemoveLastLineTerminator(result);
            string comma = (addComma) ? ", " : "";
            switch (_ParameterLocation)
            {
                case ParameterLocation.Start:
                    return String.Format("{0}{1}", result, comma);
                case ParameterLocation.End:
                    return String.Format("{0}{1}", comma, result);
                default:
                    return String.Format("{0}{1}", result, comma);
            }
        }
        /// <summary>
        /// Formats the base name with the FormatParamName naming string, then asks NameCollision
        /// for a name unique within the method's scope.
        /// </summary>
        string GetParameterName(Method method)
        {
            if (method == null)
                return string.Empty;
            string name = CodeRush.Strings.Get("FormatParamName", STR_ParameterName);
            string uniqueName = NameCollision.GetUniqueNameInsideScope(method, name);
            return uniqueName;
        }
        /// <summary>
        /// Resets _ParamIndex to 0 and starts one character after the opening parenthesis, which is
        /// the result for an empty parameter list; otherwise the caret position decides.
        /// </summary>
        SourcePoint GetParameterPoint(Method method, SourcePoint caretPos)
        {
            if (method == null)
                return SourcePoint.Empty;
            _ParamIndex = 0;
            SourcePoint parensStart = new SourcePoint(method.ParensRange.Start.Line, method.ParensRange.Start.Offset + 1);
            LanguageElementCollection parameters = method.Parameters;
            if ((parameters == null) || (parameters.Count == 0))
                return parensStart;
            return GetLeftParameterPoint(parameters, parensStart, caretPos);
        }
        /// <summary>
        /// Uses the type remembered from an earlier session when there is one, otherwise the
        /// language's object type. The type is then simplified against the method's file before its
        /// text is generated.
        /// </summary>
        string GetParameterType(Method method)
        {
            if (method == null)
                return string.Empty;
            DevExpress.CodeRush.StructuralParser.TypeReferenceExpression typeReference = CodeRush.Language.GetObjectTypeReferenceExpression();
            if (!CodeRush.StrUtil.IsNullOrEmpty(_SpecifiedType))
                typeReference = new TypeReferenceExpression(_SpecifiedType);
            typeReference = SourceModelUtils.SimplifyTypeReference(method.FileNode, typeReference);
            string paramType = CodeRush.Language.GenerateElement(typeReference);
            paramType = CodeRush.StrUtil.RemoveLastLineTerminator(paramType);
            return paramType;
        }
        /// <summary>
        /// After the user has typed, reparses, finds the method again from its original start and
        /// returns the range that now holds the new parameter and its separator. With one parameter
        /// the range runs from after '(' to that parameter's end. In the middle it runs from the
        /// new parameter's start to the next parameter's start, e.g. 'T p, ' in M(T p, int a). At
        /// the end it starts at the previous parameter's end, e.g. ', T p'. A range that spans
        /// several lines is cut back to the end of its first line.
        /// </summary>
        SourceRange GetParameterDeleteRange(ITextBuffer buffer, out Method method)
        {
            CodeRush.Source.ParseIfTextChanged();
            method = null;
            method = GetActiveMethodOrPrototype(_InitialMethod.Range.Start);
            if (method == null)
                return SourceRange.Empty;
            SourcePoint parensStart = method.ParamOpenRange.End;
            SourcePoint parensEnd = method.ParamCloseRange.Start;
            int count = method.Parameters.Count;
            if (count > 0)
            {
                if (count == 1)
                {
                    parensEnd = method.Parameters[0].Range.End;
                }
                else
                    if (_ParamIndex < count - 1)
                    {
                        parensStart = method.Parameters[_ParamIndex].Range.Start;
                        // Starts at the following parameter and walks back through siblings until
                        // the node before it is a Param; the start of that node closes the range.
                        LanguageElement lastParam = method.Parameters[_ParamIndex + 1];
                        while ((lastParam != null) && !(lastParam.PreviousSibling is DevExpress.CodeRush.StructuralParser.Param))
                            lastParam = lastParam.PreviousSibling;
                        if (lastParam != null)
                            parensEnd = lastParam.Range.Start;
                    }
                    else
                    {
                        parensStart = method.Parameters[_ParamIndex - 1].Range.End;
                        parensEnd = method.Parameters[_ParamIndex].Range.End;
                    }
            }
            SourceRange result = new SourceRange(parensStart, parensEnd);
            if (result.LineCount > 1)
            {
                result = new SourceRange(result.Start, new SourcePoint(result.Start.Line, buffer.GetLineLength(result.Start.Line)));
            }
            return result;
        }
        /// <summary>
        /// Starts the declaration session. It resets the one-time name suggestion and subscribes
        /// the field handlers. The expansion is built while _DeleteRange and _ParameterLocation
        /// still describe the original signature. Then the replaced C++ parameter, if any, is
        /// removed and the fields are inserted at the chosen point.
        /// </summary>
        void IntroduceParameter(TextDocument document, Method method, SourcePoint newParameterPoint)
        {
            if ((document == null) || (method == null))
                return;
            _ParamNameWasSet = false;
            SubscribeEvents();
            string textMacro = GetParameterExpansion(method);
            if (!_DeleteRange.IsEmpty)
                document.DeleteText(_DeleteRange);
            CodeRush.Caret.MoveTo(newParameterPoint);
            CodeRush.TextExpansions.Insert(document, newParameterPoint, textMacro, false, false);
        }
        /// <summary>
        /// Asks AddParameterInstruction for an updated XML doc comment covering the parameter at
        /// _ParamIndex. An empty range means there is nothing to update; otherwise the comment
        /// becomes a change and its range is queued for formatting.
        /// </summary>
        void AddXmlDocCommentIfNeeded(ReplacementsInfo replacaements, FileChangeCollection changes, Method method, string fileName)
        {
            if ((method == null) || string.IsNullOrEmpty(fileName) || (changes == null) || (replacaements == null))
                return;
            SourceRange range;
            string comment = AddParameterInstruction.GetNewXmlDocCommentExpansion(method, _ParamName, _ParamName, _ParamIndex, out range);
            if (range.IsEmpty)
                return;
            changes.Add(new FileChange(fileName, range, comment));
            replacaements.Formatting.Add(fileName, range);
        }
        /// <summary>
        /// Finishes a declaration session. The typed parameter text is read first, then the buffer
        /// is undone to the marker, which restores the original signature. The text then goes to
        /// the manager as a replacement, together with an add-parameter instruction. The order
        /// matters: after the rollback the typed text exists only in paramText.
        /// </summary>
        void ApplyRefactoringForMethod()
        {
            ITextBuffer buffer = CodeRush.TextBuffers.Active;
            if ((_Manager == null) || (buffer == null))
                return;
            string paramText = string.Empty;
            Method method;
            SourceRange paramRange = GetParameterDeleteRange(buffer, out method);
            if (!paramRange.IsEmpty)
                paramText = buffer.GetText(paramRange);
            // When the rollback fails, the manager closes the change through EndChanges instead of
            // replaying the replacements.
            bool rolledBack = RollbackUndoStackToMarkerUnit(buffer);
            try
            {
                ReplacementsInfo replacements = GetReplacementsForActiveDeclaration(buffer.FullName, paramText, method, paramRange);
                try
                {
                    // After a rollback, the symbols for the method's file are invalidated and
                    // resynchronised so the cascade analysis works on the restored source.
                    // Failures here are logged and the refactoring continues.
                    if (rolledBack && (method != null) && (method.FileNode != null) && (method.Project != null))
                    {
                        ProjectElement project = method.Project as ProjectElement;
                        project.InvalidateProjectSymbolsCore(method.FileNode.Name, true);
                        project.SyncProjectSymbols();
                    }
                }
                catch (Exception exc)
                {
                    Log.SendException(exc);
                }
                CodeRush.Source.ParseIfTextChanged();
                // The method is looked up again because the rollback changed the buffer, and the
                // earlier element describes the edited text.
                method = GetActiveMethodOrPrototype(_InitialMethod.Range.Start);
                SourcePoint insertPoint;
                string code;
                // Captures the default constructor text before the change, for the case where
                // derived types rely on it; InsertDefaultConstructorIfNeeded puts it back after
                // the manager has applied the instruction.
                GetDefaultConstructorIfNeeded(method, out insertPoint, out code);
                // The instruction carries the index, type and name read from the fields.
                // ExcludeActiveElement is set alongside the replacements, which already hold the
                // active declaration's edit.
                AddParameterInstruction instruction = new AddParameterInstruction(_ParamIndex, _ParamType, _ParamName, false);
                instruction.ExcludeActiveElement = true;
                if (rolledBack)
                    _Manager.ApplyProcessInstruction(replacements, rpIntroduceParameter, method, instruction, rpIntroduceParameter.DisplayName, true, true);
                else
                    _Manager.EndChanges(rpIntroduceParameter, instruction, true, true);
                InsertDefaultConstructorIfNeeded(insertPoint, code);
            }
            finally
            {
                // State is cleared even when applying throws.
                ClearVariables();
            }
        }
        /// <summary>
        /// Builds the change for the declaration itself. A replaced C++ parameter becomes a
        /// replacement of _DeleteRange with the typed text; otherwise the text is inserted at
        /// paramRange.Start. The XML doc change joins the same collection, and nothing is
        /// registered when the collection stays empty.
        /// </summary>
        ReplacementsInfo GetReplacementsForActiveDeclaration(string fileName, string paramText, Method method, SourceRange paramRange)
        {
            FileChangeCollection changes = new FileChangeCollection();
            if (!_DeleteRange.IsEmpty)
                changes.Add(new FileChange(fileName, _DeleteRange, paramText));
            else
                if (!paramRange.IsEmpty)
                    changes.Add(new FileChange(fileName, paramRange.Start, paramText));
            ReplacementsInfo replacements = new ReplacementsInfo();
            AddXmlDocCommentIfNeeded(replacements, changes, method, fileName);
            if ((changes != null) && (changes.Count != 0))
            {
                replacements.AddReplacements(method, changes, true);
            }
            return replacements;
        }
        /// <summary>
        /// Placeholder argument: the default value generated for System.Object, made unique within
        /// the calling method or accessor. Outside any method the raw default is used.
        /// </summary>
        string GetArgumentName(LanguageElement methodReference)
        {
            if (methodReference == null)
                return string.Empty;
            LanguageElement method = methodReference.GetParentMethodOrEventAccessor();
            string name = DefaultValueGenerator.GenerateDefaultValueForType("System.Object");
            if (method == null)
                return name;
            string uniqueName = NameCollision.GetUniqueNameInsideScope(method, name);
            return uniqueName;
        }
        /// <summary>
        /// Returns the argument whose first range contains the caret, or null when the caret lies
        /// between arguments or outside all of them.
        /// </summary>
        IExpression GetLeftArgument(IExpressionCollection arguments, SourcePoint caretPos)
        {
            if (arguments == null)
                return null;
            for (int i = 0; i < arguments.Count; i++)
            {
                IExpression argument = arguments[i];
                if (argument.FirstRange.Contains(caretPos))
                    return argument;
            }
            return null;
        }
        /// <summary>
        /// Same placement rule as for parameters. A caret at an argument's end places the text
        /// after it at index + 1 with a leading comma; a caret elsewhere in it places the text
        /// before it. A caret in no argument, such as just after a comma, falls back to the start
        /// of the parentheses at index 0, with a trailing comma.
        /// </summary>
        SourcePoint GetLeftArgumentPoint(IExpressionCollection arguments, SourcePoint parensStart, SourcePoint caretPos)
        {
            _ParameterLocation = ParameterLocation.Start;
            if (arguments == null || arguments.Count == 0)
                return parensStart;
            IExpression leftArg = GetLeftArgument(arguments, caretPos);
            if (leftArg == null)
                return parensStart;
            _ParamIndex = arguments.IndexOf(leftArg);
            if ((SourcePoint)leftArg.FirstRange.End == caretPos)
            {
                _ParamIndex++;
                _ParameterLocation = ParameterLocation.End;
                return leftArg.FirstRange.End;
            }
            else
            {
                return leftArg.FirstRange.Start;
            }
        }
        /// <summary>
        /// Returns the parentheses of a call expression, call statement or object creation,
        /// stepping from a method reference to its parent first; any other element gives an empty
        /// range.
        /// </summary>
        SourceRange GetParensRange(LanguageElement element)
        {
            if (element == null)
                return SourceRange.Empty;
            if (element is MethodReferenceExpression)
                element = element.Parent;
            MethodCallExpression callExpression = element as MethodCallExpression;
            if (callExpression != null)
                return callExpression.ParensRange;
            MethodCall call = element as MethodCall;
            if (call != null)
                return call.ParensRange;
            ObjectCreationExpression objectCreation = element as ObjectCreationExpression;
            if (objectCreation != null)
                return objectCreation.ParensRange;
            return SourceRange.Empty;
        }
        /// <summary>
        /// An object creation is its own call node, while other references are looked up through
        /// their parent. It sets _ParamIndex to 0 and starts one character after '(', which is the
        /// result for a call without arguments.
        /// </summary>
        SourcePoint GetArgumentPoint(LanguageElement methodReference, SourcePoint caretPos)
        {
            if (methodReference == null)
                return SourcePoint.Empty;
            LanguageElement element = null;
            if (methodReference is ObjectCreationExpression)
                element = methodReference;
            else
                element = methodReference.Parent;
            if (element == null)
                return SourcePoint.Empty;
            SourceRange ParensRange = GetParensRange(element);
            SourcePoint parensStart = new SourcePoint(ParensRange.Start.Line, ParensRange.Start.Offset + 1);
            IExpressionCollection arguments = GetArguments(element);
            _ParamIndex = 0;
            if ((arguments == null) || (arguments.Count == 0))
                return parensStart;
            return GetLeftArgumentPoint(arguments, parensStart, caretPos);
        }
        /// <summary>
        /// Builds the call-site expansion: one argument field, selected between the block-anchor
        /// and caret commands, joined by the same Start/End comma rule as parameters. A comma is
        /// added whenever the call already has arguments.
        /// </summary>
        string GetArgumentExpansion(LanguageElement methodReference)
        {
            if (methodReference == null)
                return string.Empty;
            bool addComma = GetArguments(methodReference).Count > 0;
            ElementReferenceExpression name = new ElementReferenceExpression(TextCommands.BlockAnchor + TextCommands.Field(GetArgumentName(methodReference), this.STR_ArgumentMessage) + TextCommands.Caret);
            string result = CodeRush.Language.GenerateElement(name);
            result = CodeRush.StrUtil.RemoveLastLineTerminator(result);
            string comma = (addComma) ? ", " : "";
            switch (_ParameterLocation)
            {
                case ParameterLocation.Start:
                    return String.Format("{0}{1}", result, comma);
                case ParameterLocation.End:
                    return String.Format("{0}{1}", comma, result);
                default:
                    return String.Format("{0}{1}", result, comma);
            }
        }
        /// <summary>
        /// Starts the call-site session like IntroduceParameter but deletes nothing. An empty point
        /// ends it before any handler is subscribed.
        /// </summary>
        void IntroduceArgument(TextDocument document, LanguageElement method, SourcePoint newParameterPoint)
        {
            if ((document == null) || (method == null) || newParameterPoint.IsEmpty)
                return;
            _ParamNameWasSet = false;
            SubscribeEvents();
            string textMacro = GetArgumentExpansion(method);
            CodeRush.Caret.MoveTo(newParameterPoint);
            CodeRush.TextExpansions.Insert(document, newParameterPoint, textMacro, false, false);
        }
        /// <summary>
        /// Call-site counterpart of GetParameterDeleteRange, measured inside the parentheses. With
        /// no arguments the range runs from after '(' to before ')'. With one argument it ends at
        /// that argument's end. Otherwise it takes in the separator on the side set by _ParamIndex,
        /// e.g. 'v, ' for v in M(v, x).
        /// </summary>
        SourceRange GetArgumentDeleteRange(LanguageElement initialElement)
        {
            if (initialElement == null)
                return SourceRange.Empty;
            CodeRush.Source.ParseIfTextChanged();
            LanguageElement method = GetActiveMethodCallOrExpression(initialElement.Range.Start);
            if (method == null)
                return SourceRange.Empty;
            IExpressionCollection arguments = GetArguments(method);
            SourceRange parens = GetParensRange(method);
            SourcePoint argsStart = parens.Start.OffsetPoint(0, 1);
            SourcePoint argsEnd = parens.End.OffsetPoint(0, -1);
            int count = arguments.Count;
            if (count > 0)
            {
                if (count == 1)
                {
                    argsEnd = arguments[0].FirstRange.End;
                }
                else
                    if (_ParamIndex < count - 1)
                    {
                        argsStart = arguments[_ParamIndex].FirstRange.Start;
                        IElement lastParam = arguments[_ParamIndex + 1];
                        while ((lastParam != null) && !(lastParam.PreviousSibling is IExpression))
                            lastParam = lastParam.PreviousSibling;
                        if (lastParam != null)
                            argsEnd = lastParam.FirstRange.Start;
                    }
                    else
                    {
                        argsStart = arguments[_ParamIndex - 1].FirstRange.End;
                        argsEnd = arguments[_ParamIndex].FirstRange.End;
                    }
            }
            SourceRange result = new SourceRange(argsStart, argsEnd);
            return result;
        }
        /// <summary>
        /// Finishes a call-site session. It reads the typed argument, rolls back to the marker,
        /// inserts the text through a replacement and lets the manager apply the add-parameter
        /// instruction, whose type and name come from InitializeParamNameAndType. The call is found
        /// again after reparsing, starting from the manager's active reference.
        /// </summary>
        void ApplyRefactoringForReference()
        {
            ITextBuffer buffer = CodeRush.TextBuffers.Active;
            if ((_Manager == null) || (buffer == null))
                return;
            string argumentText = string.Empty;
            SourceRange argumentRange = GetArgumentDeleteRange(_Manager.ActiveReference);
            if (!argumentRange.IsEmpty)
                argumentText = buffer.GetText(argumentRange);
            bool rolledBack = RollbackUndoStackToMarkerUnit(buffer);
            try
            {
                ReplacementsInfo replacements = GetReplacementsForActiveReference(buffer, argumentText, argumentRange);
                CodeRush.Source.ParseIfTextChanged();
                LanguageElement method = GetActiveMethodCallOrExpression(_Manager.ActiveReference.Range.Start);
                SourcePoint insertPoint;
                string code;
                GetDefaultConstructorIfNeeded(method, out insertPoint, out code);
                AddParameterInstruction instruction = new AddParameterInstruction(_ParamIndex, _ParamType, _ParamName, false);
                instruction.ExcludeActiveElement = true;
                if (rolledBack)
                    _Manager.ApplyProcessInstruction(replacements, rpIntroduceParameter, CascadeReplacementManager.GetActiveMethodReference(method), instruction, rpIntroduceParameter.DisplayName, true, true);
                else
                    _Manager.EndChanges(rpIntroduceParameter, instruction, true, true);
                InsertDefaultConstructorIfNeeded(insertPoint, code);
            }
            finally
            {
                ClearVariables();
            }
        }
        /// <summary>
        /// Inserts the captured constructor text only when GetDefaultConstructorIfNeeded found some
        /// and an active text view has a document.
        /// </summary>
        void InsertDefaultConstructorIfNeeded(SourcePoint insertPoint, string code)
        {
            if (insertPoint == SourcePoint.Empty || string.IsNullOrEmpty(code))
                return;
            if (CodeRush.TextViews.Active == null || CodeRush.TextViews.Active.TextDocument == null)
                return;
            CodeRush.TextExpansions.Insert(CodeRush.TextViews.Active.TextDocument, insertPoint, code, true, true);
        }
        /// <summary>
        /// Applies when the target resolves to a default constructor whose type has descendants
        /// that need it. It then captures the constructor's start and its regenerated text before
        /// the new parameter is added; otherwise both outputs stay empty.
        /// </summary>
        void GetDefaultConstructorIfNeeded(LanguageElement target, out SourcePoint insertPoint, out string defaultConstructorCode)
        {
            insertPoint = SourcePoint.Empty;
            defaultConstructorCode = null;
            IMethodElement method = GetMethodElement(target);
            if (method == null || !method.IsConstructor || !SourceModelUtils.IsDefaultConstructor(method) || method.ParentType == null)
                return;
            if (!NeedCreateDefaultConstructor(method))
                return;
            LanguageElement declaration = method.ToLanguageElement();
            insertPoint = declaration.Range.Start;
            defaultConstructorCode = CodeRush.Language.GenerateElement(declaration);
        }
        /// <summary>
        /// Returns true when a descendant type declares no constructor, or has a constructor
        /// without a base(...) initializer; with no descendants it returns false. For class B : A {
        /// public B() {} }, B's constructor has no base initializer, so it still needs A's
        /// parameterless constructor.
        /// </summary>
        bool NeedCreateDefaultConstructor(IMethodElement method)
        {
            ITypeElement[] derivedTypes = LiteModelUtils.GetAllDescendants(method.ParentType);
            if (derivedTypes == null || derivedTypes.Length == 0)
                return false;
            foreach (ITypeElement declaration in derivedTypes)
            {
                bool isConstructorExists = false;
                foreach (IMemberElement member in declaration.Members)
                {
                    IMethodElement constructor = member as IMethodElement;
                    if (constructor != null && constructor.IsConstructor)
                    {
                        isConstructorExists = true;
                        bool isCallsBase = true;
                        foreach (IElement element in constructor.AllChildren)
                        {
                            IConstructorInitializerElement initializer = element as IConstructorInitializerElement;
                            if (initializer != null && initializer.Target == InitializerTarget.Base)
                            {
                                isCallsBase = false;
                                break;
                            }
                        }
                        if (isCallsBase)
                        {
                            return true;
                        }
                    }
                }
                if (!isConstructorExists)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Uses a method element directly; otherwise resolves the element's declaration, which for
        /// a call is the called method.
        /// </summary>
        IMethodElement GetMethodElement(LanguageElement target)
        {
            if (target == null)
                return null;
            IMethodElement method = target as IMethodElement;
            if (method != null)
                return method;
            method = target.GetDeclaration() as IMethodElement;
            return method;
        }
        /// <summary>
        /// With an empty range, nothing is inserted and an empty replacement set is returned.
        /// Otherwise the typed argument is inserted at the range start and registered against the
        /// active reference.
        /// </summary>
        ReplacementsInfo GetReplacementsForActiveReference(ITextBuffer activeBuffer, string argumentText, SourceRange argumentRange)
        {
            if (argumentRange.IsEmpty)
                return new ReplacementsInfo();
            FileChangeCollection changes = new FileChangeCollection();
            changes.Add(new FileChange(activeBuffer.FullName, argumentRange.Start, argumentText));
            ReplacementsInfo replacements = new ReplacementsInfo();
            replacements.AddReplacements(_Manager.ActiveReference, changes, true);
            return replacements;
        }
        /// <summary>
        /// Clears and repaints the linked-identifier list of the first active identifier found at
        /// the caret; no list means nothing to do.
        /// </summary>
        void ClearLinksAtCaret(TextDocument document, SourcePoint caret)
        {
            if ((document == null) || (caret.IsEmpty))
                return;
            ILinkedIdentifier[] identifiers = CodeRush.LinkedIdentifiers.Find(document, new SourceRange(caret), LinkedIdentifierFindOptions.ActiveOnly);
            if ((identifiers == null) || (identifiers.Length == 0))
                return;
            ILinkedIdentifierList list = identifiers[0].List;
            if (list != null)
            {
                list.Clear();
                list.Invalidate();
            }
        }
        /// <summary>
        /// The three field tests compare a field's description with the prompt strings; a null
        /// field never matches.
        /// </summary>
        bool IsNameField(TextField field)
        {
            if (field == null)
                return false;
            return field.Description == STR_Step2Message;
        }
        bool IsArgumentField(TextField field)
        {
            if (field == null)
                return false;
            return field.Description == STR_ArgumentMessage;
        }
        bool IsTypeField(TextField field)
        {
            if (field == null)
                return false;
            return field.Description == STR_Step1Message;
        }
        /// <summary>
        /// Records the typed type for this session and also keeps it, without CR and LF, as the
        /// default type for later sessions.
        /// </summary>
        void InitializeParamType(TextField textField)
        {
            if (textField == null)
                return;
            _ParamType = GetFieldText(textField);
            _SpecifiedType = _ParamType;
            if (!CodeRush.StrUtil.IsNullOrEmpty(_SpecifiedType))
            {
                _SpecifiedType = _SpecifiedType.Replace("\r", string.Empty);
                _SpecifiedType = _SpecifiedType.Replace("\n", string.Empty);
            }
        }
        /// <summary>
        /// Stores the typed name and the field's end point.
        /// </summary>
        void InitializeParamName(TextField textField)
        {
            if (textField == null)
                return;
            _ParamPoint = textField.End;
            _ParamName = GetFieldText(textField);
        }
        /// <summary>
        /// Returns the resolved type of an expression as text without its namespace. A type
        /// reference is rebuilt, and when it is generic its first type argument is wrapped in a
        /// field so the user can correct it. Other types use the type name, with built-in names
        /// turned into the language's simple name. Anything that is not an expression gives null.
        /// </summary>
        public string GetElementTypeFromResolver(LanguageElement element)
        {
            if (element == null) return null;
            DevExpress.CodeRush.StructuralParser.Expression argExpression = element as DevExpress.CodeRush.StructuralParser.Expression;
            if (argExpression == null) return null;
            IElement type = CodeRush.Refactoring.GetExpressionType(argExpression);
            if (type is ITypeReferenceExpression)
            {
                TypeReferenceExpression typeRef = SourceModelUtils.CreateTypeReferenceExpression(type, true);
                if (typeRef != null && typeRef.IsGeneric)
                {
                    TypeReferenceExpressionCollection genericArgs = typeRef.TypeArguments;
                    if (genericArgs != null && genericArgs.Count > 0)
                    {
                        TypeReferenceExpression genericArg = genericArgs[0];
                        genericArgs[0] = new TypeReferenceExpression(TextCommands.Field(genericArg.Name, "Enter a valid return type"));
                    }
                    typeRef.TypeArguments = genericArgs;
                }
                string code = CodeRush.Language.GenerateExpressionCode(typeRef);
                return CodeRush.Source.StripNamespace(code);
            }
            else
            {
                string typeName = CodeRush.Refactoring.GetExpressionTypeName(argExpression);
                if (CodeRush.Language.IsBuiltInType(typeName))
                    return CodeRush.Language.GetSimpleTypeName(typeName);
                return CodeRush.Source.StripNamespace(typeName);
            }
        }
        /// <summary>
        /// Used for the argument field. The name is the default parameter name. The type starts as
        /// the generated 'object' reference, then the resolver's type of the active element
        /// replaces it, or the code-mod type when the resolver gives nothing.
        /// </summary>
        void InitializeParamNameAndType(TextField textField)
        {
            if (textField == null)
                return;
            _ParamPoint = textField.End;
            _ParamName = CodeRush.Strings.Get("FormatParamName", STR_ParameterName);
            _ParamType = CodeRush.Language.GenerateElement(new TypeReferenceExpression("object"));
            CodeRush.Source.ParseIfTextChanged();
            LanguageElement active = CodeRush.Source.Active;
            if (active != null)
            {
                string paramType = GetElementTypeFromResolver(active);
                if (string.IsNullOrEmpty(paramType))
                    paramType = CodeRush.CodeMod.GetElementType(active);
                paramType = CodeRush.Source.StripNamespace(paramType);
                if (CodeRush.Language.IsBuiltInType(paramType))
                    paramType = CodeRush.Language.GetSimpleTypeName(paramType);
                if (!string.IsNullOrEmpty(paramType))
                {
                    _ParamType = paramType;
                }
            }
        }
        /// <summary>
        /// The name and type tests exclude each other; the argument test runs on its own.
        /// </summary>
        void GetDataFromField(TextField field)
        {
            if (IsNameField(field))
                InitializeParamName(field);
            else
                if (IsTypeField(field))
                    InitializeParamType(field);
            if (IsArgumentField(field))
                InitializeParamNameAndType(field);
        }
        void ActivateRefactoring()
        {
            rpIntroduceParameter.Activate();
        }
        void DeactivateRefactoring()
        {
            rpIntroduceParameter.Deactivate();
        }
        /// <summary>
        /// Stops watching and removes the fields before StopRefactoring, because the fields can
        /// only be cleared while _AppliedTextDocument is still set.
        /// </summary>
        void CancelRefactoring(bool displayFeedback)
        {
            StopWatchingForTextChanges();
            ClearAllFields();
            StopRefactoring();
            if (displayFeedback)
                bfCancelled.Show();
            _Manager = null;
        }
        void StopRefactoring()
        {
            ClearVariables();
            DeactivateRefactoring();
            UnsubscribeEvents();
        }
        /// <summary>
        /// Throws when either argument is null. It clears _DeleteRange before GetParameterPoint can
        /// set it again for a C++ replacement.
        /// </summary>
        void ActivateUIForDeclaration(TextDocument document, Method method, SourcePoint caretPos)
        {
            if (document == null)
                throw new NullReferenceException("Active document is null.");
            if (method == null)
                throw new NullReferenceException("Active method is null.");
            _DeleteRange = SourceRange.Empty;
            SourcePoint newParameterPoint = GetParameterPoint(method, caretPos);
            if (newParameterPoint.IsEmpty)
            {
                Log.SendErrorWithStackTrace("Can't get a point for the new parameter.");
                return;
            }
            IntroduceParameter(document, method, newParameterPoint);
        }
        /// <summary>
        /// Logs and returns instead of throwing when the input is null or no insertion point is
        /// found.
        /// </summary>
        void ActivateUIForReference(TextDocument document, LanguageElement methodReference, SourcePoint caretPos)
        {
            if (document == null)
            {
                Log.SendErrorWithStackTrace("Active document is null.");
                return;
            }
            if (methodReference == null)
            {
                Log.SendErrorWithStackTrace("Active method reference is null.");
                return;
            }
            SourcePoint newParameterPoint = GetArgumentPoint(methodReference, caretPos);
            if (newParameterPoint.IsEmpty)
            {
                Log.SendErrorWithStackTrace("Can't get a point for the new parameter.");
                return;
            }
            IntroduceArgument(document, methodReference, newParameterPoint);
        }
        /// <summary>
        /// Dispatches on the result of BeginChanges. The active method or reference comes from the
        /// element the manager returned, not from the original caret element.
        /// </summary>
        void ActivateUI(ReplacementActivationResult activationResult, LanguageElement element, SourcePoint caret)
        {
            if (element == null)
                return;
            switch (activationResult)
            {
                case ReplacementActivationResult.NotActivated:
                    break;
                case ReplacementActivationResult.ActivatedForDeclaration:
                    ActivateUIForDeclaration(_AppliedTextDocument, CascadeReplacementManager.GetActiveMethod(element), caret);
                    break;
                case ReplacementActivationResult.ActivatedForReference:
                    ActivateUIForReference(_AppliedTextDocument, CascadeReplacementManager.GetActiveMethodReference(element), caret);
                    break;
            }
        }
        /// <summary>
        /// _SpecifiedType, the rollback guard and the watch state are not reset here, so a
        /// remembered type survives between sessions.
        /// </summary>
        void ClearVariables()
        {
            _InitialMethod = null;
            _AppliedTextDocument = null;
            _ParamIndex = -1;
            _ParamName = String.Empty;
            _ParamType = String.Empty;
            _Manager = null;
            _DeleteRange = SourceRange.Empty;
        }
        /// <summary>
        /// Pushes the marker that RollbackUndoStackToMarkerUnit later searches for.
        /// StartRefactoring adds it before any session edit, so undoing to it restores the text as
        /// it was before the session.
        /// </summary>
        void AddMarkerUnitToUndoStack(TextDocument document)
        {
            CodeRush.UndoStack.Add(document, new StartAddParameterUndoUnit(document));
        }
        /// <summary>
        /// Finds the first undo action, in GetUndoActions order, whose unit is the marker and
        /// passes it to Undo. While this runs the guard flag makes the undo and buffer handlers
        /// ignore the resulting events. A re-entrant call returns true at once; a missing buffer or
        /// undo manager returns false; exceptions are logged and return false.
        /// </summary>
        bool RollbackUndoStackToMarkerUnit(ITextBuffer buffer)
        {
            if (_RollingBackUndoStack)
                return true;
            if (buffer == null)
                return false;
            IUndoManager undoManager = buffer.UndoManager;
            if (undoManager == null)
                return false;
            _RollingBackUndoStack = true;
            try
            {
                IUndoRedoAction actionUnit = null;
                IUndoRedoAction[] undoActions = undoManager.GetUndoActions();
                foreach (IUndoRedoAction action in undoActions)
                {
                    if (action.UndoUnit is StartAddParameterUndoUnit)
                    {
                        actionUnit = action;
                        break;
                    }
                }
                undoManager.Undo(actionUnit);
                return true;
            }
            catch (Exception exc)
            {
                Log.SendException(exc);
                return false;
            }
            finally
            {
                _RollingBackUndoStack = false;
            }
        }
        /// <summary>
        /// Attaches the buffer and caret handlers and records the active buffer; a second call does
        /// nothing while already watching.
        /// </summary>
        void StartWatchingForTextChanges()
        {
            if (_WatchingForTextChanges)
                return;
            DevExpress.CodeRush.Core.EventNexus.TextBufferChanging += new DevExpress.ZenmeRix.TextBuffers.TextBufferChangingEventHandler(EventNexus_TextBufferChanging);
            DevExpress.CodeRush.Core.EventNexus.TextBufferRemoved += new DevExpress.ZenmeRix.TextBuffers.TextBufferRemovedEventHandler(EventNexus_TextBufferRemoved);
            DevExpress.CodeRush.Core.EventNexus.CaretMoved += new DevExpress.CodeRush.Core.CaretMovedEventHandler(EventNexus_CaretMoved);
            _WatchedTextBuffer = CodeRush.TextBuffers.Active;
            _WatchingForTextChanges = true;
        }
        /// <summary>
        /// Detaches the same handlers and forgets the buffer; does nothing when not watching.
        /// </summary>
        void StopWatchingForTextChanges()
        {
            if (!_WatchingForTextChanges)
                return;
            DevExpress.CodeRush.Core.EventNexus.CaretMoved -= new DevExpress.CodeRush.Core.CaretMovedEventHandler(EventNexus_CaretMoved);
            DevExpress.CodeRush.Core.EventNexus.TextBufferRemoved -= new DevExpress.ZenmeRix.TextBuffers.TextBufferRemovedEventHandler(EventNexus_TextBufferRemoved);
            DevExpress.CodeRush.Core.EventNexus.TextBufferChanging -= new DevExpress.ZenmeRix.TextBuffers.TextBufferChangingEventHandler(EventNexus_TextBufferChanging);
            _WatchedTextBuffer = null;
            _WatchingForTextChanges = false;
        }
        /// <summary>
        /// Begins a session; without a cascade manager nothing happens. The marker goes on the undo
        /// stack before BeginChanges, so later rollbacks restore the pre-session text. Setup runs
        /// inside one compound action named after the provider. On failure the provider is
        /// deactivated, the action is aborted and the exception rethrown; the action is closed
        /// either way.
        /// </summary>
        void StartRefactoring(ApplyRefactoringEventArgs ea)
        {
            _Manager = ea.GetCascadeManager();
            if (_Manager == null)
                return;
            ClearLinksAtCaret(ea.TextDocument, ea.Caret);
            ActivateRefactoring();
            _AppliedTextDocument = ea.TextDocument;
            AddMarkerUnitToUndoStack(_AppliedTextDocument);
            LanguageElement activeReference = GetActiveMethodReference(ea.Element, ea.SelectionRange);
            if (activeReference == null)
                activeReference = CascadeReplacementManager.GetActiveMethod(ea.Element);
            ICompoundAction action = ((ITextBuffer)_AppliedTextDocument).NewCompoundAction(rpIntroduceParameter.DisplayName, true);
            try
            {
                LanguageElement eActiveElement;
                ReplacementActivationResult activationResult = _Manager.BeginChanges(activeReference, out eActiveElement);
                // The declaration path reads this later to find the method again after reparsing.
                _InitialMethod = CascadeReplacementManager.GetActiveMethod(eActiveElement);
                ActivateUI(activationResult, eActiveElement, ea.Caret);
            }
            catch
            {
                DeactivateRefactoring();
                action.Abort();
                throw;
            }
            finally
            {
                action.Close();
            }
        }
        private void LoadOptions()
        {
            _Options = AddParameterOptions.LoadFrom(new DecoupledStorage("Editor\\Refactoring", "Add Parameter"));
        }
        #endregion

        #region Properties
        /// <summary>
        /// Options load lazily from decoupled storage on first access.
        /// </summary>
        private AddParameterOptions Options
        {
            get
            {
                if (_Options == null)
                    LoadOptions();
                return _Options;
            }
        }
        #endregion
        #endregion

        #region Event Handlers
        void rpIntroduceParameter_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = GetAvailability(ea);
        }
        /// <summary>
        /// Clears any state left over from an earlier session before a new one starts.
        /// </summary>
        void rpIntroduceParameter_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            ClearVariables();
            StartRefactoring(ea);
        }
        /// <summary>
        /// An undo during a session is cancelled and replaced by a rollback to the marker, then the
        /// session ends with feedback. Undo actions raised by that rollback pass through because of
        /// the guard.
        /// </summary>
        void EventNexus_UndoActionExecuting(UndoRedoActionExecutingEventArgs ea)
        {
            if (_RollingBackUndoStack)
                return;
            ea.Cancel = true;
            RollbackUndoStackToMarkerUnit(_AppliedTextDocument);
            CancelRefactoring(true);
        }
        /// <summary>
        /// Edits to the watched buffer that do not come from the rollback are cancelled.
        /// CancelAndInsertTextChange then undoes and ends the session and replays the edit on the
        /// buffer. Because watching has already stopped by then, the replayed SetText does not
        /// re-enter this handler.
        /// </summary>
        void EventNexus_TextBufferChanging(DevExpress.ZenmeRix.TextBuffers.TextBufferChangingEventArgs ea)
        {
            if (_RollingBackUndoStack)
                return;
            if (ea.TextBuffer != _WatchedTextBuffer)
                return;
            if (CodeRush.TextViews.Active == null)
                return;
            ea.Cancel = true;
            CancelAndInsertTextChange(ea);
        }
        void CancelAndInsertTextChange(DevExpress.ZenmeRix.TextBuffers.TextBufferChangingEventArgs ea)
        {
            RollbackUndoStackToMarkerUnit(_WatchedTextBuffer);
            CancelRefactoring(true);
            ea.TextBuffer.SetText(ea.DeletionRange, ea.NewText);
        }
        /// <summary>
        /// Ends the session without feedback when a buffer is removed while watching.
        /// </summary>
        void EventNexus_TextBufferRemoved(TextBufferRemovedEventArgs ea)
        {
            CancelRefactoring(false);
        }
        /// <summary>
        /// Once the caret enters the name or type field, watching stops, so typing in the fields is
        /// not treated as an outside edit.
        /// </summary>
        void EventNexus_CaretMoved(CaretMovedEventArgs ea)
        {
            CaretPosition newPosition = ea.NewPosition;
            if (newPosition == null)
                return;
            TextDocument document = newPosition.TextDocument;
            if (document == null)
                return;
            DevExpress.CodeRush.Core.TextField textField = document.TextFields.GetFieldAt(newPosition.SourcePoint);
            if (textField == null)
                return;
            if (IsNameField(textField) || IsTypeField(textField))
                StopWatchingForTextChanges();
        }
        void EventNexus_TextFieldCommitted(DevExpress.CodeRush.Core.TextFieldEventArgs ea)
        {
            GetDataFromField(ea.TextField);
        }
        /// <summary>
        /// Reads the field being left. When the caret is now in another field of this session, that
        /// field's text is selected for overtyping. Leaving the fields in any other way rolls back
        /// to the marker and cancels with feedback.
        /// </summary>
        void EventNexus_TextFieldDeactivated(DevExpress.CodeRush.Core.TextFieldEventArgs ea)
        {
            GetDataFromField(ea.TextField);
            TextView view = CodeRush.Documents.ActiveTextView;
            DevExpress.CodeRush.Core.TextField textField = (_AppliedTextDocument != null) ? _AppliedTextDocument.TextFields.GetFieldAt(view.Caret.SourcePoint) : null;
            if (IsNameField(textField) || IsTypeField(textField) || IsArgumentField(textField))
            {
                view.Selection.Set(textField.Range);
                return;
            }
            ITextBuffer buffer = CodeRush.TextBuffers.Active;
            if (buffer != null)
            {
                RollbackUndoStackToMarkerUnit(buffer);
                CancelRefactoring(true);
            }
        }
        /// <summary>
        /// Deleting any of the session's fields cancels it without feedback.
        /// </summary>
        void EventNexus_TextFieldDeleted(TextFieldEventArgs ea)
        {
            DevExpress.CodeRush.Core.TextField textField = ea.TextField;
            if (textField == null)
                return;
            if (IsNameField(textField) || IsTypeField(textField) || IsArgumentField(textField))
                CancelRefactoring(false);
        }
        /// <summary>
        /// Runs once every field is committed. The provider is deactivated and handlers detached
        /// before applying, and the manager's state picks the path, with the declaration checked
        /// first.
        /// </summary>
        void EventNexus_AllTextFieldsCommitted(EventArgs ea)
        {
            DeactivateRefactoring();
            UnsubscribeEvents();
            if (_Manager == null)
                return;
            if (_Manager.ActiveDeclaration != null)
                ApplyRefactoringForMethod();
            else
                if (_Manager.ActiveReference != null)
                    ApplyRefactoringForReference();
        }
        #region Event Handlers
        void EventNexus_BeforeTemplateExpand(BeforeTemplateExpandEventArgs ea)
        {
        }
        void EventNexus_ProcessTemplateExpansion(ProcessTemplateExpansionEventArgs ea)
        {
            if ((rpIntroduceParameter == null) || (CodeRush.Refactoring.Active != rpIntroduceParameter) || (_AppliedTextDocument == null))
                return;
            DevExpress.CodeRush.Core.TextField lastField = _AppliedTextDocument.LastActiveField;
            if (lastField != null)
                IsTypeField(lastField);
        }
        void EventNexus_GetAutoDeclareInfo(AutoDeclareInfoEventArgs ea)
        {
            // Supplies the auto-declare type while this provider is the active refactoring. In the
            // type field it uses that field's own text; in the name field it uses the type read
            // from the type field. Arguments are used only when the type is non-empty.
            if ((rpIntroduceParameter == null) || (CodeRush.Refactoring.Active != rpIntroduceParameter) || (_AppliedTextDocument == null))
                return;
            DevExpress.CodeRush.Core.TextField field = _AppliedTextDocument.LastActiveField;
            if (field == null)
                return;
            if (IsTypeField(field))
            {
                string type = _AppliedTextDocument.GetText(field.Range);
                ea.Type = type;
                ea.UseArgs = !CodeRush.StrUtil.IsNullOrEmpty(type);
            }
            if (IsNameField(field))
            {
                ea.Type = _ParamType;
                ea.UseArgs = !CodeRush.StrUtil.IsNullOrEmpty(_ParamType);
            }
        }
        /// <summary>
        /// Replaces the default auto-declare during a session. In the type field, FieldAccept moves
        /// on, and if the next field is the name field the suggested name is written there and
        /// selected. In the name field the suggestion is written and selected directly.
        /// </summary>
        void EventNexus_BeforeAutoDeclare(BeforeAutoDeclareEventArgs ea)
        {
            if ((rpIntroduceParameter == null) || (CodeRush.Refactoring.Active != rpIntroduceParameter) || (_AppliedTextDocument == null))
                return;
            ea.Cancel = true;
            DevExpress.CodeRush.Core.TextField field = _AppliedTextDocument.LastActiveField;
            if (field == null)
                return;
            if (IsTypeField(field))
            {
                CodeRush.Command.Execute("FieldAccept");
                field = _AppliedTextDocument.LastActiveField;
                if (!IsNameField(field))
                    return;
                SourceRange range = _AppliedTextDocument.SetText(field.Range, ea.SuggestedName);
                _AppliedTextDocument.SelectText(range);
            }
            else
            {
                if (IsNameField(field))
                {
                    SourceRange range = _AppliedTextDocument.SetText(field.Range, ea.SuggestedName);
                    _AppliedTextDocument.SelectText(range);
                }
            }
        }
        /// <summary>
        /// Closing a document ends the session without feedback when this refactoring is the active
        /// one.
        /// </summary>
        void AddParameterPlugIn_DocumentClosing(DevExpress.CodeRush.Core.DocumentEventArgs ea)
        {
            if (CodeRush.Refactoring.Active == rpIntroduceParameter)
                CancelRefactoring(false);
        }
        /// <summary>
        /// Drops the remembered type so GetParameterType falls back to the language's object type.
        /// </summary>
        void AddParameterPlugIn_DocumentLanguageChanged(DevExpress.CodeRush.Core.DocumentLanguageChangedEventArgs ea)
        {
            _SpecifiedType = null;
        }
        /// <summary>
        /// The first time the name field is activated with a non-built-in type, suggests a name
        /// from the FormatLocalName naming string, made unique within the active member.
        /// _ParamNameWasSet keeps a later return to the field from overwriting the name.
        /// </summary>
        void EventNexus_TextFieldActivated(DevExpress.CodeRush.Core.TextFieldEventArgs ea)
        {
            DevExpress.CodeRush.Core.TextField field = ea.TextField;
            if (field == null)
                return;
            if (_ParamNameWasSet)
                return;
            if (IsNameField(field) && !CodeRush.StrUtil.IsNullOrEmpty(_ParamType) && (!CodeRush.Language.IsBuiltInType(_ParamType)))
            {
                _ParamNameWasSet = true;
                string paramName = CodeRush.Strings.Get("FormatLocalName", _ParamType);
                paramName = NameCollision.GetUniqueNameInsideScope(CodeRush.Source.ActiveMember, paramName);
                if (_AppliedTextDocument != null)
                    _AppliedTextDocument.SetText(field.Range, paramName);
            }
        }
        #endregion
        /// <summary>
        /// Follows the same order as GetAvailability: a call site takes precedence over a
        /// declaration.
        /// </summary>
        void rpIntroduceParameter_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            LanguageElement element = ea.Element;
            LanguageElement methodReference = GetActiveMethodReference(element, ea.SelectionRange);
            if (methodReference != null)
            {
                PreparePreviewForReference(ea, methodReference);
            }
            else
            {
                Method method = CascadeReplacementManager.GetActiveMethod(element);
                if (method != null)
                    PreparePreviewForMethod(ea, method);
            }
        }
        /// <summary>
        /// Every language except JavaScript is handled.
        /// </summary>
        void rpIntroduceParameter_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = !CodeRush.Language.IsJavaScriptLanguage(ea.LanguageID);
        }
        #endregion
        /// <summary>
        /// Analyze instruction used by InReferencedAssembly. AnalyzeTarget accepts every
        /// declaration and target, so the outcome rests on the manager's own analysis.
        /// </summary>
        class AnalizeInstruction : ElementInstruction, IElementAnalyzeInstruction
        {

            public bool AnalyzeTarget(SourceTreeResolver resolver, IElement declaration, IElement target)
            {
                return true;
            }
        }
    }
}
