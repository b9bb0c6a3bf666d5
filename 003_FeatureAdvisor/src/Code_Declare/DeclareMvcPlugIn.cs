/*
 * Adds CodeRush editor actions for ASP.NET MVC: declaring a missing action method in an existing
 * controller, declaring a missing controller class in a new file, and handing view or controller
 * creation to Visual Studio commands picked by project kind. Each provider pairs a
 * CheckAvailability handler, which decides whether the action is offered at the caret, with an
 * Apply handler that does the work. Declaring an action can take two stages: Apply stores the
 * invoke position, the document and the generated code in fields and starts a target picker, and
 * the picker's TargetSelected event later calls InsertAction, which inserts the code, drops a
 * marker back at the invoke point and clears that shared state. Declaring a controller builds a
 * whole source file in memory, creates an empty file under the project's Controllers folder and
 * adds it to the project, then expands the code into it inside one undo group.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.ZenmeRix.Constants;

namespace Code_Declare {
    public partial class DeclareMvcPlugIn : StandardPlugIn {
        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn() {
            // Images are assigned here at runtime because InitializeComponent sets every
            // provider's Image to null; only the two providers that hand off to Visual Studio
            // commands get the Visual Studio icon.
            base.InitializePlugIn();

            cpDeclareMvcView.Image = CodeRush.Resources.VisualStudioIcon;
            cpVsDeclareMvcController.Image = CodeRush.Resources.VisualStudioIcon;
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn() {
            // Clears any pending Declare Action state so no document reference outlives the
            // plug-in.
            _DeclareActionInvokePosition = SourcePoint.Empty;
            _DeclareActionInvokeDocument = null;
            base.FinalizePlugIn();
        }
        #endregion

        /// <summary>
        /// Where Declare Action was invoked, set in cpDeclareMvcAction_Apply and read by
        /// InsertAction to drop a marker there once insertion finishes; Empty or null means nothing
        /// is pending.
        /// </summary>
        SourcePoint _DeclareActionInvokePosition = SourcePoint.Empty;
        TextDocument _DeclareActionInvokeDocument;
        /// <summary>
        /// Generated action code awaiting insertion, still holding the TextCommands.Caret marker so
        /// the expansion leaves the caret before the return statement; reset to empty after each
        /// insertion.
        /// </summary>
        string _ActionCode = string.Empty;

        public DeclareMvcPlugIn() {
            InitializeComponent();
            // Set after InitializeComponent because that call assigns null to CodeIssueMessage and
            // would overwrite an earlier value.
            cpDeclareMvcView.CodeIssueMessage = "Can declare MVC View";
        }

        #region DeclareAction Helper Routines
        /// <summary>
        /// Offered only when the caret is on something SourceModelUtils treats as an action
        /// reference, its controller resolves, and that controller has no such action yet; an
        /// existing selection must cover exactly the element under the caret.
        /// </summary>
        bool DeclareActionIsAvailable(LanguageElement activeElement, SourcePoint caretPoint, bool selectionExists, SourceRange selectionRange) {
            if(activeElement == null)
                return false;

            LanguageElement element = SourceModelUtils.GetCodeElementFromEmbeddingCaret(activeElement, caretPoint);
            if(element == null)
                return false;

            if(selectionExists && selectionRange != element.Range)
                return false;

            // For a qualified name the caret-position check inside IsActionUsing is turned off.
            bool checkForCaret = activeElement.ElementType != LanguageElementType.QualifiedName;
            if(!SourceModelUtils.IsActionUsing(element, checkForCaret))
                return false;

            List<ITypeElement> controllers = null;
            string actionName = string.Empty;
            SourceModelUtils.GetMvcActionInfo(element, out controllers, out actionName);
            // Without a resolved controller there is no class to add the action to.
            if((controllers == null) || (controllers.Count == 0))
                return false;
            if(SourceModelUtils.GetMvcControllerAction(element) != null) //Already exists
                return false;

            return true;
        }

        /// <summary>
        /// Builds a public method returning ActionResult whose body is a snippet holding the caret
        /// marker followed by a return of View(); for actionName "About" in C# this gives a public
        /// ActionResult About() that returns View().
        /// </summary>
        Method BuildMvcAction(ElementBuilder builder, string actionName, string languageID) {
            Method result = builder.BuildMethod("ActionResult", actionName);
            result.Visibility = MemberVisibility.Public;
            MethodCallExpression expression = builder.BuildMethodCallExpression("View");
            Return returnStatement = builder.BuildReturn(expression);
            // The return statement is rendered to text in the target language first, so it can be
            // prefixed with the caret command and added as a snippet instead of a node.
            string statementCode = CodeRush.Language.GenerateElement(returnStatement, languageID);
            builder.AddSnippetCodeElement(result, TextCommands.Caret + statementCode);
            return result;
        }

        /// <summary>
        /// Keeps the full code, caret marker included, in _ActionCode for InsertAction and returns
        /// a copy with the marker stripped, which the caller uses as a success check and as the
        /// picker preview; returns empty when no element builder is active.
        /// </summary>
        string GenerateMvcAction(string actionName, string languageID) {
            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
            if(builder == null)
                return string.Empty;
            Method mvcAction = BuildMvcAction(builder, actionName, languageID);
            _ActionCode = CodeRush.Language.GenerateElement(mvcAction, languageID);
            return _ActionCode.Replace(TextCommands.Caret, string.Empty);
        }

        /// <summary>
        /// Inserts _ActionCode at the given point of the active document as one undo step, adds a
        /// System.Web.Mvc namespace reference, and drops a marker at the original invoke position.
        /// The finally block clears all three pending fields even on early return or an exception,
        /// so a later invocation never reuses stale code.
        /// </summary>
        void InsertAction(SourcePoint insertionPoint) {
            CodeRush.UndoStack.BeginUpdate(cpDeclareMvcAction.DisplayName);
            try {
                TextDocument textDoc = CodeRush.Documents.ActiveTextDocument;
                if(textDoc == null)
                    return;
                CodeRush.TextExpansions.Insert(textDoc, insertionPoint, _ActionCode, false, true);
                CodeRush.Source.DeclareNamespaceReference("System.Web.Mvc");
                if(_DeclareActionInvokeDocument != null && !_DeclareActionInvokePosition.IsEmpty)
                    DropMarker(_DeclareActionInvokeDocument, _DeclareActionInvokePosition);
            }
            finally {
                _DeclareActionInvokePosition = SourcePoint.Empty;
                _DeclareActionInvokeDocument = null;
                _ActionCode = string.Empty;
                CodeRush.UndoStack.EndUpdate();
            }
        }
        /// <summary>
        /// Returns false when nothing was started, which makes the Apply handler clear the invoke
        /// state. The action goes into the first resolved controller that converts to a source
        /// Class.
        /// </summary>
        bool ApplyDeclareAction(IElement element) {
            if(element == null)
                return false;
            List<ITypeElement> controllers = null;
            string actionName = string.Empty;
            SourceModelUtils.GetMvcActionInfo(element, out controllers, out actionName);
            if((controllers == null) || (controllers.Count == 0) || string.IsNullOrEmpty(actionName))
                return false;
            Class azController = null;
            foreach(ITypeElement ite in controllers) {
                if(ite != null) {
                    azController = ite.ToLanguageElement() as Class;
                    if(azController != null)
                        break;
                }
            }
            if(azController == null)
                return false;
            SourceFile codeBehind = azController.FileNode;
            if(codeBehind == null)
                return false;
            string actionCode = GenerateMvcAction(actionName, CodeRush.Language.GetLanguageID(azController));
            if(string.IsNullOrEmpty(actionCode))
                return false;
            // The controller's file is activated first because both InsertAction and the target
            // picker work on the active document and view.
            if(CodeRush.File.Activate(codeBehind.FilePath) == null)
                return false;
            // An empty class offers no member to pick a position against, so the code goes
            // straight after the opening brace, with a leading newline so the method starts on its
            // own line.
            if(azController.NodeCount == 0) {
                SourcePoint insertPoint = azController.BlockStart.End;
                _ActionCode = Environment.NewLine + _ActionCode;
                InsertAction(insertPoint);
            }
            else {
                // Otherwise the target picker starts at the first member and the user chooses the
                // spot; insertion happens later in tpMvcAction_TargetSelected. Only the preview
                // code loses its trailing line terminator, while _ActionCode keeps it.
                LanguageElement firstLE = azController.Nodes[0] as LanguageElement;
                tpMvcAction.Code = CodeRush.StrUtil.EndsWithLineTerminator(actionCode) ? CodeRush.StrUtil.RemoveLastLineTerminator(actionCode) : actionCode;
                tpMvcAction.Start(CodeRush.TextViews.Active, firstLE);
            }
            return true;
        }
        #endregion

        #region cpDeclareMvcAction
        private void cpDeclareMvcAction_CheckAvailability(object sender,
            CheckContentAvailabilityEventArgs ea) {
            ea.Available = DeclareActionIsAvailable(ea.Element, ea.Caret, ea.SelectionExists, ea.SelectionRange);
        }
        private void cpDeclareMvcAction_Apply(object sender, ApplyContentEventArgs ea) {

            // Stored before ApplyDeclareAction because insertion may run later from the target
            // picker, after these event args are gone.
            _DeclareActionInvokePosition = ea.Caret;
            _DeclareActionInvokeDocument = ea.TextDocument;

            bool applyStatus = ApplyDeclareAction(SourceModelUtils.GetCodeElementFromEmbeddingCaret(ea.Element, ea.Caret));
            if(!applyStatus) {
                _DeclareActionInvokePosition = SourcePoint.Empty;
                _DeclareActionInvokeDocument = null;
            }
        }

        private void tpMvcAction_TargetSelected(object sender, TargetSelectedEventArgs ea) {
            InsertAction(ea.Location.SourcePoint);
        }
        #endregion

        #region cpDeclareMvcController

        /// <summary>
        /// Follows the same checks as DeclareActionIsAvailable but asks GetMvcControllerInfo, and
        /// is offered only when a name is found and no controller for it resolves.
        /// </summary>
        bool DeclareControllerIsAvailable(LanguageElement activeElement, SourcePoint caretPoint, bool selectionExists, SourceRange selectionRange) {
            if(activeElement == null)
                return false;

            LanguageElement element = SourceModelUtils.GetCodeElementFromEmbeddingCaret(activeElement, caretPoint);
            if(element == null)
                return false;

            if(selectionExists && selectionRange != element.Range)
                return false;

            bool checkForCaret = activeElement.ElementType != LanguageElementType.QualifiedName;
            if(!SourceModelUtils.IsActionUsing(element, checkForCaret))
                return false;

            List<ITypeElement> controllers = null;
            string actionName = string.Empty;
            SourceModelUtils.GetMvcControllerInfo(element, out controllers, out actionName);
            if(string.IsNullOrEmpty(actionName))
                return false;
            if(controllers != null && controllers.Count > 0)//Already exists
                return false;

            return true;
        }
        #endregion

        /// <summary>
        /// The ASP page language of the element's file decides the new controller's language;
        /// Unknown when the element is not in a SourceFile.
        /// </summary>
        DotNetLanguageType GetCodeBehindLanguage(IElement activeElement) {
            SourceFile sourceFile = activeElement.FirstFile as SourceFile;
            if(sourceFile == null)
                return DotNetLanguageType.Unknown;
            return sourceFile.AspPageLanguage;
        }

        /// <summary>
        /// Builds the file in memory as using directives, a blank line, then namespace
        /// defaultNamespace.Controllers holding a public class derived from Controller, plus an
        /// action when actionName is given; for controller "HomeController", namespace "Site" and
        /// action "Index" this gives Site.Controllers.HomeController with public ActionResult
        /// Index().
        /// </summary>
        string GetControllerCode(string controllerName, string actionName, string defaultNamespace, LanguageExtensionBase languageExtension) {
            ElementBuilder builder = ElementBuilderFactory.CreateElementBuilder();
            SourceFile azFile = new SourceFile();
            builder.AddNamespaceReference(azFile, "System");
            builder.AddNamespaceReference(azFile, "System.Collections.Generic");
            builder.AddNamespaceReference(azFile, "System.Linq");
            builder.AddNamespaceReference(azFile, "System.Web");
            builder.AddNamespaceReference(azFile, "System.Web.Mvc");
            builder.AddNode(azFile, new SnippetCodeElement("\r\n"));
            Namespace azNs = new Namespace(defaultNamespace + ".Controllers");
            builder.AddNode(azFile, azNs);
            Class azController = builder.BuildClass(controllerName);
            azController.Visibility = MemberVisibility.Public;
            azController.PrimaryAncestorType = new TypeReferenceExpression("Controller");
            azNs.AddNode(azController);

            if(!string.IsNullOrEmpty(actionName))
                builder.AddNode(azController, BuildMvcAction(builder, actionName, languageExtension.LanguageID));
            return CodeRush.Language.GenerateElement(azFile, languageExtension);
        }

        /// <summary>
        /// StreamWriter creates the file or overwrites an existing one at that path with the given
        /// code.
        /// </summary>
        void CreateFile(string controllerFileName, string code) {
            try {
                using(System.IO.StreamWriter stream = new System.IO.StreamWriter(controllerFileName)) {
                    stream.Write(code);
                    stream.Flush();
                }
            }
            catch(Exception ex) {
                // Write errors are logged and passed on, so the caller does not add the path to the project.
                Log.SendException("Exception raised while creating new file.", ex);
                throw;
            }
        }
        /// <summary>
        /// The file is created empty on disk before the project add, and its content comes later
        /// through text expansion; the undo unit that records the project add is pushed only while
        /// a text document is active.
        /// </summary>
        void AddFileToProject(string controllerFileName, ProjectElement project) {
            CreateFile(controllerFileName, string.Empty);
            CodeRush.Solution.AddFileToProject(project.Name, controllerFileName);
            if(CodeRush.Documents.ActiveTextDocument != null) {
                AddedProjectFileUndoUnit undoUnit = new AddedProjectFileUndoUnit(project.Name, controllerFileName);
                undoUnit.UsePost = true;
                CodeRush.UndoStack.Add(undoUnit);
            }
        }
        private void DropMarker(SourcePoint position) {
            TextDocument activeDoc = CodeRush.Documents.ActiveTextDocument;
            // Overload for callers that mean the currently active document.
            DropMarker(activeDoc, position);
        }
        private void DropMarker(TextDocument doc, SourcePoint position) {
            CodeRush.Markers.Drop(doc, position, MarkerStyle.Standard, 0, false, true);
        }

        /// <summary>
        /// Runs inside one undo group named after the provider; any exception is logged and
        /// swallowed, and EndUpdate always closes the group. Code is generated before the file is
        /// created, so a generation failure leaves the disk untouched. The marker is dropped before
        /// the new file is activated because DropMarker(caret) targets whatever document is active.
        /// </summary>
        void ApplyDeclareController(IElement activeElement, SourcePoint caret) {
            string controllerName, actionName;
            string controllerFileName = string.Empty;
            CodeRush.UndoStack.BeginUpdate(cpDeclareMvcController.DisplayName);
            try {
                List<ITypeElement> controllers;
                SourceModelUtils.GetMvcControllerAndActionInfo(activeElement, true, out controllers, out actionName, out controllerName);
                // Stops when a controller by that name already resolves.
                if(!((controllers == null) || (controllers.Count == 0)))
                    return;
                if(string.IsNullOrEmpty(controllerName))
                    return;
                ProjectElement activeProject = activeElement.Project as ProjectElement;
                if(activeProject == null || string.IsNullOrEmpty(activeProject.FilePath))
                    return;
                // The Controllers folder sits beside the project file; a project file in folder
                // Web with controller HomeController in C# gives
                // Web\Controllers\HomeController.cs.
                string folderName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(activeProject.FilePath), "Controllers");

                DotNetLanguageType langType = GetCodeBehindLanguage(activeElement);
                string fileExtension = string.Empty;
                LanguageExtensionBase languageExtension = null;
                // Only C# and Visual Basic are handled; any other language, Unknown included, ends
                // quietly.
                switch(langType) {
                    case DotNetLanguageType.CSharp:
                        fileExtension = ".cs";
                        break;
                    case DotNetLanguageType.Basic:
                        fileExtension = ".vb";
                        break;
                    default:
                        return;
                }
                languageExtension = CodeRush.Language.GetLanguageExtensionFromDotNetLanguageType(langType);
                if(languageExtension == null)
                    return;
                controllerFileName = System.IO.Path.Combine(folderName, controllerName + fileExtension);

                string azControllerCode = GetControllerCode(controllerName, actionName, activeProject.DefaultNamespace, languageExtension);

                AddFileToProject(controllerFileName, activeProject);
                DropMarker(caret);
                if(!string.IsNullOrEmpty(controllerFileName))
                    CodeRush.File.Activate(controllerFileName);
                CodeRush.TextExpansions.Insert(azControllerCode, true);
            }
            catch(Exception ex) {
                Log.SendException(ex);
            }
            finally {
                CodeRush.UndoStack.EndUpdate();
            }
        }

        private void cpDeclareMvcController_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            ea.Available = DeclareControllerIsAvailable(ea.Element, ea.Caret, ea.SelectionExists, ea.SelectionRange);
        }
        private void cpDeclareMvcController_Apply(object sender, ApplyContentEventArgs ea) {
            ApplyDeclareController(SourceModelUtils.GetCodeElementFromEmbeddingCaret(ea.Element, ea.Caret), ea.Caret);
        }
        /// <summary>
        /// Cancelling discards the pending Declare Action invoke state.
        /// </summary>
        private void cpDeclareMvcController_Cancelled(object sender, ContentCancelledEventArgs ea) {
            _DeclareActionInvokePosition = SourcePoint.Empty;
            _DeclareActionInvokeDocument = null;
        }
        #region cpDeclareMvcView
        /// <summary>
        /// The caret is moved to ea.Caret because the Visual Studio commands act at the editor
        /// caret. Project checks run from MVC 5 down to MVC 3 and the first match wins; if none
        /// match, the named code-window context-menu command runs.
        /// </summary>
        private void cpDeclareMvcView_Apply(object sender, ApplyContentEventArgs ea) {
            const string DeclareViewCommand = "EditorContextMenus.CodeWindow.AddView";

            SetCaretIfNeeded(ea.Caret);

            LanguageElement activeElement = ea.Element;
            if(activeElement == null)
                return;
            ProjectElement activeProject = activeElement.Project as ProjectElement;
            if(activeProject == null)
                return;
            if(IsMvc5(activeProject))
            {
                CodeRush.Command.Execute("{ABF9951D-5255-44C2-BDCC-B9231F81830C}", 512);
                return;
            }
            if(IsMvc4(activeProject)) {
                CodeRush.Command.Execute("{CA4CBF4A-9214-4BFF-BB3A-43B1F556EBEE}", 100);
                return;
            }
            if(IsMvc3(activeProject)) {
                CodeRush.Command.Execute("{6751256C-4DF5-493E-8424-5E3ECBEA92FA}", 100);
                return;
            }
            CodeRush.Command.Execute(DeclareViewCommand);
        }

        /// <summary>
        /// Moves the caret only when its line or offset differs from the target point.
        /// </summary>
        void SetCaretIfNeeded(SourcePoint sourcePoint) {
            if(CodeRush.Caret.Line != sourcePoint.Line || CodeRush.Caret.Offset != sourcePoint.Offset)
                CodeRush.Caret.MoveTo(sourcePoint);
        }

        private void cpDeclareMvcView_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            ea.Available = DeclareViewIsAvailable(ea.Element);
        }

        /// <summary>
        /// Available only when the element is a method that SourceModelUtils reports as an action
        /// with no view; a non-method element reaches that call as null.
        /// </summary>
        bool DeclareViewIsAvailable(LanguageElement activeElement) {
            if(activeElement == null)
                return false;
            return SourceModelUtils.ViewForMvcActionIsMissing(activeElement as IMethodElement);
        }

        #endregion

        #region cpVsDeclareMvcController
        /// <summary>
        /// Runs the Visual Studio add-controller command for MVC 3 or MVC 4 projects; for any other
        /// project nothing happens.
        /// </summary>
        private void cpVsDeclareMvcController_Apply(object sender, ApplyContentEventArgs ea) {
            ProjectElement project = CodeRush.Source.ActiveProject;

            if(IsMvc3(project)) {
                const int cmdidVsMvcAddController = 300;
                const string vsMvc3MenuGuid = "{6751256C-4DF5-493E-8424-5E3ECBEA92FA}";
                CodeRush.Command.Execute(vsMvc3MenuGuid, cmdidVsMvcAddController);
                return;
            }
            if(IsMvc4(project)) {
                const int cmdidVsMvcAddController = 300;
                const string vsMvc3MenuGuid = "{CA4CBF4A-9214-4BFF-BB3A-43B1F556EBEE}";
                CodeRush.Command.Execute(vsMvc3MenuGuid, cmdidVsMvcAddController);
            }
        }
        /// <summary>
        /// Starts unavailable and is offered only in MVC 3 projects, then under the same conditions
        /// as the CodeRush controller provider.
        /// </summary>
        private void cpVsDeclareMvcController_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            ea.Available = false;

            ProjectElement project = CodeRush.Source.ActiveProject;
            if(!IsMvc3(project))
                return;
            ea.Available = DeclareControllerIsAvailable(ea.Element, ea.Caret, ea.SelectionExists, ea.SelectionRange);
        }
        #endregion
        /// <summary>
        /// MVC 3 and MVC 4 are recognized by project type GUID and MVC 5 by GetMvcVersion; each
        /// check returns false for a null project.
        /// </summary>
        private bool IsMvc3(ProjectElement project) {
            return project != null && project.ContainsProjectTypeGuid("{E53F8FEA-EAE0-44A6-8774-FFD645390401}");
        }
        private bool IsMvc4(ProjectElement project)
        {
            return project != null && project.ContainsProjectTypeGuid("{E3E379DF-F4C6-4180-9B81-6769533ABE47}");
        }
        private bool IsMvc5(ProjectElement project)
        {
            return project != null && project.GetMvcVersion() == 5;
        }
    }
}
