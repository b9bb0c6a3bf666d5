/*
 * Moves a selection from an ASPX or Razor page in an MVC project into a new partial view file and
 * puts a call to Html.Partial or Html.RenderPartial in its place. The availability handler checks
 * the document kind, the project kind and the selection. The preview and apply handlers both run
 * PrepareElementsForReplace to build the replacement call text and the range it replaces. Apply
 * then writes the extracted content into a new file next to the page: a page directive, namespace
 * imports, and the selected text, with model references rewritten unless the whole model is
 * passed. It then adds that file to the project, swaps the selection for the call, and opens and
 * formats the new file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.Diagnostics;
using DevExpress.ZenmeRix.TextBuffers;
using System.IO;

namespace Refactor_ExtractMVCTemplates {
    public class Refactor_ExtractPartialViewPlugin : StandardPlugIn {
        /// <summary>
        /// Method name used when the call sits inside an HTML element and is emitted as an inline
        /// code embedding.
        /// </summary>
        const string STR_Partial = "Partial";
        /// <summary>
        /// Method name used otherwise, where the call is emitted as a plain statement.
        /// </summary>
        const string STR_RenderPartial = "RenderPartial";
        /// <summary>
        /// Base from which AspHelper derives a unique file name for the new view.
        /// </summary>
        const string STR_PartialView = "PartialView";
        private IContainer components;
        private RefactoringProvider rpExtractPartialView;
        public Refactor_ExtractPartialViewPlugin() {
            InitializeComponent();
        }
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Sets up the refactoring provider and wires its three events. AutoUndo is off because
        /// Apply groups its edits in its own multi-file compound action. NeedsSelection is false,
        /// but CheckAvailability still requires a selection.
        /// </summary>
        private void InitializeComponent() {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Refactor_ExtractPartialViewPlugin));
            rpExtractPartialView = new RefactoringProvider(components);
            ((ISupportInitialize)rpExtractPartialView).BeginInit();
            ((ISupportInitialize)this).BeginInit();
            rpExtractPartialView.ActionHintText = "";
            rpExtractPartialView.AutoActivate = true;
            rpExtractPartialView.AutoUndo = false;
            rpExtractPartialView.CodeIssueMessage = null;
            rpExtractPartialView.Description = "Moves the selected content from the active page to a new Partial View file, and inserts a new Partial call at the extraction point inside the active page";
            rpExtractPartialView.NeedsSelection = false;
            rpExtractPartialView.ProviderName = "Extract Partial View";
            rpExtractPartialView.Register = true;
            rpExtractPartialView.RequiresSubMenuChoice = false;
            rpExtractPartialView.SupportsAsyncMode = false;
            rpExtractPartialView.CheckAvailability += new CheckAvailabilityEventHandler(rpExtractPartialView_CheckAvailability);
            rpExtractPartialView.Apply += new ApplyRefactoringEventHandler(rpExtractPartialView_Apply);
            rpExtractPartialView.PreparePreview += new PrepareRefactoringPreviewEventHandler(rpExtractPartialView_PreparePreview);
            ((ISupportInitialize)rpExtractPartialView).EndInit();
            ((ISupportInitialize)this).EndInit();
        }
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        /// <summary>
        /// Available only for an ASPX or Razor file in an MVC project, when a selection exists that
        /// contains no model directive and passes ExtractingHelper.IsValidSelection. Any null
        /// document, element, file or project yields false.
        /// </summary>
        bool CheckAvailability(CheckContentAvailabilityEventArgs ea) {
            if (ea.TextDocument == null)
                return false;
            if (ea.Element == null)
                return false;
            SourceFile file = ea.TextDocument.FileNode as SourceFile;
            if (file == null || (!file.IsAspxFile() && !file.IsRazorFile()))
                return false;
            ProjectElement project = file.Project as ProjectElement;
            if (project == null || !project.IsMvcProject)
                return false;
            if (ExtractingHelper.ModelDirectiveIsExist(ea.SelectedNodes))
                return false;
            return ea.SelectionExists && ExtractingHelper.IsValidSelection(ea.SelectedNodes, ea.SelectionRange, ea.TextDocument);
        }
        /// <summary>
        /// An exception is logged, and Available is left as it was rather than set.
        /// </summary>
        private void rpExtractPartialView_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            try {
                ea.Available = CheckAvailability(ea);
            } catch(Exception exception) {
                Log.SendException(exception);
            }
        }
        /// <summary>
        /// Razor pages get a .cshtml partial and ASPX pages get an .ascx partial, so the new view
        /// matches the page's view engine.
        /// </summary>
        string GetUniquePartialViewFileName(SourceFile fileNode) {
            ProjectElement projectElement = fileNode.Project as ProjectElement;
            string extension = fileNode.IsRazorFile() ? ".cshtml" : ".ascx";
            return AspHelper.GenerateUniqueBaseFileName( projectElement, 
                STR_PartialView, extension );
        }
        /// <summary>
        /// Builds the code that replaces the selection: Html.Partial("&lt;name&gt;", model) wrapped
        /// in an embedding when generateCodeEmbeding is true, otherwise a bare
        /// Html.RenderPartial("&lt;name&gt;", model) statement. The model argument is added only
        /// when ExtractingHelper decides a reference other than the whole model is needed. The
        /// chosen file name is returned through partialViewFileName.
        /// </summary>
        LanguageElementCollection GetElementsForReplace(SourceFile fileNode, Dictionary<IElement, ITypeElement> elementReferences, 
            bool generateCodeEmbeding, out string partialViewFileName, out IElement lastReferenceType, out bool isWholeModel) {
            partialViewFileName = null;
            LanguageElement modelRefExpression = ExtractingHelper.GetDecisionAboutModelReferenceForReplace(fileNode, elementReferences, out lastReferenceType, out isWholeModel);
            MethodReferenceExpression methodReference = new MethodReferenceExpression(new ElementReferenceExpression("Html"),
                generateCodeEmbeding ? STR_Partial : STR_RenderPartial);
            // The expression and statement call types share only IHasArguments, so arguments are
            // added through that interface.
            IHasArguments hasArguments = generateCodeEmbeding ? (IHasArguments)new MethodCallExpression(methodReference) : new MethodCall(methodReference);
            partialViewFileName = GetUniquePartialViewFileName(fileNode);
            // The call names the view without its extension, e.g. "<name>.cshtml" becomes
            // "<name>".
            var baseFileName = Path.GetFileNameWithoutExtension( partialViewFileName );
            // Value and type are set explicitly so the argument is emitted as a string literal.
            var argument = new PrimitiveExpression(baseFileName) {
                PrimitiveValue = baseFileName,
                PrimitiveType = PrimitiveType.String
            };
            hasArguments.AddArgument(argument);
            if (!isWholeModel && modelRefExpression != null)
                hasArguments.AddArgument(ExtractingHelper.ConvertModelReferenceIfNeed(modelRefExpression, false) as Expression);
           // The statement form is returned as is, and the expression form is first wrapped in a
           // code embedding for the page.
           if (!generateCodeEmbeding)
                return new LanguageElementCollection() { (LanguageElement)hasArguments };
            else {
                AspCodeEmbedding aspCodeEmbedding = ExtractingHelper.GetAspCodeEmbedding(fileNode, (LanguageElement)hasArguments);
                return new LanguageElementCollection() { aspCodeEmbedding };
            }
        }
        /// <summary>
        /// Shared by preview and apply, so both show and perform the same edit. Computes the
        /// extracted nodes, the references they make, the replacement elements and their generated
        /// text, and the range to replace.
        /// </summary>
        private void PrepareElementsForReplace(RefactoringEventArgs ea, out LanguageElementCollection extractedNodes, 
            out Dictionary<IElement, ITypeElement> elementReferences, out LanguageElementCollection elementsForReplace,  out string partialViewFileName, out SourceRange strikeOutRange,
            out string code, out IElement lastReferenceType, out bool isWholeModel) {
            SourceFile fileNode = ea.TextDocument.FileNode as SourceFile;
            // Uses the file's Code node when present, otherwise the file itself, as the root for
            // finding extraction nodes.
            extractedNodes = AspHelper.GetExtractionNodes( fileNode.Code ?? fileNode, ea.Selection, false );
            // First() throws if nothing was extracted, and the caller's catch block logs it. The
            // parent of the first node decides between the embedding form and the statement form.
            bool generateCodeEmbedding = ExtractingHelper.ParentIsHtmlElement(extractedNodes.First().Parent);
            elementReferences = ExtractingHelper.GetElementReferences(ExtractingHelper.GetAllElementReferences(extractedNodes));
            elementsForReplace = GetElementsForReplace(fileNode, elementReferences, generateCodeEmbedding, out partialViewFileName, out lastReferenceType, out isWholeModel);
            // Defaults for the early return when no replacement elements are produced.
            strikeOutRange = SourceRange.Empty;
            code = string.Empty;
            if (elementsForReplace == null)
                return;
            for (int i = 0; i < elementsForReplace.Count; i++) {
                // Embeddings are generated as HTML; statements are generated in the page's own
                // code language.
                code += CodeRush.Language.GenerateElement(elementsForReplace[i], generateCodeEmbedding ? "HTML" : AspHelper.GetAspPageLanguageID(fileNode.AspPageLanguage));
            }
            code = CodeRush.StrUtil.RemoveLastLineTerminator(code);
            // With a selection, the replaced range spans the union of the selected nodes. Without
            // one, it is the call or embedding enclosing the element at the caret.
            if (ea.Selection.Exists) {
                List<IElement> sortedElements = new List<IElement>(ea.SelectedNodes);
                strikeOutRange = ExtractingHelper.GetRangeUnion(sortedElements);
            } else {
                LanguageElement parentCallOrEmbeding = ea.Element.GetParentCallOrEmbedding();
                strikeOutRange = parentCallOrEmbeding.Range;
            }
        }
        private void rpExtractPartialView_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            try {
                string code;
                SourceRange strikeOutRange;
                LanguageElementCollection extractedNodes, elementsForReplace;
                Dictionary<IElement, ITypeElement> elementReferences;
                string partialViewFileName;
                IElement modelReferenceType;
                bool isWholeModel;
                PrepareElementsForReplace(ea, out extractedNodes, out elementReferences, out elementsForReplace, out partialViewFileName, out strikeOutRange, out code, out modelReferenceType, out isWholeModel);
                // The preview strikes through the range and shows the new call at its start.
                ea.AddStrikethrough(strikeOutRange);
                ea.AddCodePreview(strikeOutRange.Start, code, true);
            } catch(Exception exception) {
                Log.SendException(exception);
            }
        }
        #region Update pageFile
        /// <summary>
        /// Assembles the new file's text in order: a page directive carrying the model type, one
        /// import embedding per namespace the extracted references need, then the extracted text.
        /// Returns an empty string if the page's .NET language maps to no language extension.
        /// </summary>
        private string GetExtractedPartialViewCode(ApplyContentEventArgs ea, Dictionary<IElement, ITypeElement> elementReferences, 
            IElement modelReferenceType, SourceRange strikeOutRange, bool isWholeModel) {
            SourceFile sourceFile = ea.TextDocument.FileNode as SourceFile;
            var dotNetLanguageType = sourceFile.AspPageLanguage;
            var language = CodeRush.Language.GetLanguageExtensionFromDotNetLanguageType(dotNetLanguageType);
            if(language == null)
                return string.Empty;
            ExpressionCollection expressions = new ExpressionCollection();
            foreach (var elementRef in elementReferences)
                expressions.Add(elementRef.Key as Expression);
            Dictionary<IElement, ITypeElement> modelReferences = ExtractingHelper.GetModelReferences(expressions, sourceFile.GetModel());
            TypeReferenceExpression modelTypeReference = (modelReferenceType != null) ? modelReferenceType.CreateTypeReferenceExpression(true)
                : null;
            var modelTypeString = (modelTypeReference != null) ? CodeRush.Language.GenerateExpressionCode(modelTypeReference, language.LanguageID) : String.Empty;
            string pageLangugage = string.Empty;
            pageLangugage += ExtractingHelper.GetPageDirectiveCode( sourceFile, modelTypeString, ExtractingHelper.GetLanguageShortName(language) );
            List<LanguageElement> namespacesForReferences = ExtractingHelper.GetUsingsForReferences(expressions);
            for (int i = 0; i < namespacesForReferences.Count; i++) {
                NamespaceReference namespaceReference = namespacesForReferences[i].Clone() as NamespaceReference;
                AspCodeEmbedding aspCodeEmbedding = ExtractingHelper.GetAspCodeEmbedding(sourceFile, namespaceReference, language);
                // Marks the import as Razor syntax for Razor pages.
                aspCodeEmbedding.IsRazorEmbedding = sourceFile.IsRazorFile();
                pageLangugage += CodeRush.Language.GenerateElement(aspCodeEmbedding, "HTML");
            }
            string strikeOutCode = string.Empty;
            // When only part of the model is passed, model references inside the range are
            // rewritten to suit the partial. Otherwise the range text is copied unchanged.
            if (!isWholeModel)
                ExtractingHelper.ReplaceModelReferences(ea.TextDocument, strikeOutRange, modelReferences, out strikeOutCode);
            else
                strikeOutCode = ea.TextDocument.GetText(strikeOutRange);
            pageLangugage += strikeOutCode;
            return pageLangugage;
        }
        /// <summary>
        /// Places the partial beside the page, except that a page in a folder whose path ends with
        /// "EditorTemplates" puts it one level up. For example,
        /// Views/Shared/EditorTemplates/X.cshtml gives Views/Shared/&lt;name&gt;.
        /// </summary>
        string GetExtractedPartialViewFilePath(RefactoringEventArgs ea, string partialViewFileName) {
            var directoryName = Path.GetDirectoryName( ea.TextDocument.FullName );
            if (directoryName.EndsWith("EditorTemplates"))
                directoryName = Path.GetDirectoryName(directoryName);
            return Path.Combine(directoryName, partialViewFileName);
        }
        private void rpExtractPartialView_Apply(object sender, ApplyContentEventArgs ea) {
            string filePath = string.Empty;
            SourceFile fileNode = ea.TextDocument.FileNode as SourceFile;
            string partialViewFileName = GetUniquePartialViewFileName( fileNode );
            TextDocument textDocument = ea.TextDocument;
            // Groups the file creation and the page edit into one multi-file action. The action is
            // closed in finally, even after a failure.
            ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction( rpExtractPartialView.DisplayName, true );
            try {
                string code;
                SourceRange strikeOutRange;
                LanguageElementCollection extractedNodes, elementsForReplace;
                Dictionary<IElement, ITypeElement> elementReferences;
                string fileName;
                IElement modelReferenceType;
                bool isWholeModel;
                // The file name used below comes from this call, so the view that is created
                // matches the name in the inserted call.
                PrepareElementsForReplace(ea, out extractedNodes, out elementReferences, out elementsForReplace, out fileName, out strikeOutRange, out code, out modelReferenceType, out isWholeModel);
                string extractedPartialViewCode = GetExtractedPartialViewCode(ea, elementReferences, modelReferenceType, strikeOutRange, isWholeModel);
                filePath = GetExtractedPartialViewFilePath(ea, fileName);
                AspHelper.CreateFile(filePath, extractedPartialViewCode);
                AspHelper.AddFileToProject( ea.TextDocument.Project, filePath );
                FileChangeCollection fileChanges = new FileChangeCollection();
                FileChange fileChange = new FileChange( textDocument.FullName, strikeOutRange, code );
                fileChanges.Add( fileChange );
                // Replaces the struck-out range in the page with the generated call text.
                CodeRush.File.ApplyChanges( fileChanges, true, false );
                // Reparses before the marker is dropped, so it lands on the updated text.
                CodeRush.Source.ParseIfTextChanged();
                ExtractingHelper.DropMarker( strikeOutRange.Start );
            }
            catch( Exception exception ) { Log.SendException( exception ); }
            finally { compoundAction.Close(); }
            // filePath stays empty if an exception occurred before the path was computed; in that
            // case nothing is opened.
            if (string.IsNullOrEmpty(filePath))
                return;
            CodeRush.File.ActivateHtmlView( filePath );
            // Formats whichever document became active after the new view was opened.
            CodeRush.Documents.ActiveTextDocument.Format();
        }
        #endregion
    }
}
