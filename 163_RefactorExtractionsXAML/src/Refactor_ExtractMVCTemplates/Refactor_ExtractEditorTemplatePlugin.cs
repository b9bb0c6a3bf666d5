/*
 * Moves part of an ASP.NET MVC view, either an ASPX or a Razor file, into a new editor template
 * file and puts an Html.EditorFor or Html.EditorForModel call in its place, as a CodeRush
 * refactoring provider. The availability handler offers the refactoring only in MVC projects, only
 * outside EditorTemplates paths, only for views with a model, and only when editor calls in the
 * target reference that model. Preview and Apply both go through PrepareElementsForReplace, so the
 * struck-out range and the replacement text are computed the same way in both. Apply writes the
 * template into an EditorTemplates folder beside the current view, adds it to the project and
 * replaces the original text, all inside one multi-file compound action.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.IO;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core.ASP;
using DevExpress.Refactor.Diagnostics;
using DevExpress.CodeRush.Core.Replacement;

namespace Refactor_ExtractMVCTemplates
{
    public class Refactor_ExtractEditorTemplatePlugin : StandardPlugIn
    {
        #region Fields

        /// <summary>
        /// Base name handed to AspHelper.GenerateUniqueBaseFileName when naming the new template
        /// file.
        /// </summary>
        public const string STR_EditorTemplate = "EditorTemplate";
        /// <summary>
        /// Helper method name emitted in the replacement call when the whole model is referenced
        /// rather than a single member.
        /// </summary>
        public const string STR_EditorForModel = "EditorForModel";

        private IContainer components = null;
        /// <summary>
        /// Created in InitializeComponent, where its CheckAvailability, PreparePreview and Apply
        /// handlers are wired; disposed through components.
        /// </summary>
        private RefactoringProvider rpExtractEditorTemplate;

        #endregion

        #region PlugIn Overrides
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #region Check Availability

        /// <summary>
        /// If extracted nodes are editorForModel and and first node editorForModel then we have to reject subject.
        /// </summary>
        private bool OnlySingleEditorFor(LanguageElementCollection extractedNodes, LanguageElementCollection possibleEditorsCalls)
        {
            // Anything other than exactly one extracted node and exactly one candidate call
            // returns false, so this check never rejects a multi-node selection.
            if (possibleEditorsCalls.Count != 1 || extractedNodes.Count != 1)
                return false;

            var possibleCall = possibleEditorsCalls[0];
            var extractedCall = extractedNodes[0];
            // True only when the selection is nothing but one EditorForModel call, which
            // CheckAvailability then treats as unavailable.
            if (SourceModelUtils.IsEditorForModel(possibleCall) && SourceModelUtils.IsEditorForModel(extractedCall))
                return true;

            return false;
        }

        /// <summary>
        /// Has two paths, one for a selection and one for the caret; either path returns true only
        /// when at least one model reference is found in the arguments of the editor calls.
        /// </summary>
        private bool CheckAvailability(CheckContentAvailabilityEventArgs ea)
        {
            var fileNode = ea.TextDocument.FileNode as SourceFile;
            // Only ASPX and Razor files qualify; any other source file, or a document without a
            // SourceFile node, is rejected.
            if (fileNode == null || (!SourceModelUtils.IsAspxFile(fileNode) && !SourceModelUtils.IsRazorFile(fileNode)))
                return false;

            // A view whose model string is null or empty has nothing to bind a template to, so the
            // refactoring stays off.
            var model = SourceModelUtils.GetModel(fileNode);
            if (string.IsNullOrEmpty(model))
                return false;

            // A selection that includes the model directive itself is rejected.
            if (ExtractingHelper.ModelDirectiveIsExist(ea.SelectedNodes))
                return false;

            if (ea.Selection.Exists)
            {
                if (!ExtractingHelper.IsValidSelection(ea.SelectedNodes, ea.SelectionRange, ea.TextDocument))
                    return false;

                LanguageElementCollection extractedNodes = fileNode.GetExtractionNodes(ea.Selection, false);
                var possibleEditorsCalls = ExtractingHelper.GetPossibleEditorsCalls(extractedNodes);
                // Empty elements are removed before the single-node test, so surrounding blank
                // content does not stop a lone EditorForModel call from being recognised.
                if (possibleEditorsCalls == null || possibleEditorsCalls.Count == 0 || OnlySingleEditorFor(ExtractingHelper.CleanEmptyElements(extractedNodes), possibleEditorsCalls))
                    return false;

                var elementReferences = ExtractingHelper.GetModelReferencesFromArguments(possibleEditorsCalls, model);
                if (elementReferences != null && elementReferences.Count > 0)
                    return true;
            }
            else
            {
                // Caret path: the caret must lie inside an editor call that is not EditorForModel,
                // and that call's parent must be an ASP code embedding.
                var methodCall = ExtractingHelper.GetParentEditorCallIfPossible(ea.Element) as MethodCallExpression;
                if (methodCall == null || SourceModelUtils.IsEditorForModel(methodCall))
                    return false;

                var embedding = SourceModelUtils.GetParentCallOrEmbedding(ea.Element) as AspCodeEmbedding;
                if (embedding == null)
                    return false;

                // The single call is wrapped in a collection so the same reference helper serves
                // both paths.
                var elementReferences = ExtractingHelper.GetModelReferencesFromArguments(new LanguageElementCollection { methodCall }, model);

                if (elementReferences != null && elementReferences.Count > 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns early, leaving Available unset, when there is no document, element, source file
        /// or MVC project. Any exception is logged and likewise leaves Available unset.
        /// </summary>
        private void rpExtractEditorTemplate_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            try
            {
                if (ea.TextDocument == null)
                    return;

                if (ea.Element == null)
                    return;

                var aspxFile = ea.TextDocument.FileNode as SourceFile;
                if (aspxFile == null)
                    return;

                var aspxProject = aspxFile.Project as ProjectElement;
                if (aspxProject == null || !aspxProject.IsMvcProject)
                    return;

                // Documents whose full path contains EditorTemplates never offer the refactoring;
                // the check is an ordinal, case-sensitive substring match.
                if (ea.TextDocument.FullName.Contains(@"EditorTemplates"))
                    return;

                ea.Available = CheckAvailability(ea);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }
        #endregion

        #region Extraction
        /// <summary>
        /// Chooses .cshtml for Razor views and .ascx otherwise, then asks AspHelper for a base name
        /// that is unique within the project.
        /// </summary>
        private string GetUniqueEditorTemplateFileName(SourceFile fileNode)
        {
            var aspxProject = fileNode.Project as ProjectElement;
            var extension = SourceModelUtils.IsRazorFile(fileNode) ? ".cshtml" : ".ascx";
            return AspHelper.GenerateUniqueBaseFileName(aspxProject, STR_EditorTemplate, extension);
        }

        /// <summary>
        /// Returns null, with editorFileName still null, when the helper decides on no model
        /// reference and the whole model is not used. Otherwise it builds Html.EditorForModel(name)
        /// or Html.EditorFor(lambda, name) wrapped in one code embedding. For example, a generated
        /// file EditorTemplate1.cshtml gives the string argument "EditorTemplate1".
        /// </summary>
        private LanguageElementCollection GetElementsForReplace(SourceFile fileNode, Dictionary<IElement, ITypeElement> elementReferences, out string editorFileName, out IElement lastReferenceType, out bool isWholeModel)
        {
            editorFileName = null;
            lastReferenceType = null;
            isWholeModel = false;
            var modelReference = ExtractingHelper.GetDecisionAboutModelReferenceForReplace(fileNode, elementReferences, out lastReferenceType, out isWholeModel);
            if (modelReference == null && !isWholeModel)
                return null;

            var methodCall = new MethodCallExpression(new MethodReferenceExpression(new ElementReferenceExpression("Html"), isWholeModel ? STR_EditorForModel : "EditorFor"));
            if (!isWholeModel)
            {
                // The lambda parameter takes its name from the owner reference of the converted
                // model reference, and the converted reference becomes the lambda body.
                var lambdaExpression = new LambdaExpression();
                modelReference = ExtractingHelper.ConvertModelReferenceIfNeed(modelReference, true);
                var referenceName = ExtractingHelper.GetOwnerElementReference(modelReference as Expression).Name;
                lambdaExpression.AddParameter(new LambdaImplicitlyTypedParam(referenceName));
                lambdaExpression.AddNode(modelReference);

                methodCall.AddArgument(lambdaExpression);
            }

            // The file name is produced here and returned through the out parameter, so Apply
            // writes the file under the same name the call refers to.
            editorFileName = GetUniqueEditorTemplateFileName(fileNode);
            var editorNameWithoutExtension = Path.GetFileNameWithoutExtension(editorFileName);
            var templateName = new PrimitiveExpression(editorNameWithoutExtension) { PrimitiveValue = editorNameWithoutExtension, PrimitiveType = PrimitiveType.String };
            methodCall.AddArgument(templateName);

            var aspCode = ExtractingHelper.GetAspCodeEmbedding(fileNode, methodCall);
            return new LanguageElementCollection { aspCode };
        }

        /// <summary>
        /// Shared by preview and apply. With a selection, the strike range is the union of the
        /// selected nodes. Without one, it is the range of the parent call or embedding around the
        /// caret, which is also the single extracted node.
        /// </summary>
        private void PrepareElementsForReplace(RefactoringEventArgs ea,
            out LanguageElementCollection extractedNodes, 
            out Dictionary<IElement, ITypeElement> elementReferences, 
            out SourceRange strikeOutRange, 
            out string code,
            out LanguageElementCollection elementsForReplace,
            out string editorFileName,
            out IElement lastReferenceType,
            out bool isWholeModel)
        {
            strikeOutRange = SourceRange.Empty;
            if (ea.SelectionExists)
            {
                extractedNodes = ea.TextDocument.FileNode.GetExtractionNodes(ea.Selection, false);
                strikeOutRange = ExtractingHelper.GetRangeUnion(new List<IElement>(ea.SelectedNodes));                    
            }
            else
            {
                var parentCall = SourceModelUtils.GetParentCallOrEmbedding(ea.Element);
                extractedNodes = new LanguageElementCollection() { parentCall };
                strikeOutRange = ExtractingHelper.GetRangeUnion(ExtractingHelper.ConvertToList(extractedNodes));
            }

            var allReferences = ExtractingHelper.GetAllElementReferences(extractedNodes);
            elementReferences = ExtractingHelper.GetElementReferences(allReferences);
            elementsForReplace = GetElementsForReplace(ea.TextDocument.FileNode as SourceFile, elementReferences, out editorFileName, out lastReferenceType, out isWholeModel);
            // When no replacement elements are built, code stays empty, so the preview shows the
            // strikethrough with nothing inserted.
            code = string.Empty;
            if (elementsForReplace == null)
                return;

            // Each element is generated as HTML and appended. The final line terminator is then
            // removed so the replacement does not add a line after the struck range.
            for (int i = 0; i < elementsForReplace.Count; i++)
                code += CodeRush.Language.GenerateElement(elementsForReplace[i], "HTML");

            code = CodeRush.StrUtil.RemoveLastLineTerminator(code);
        }

        /// <summary>
        /// Only the strike range and the generated code are used here; the other outputs are
        /// computed but ignored. Exceptions are logged, and no preview is added after the point of
        /// failure.
        /// </summary>
        private void rpExtractEditorTemplate_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            try
            {
                LanguageElementCollection extractedNodes;
                string code;
                SourceRange strikeOutRange;
                LanguageElementCollection elementsForReplace;
                string editorFileName;
                IElement lastReferenceType;
                bool isWholeModel;
                Dictionary<IElement, ITypeElement> elementReferences;
                PrepareElementsForReplace(ea, out extractedNodes, out elementReferences, out strikeOutRange, out code, out elementsForReplace, out editorFileName, out lastReferenceType, out isWholeModel);
                ea.AddStrikethrough(strikeOutRange);
                ea.AddCodePreview(strikeOutRange.Start, code, true);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Builds the template text in order: the page directive typed with the model reference
        /// type name, one using embedding per namespace needed by the references, then the body.
        /// </summary>
        private string GetExtractedEditorCode(ApplyContentEventArgs ea, Dictionary<IElement, ITypeElement> elementReferences, IElement modelReferenceType, SourceRange strikeOutRange, bool isWholeModel)
        {
            var fileNode = ea.TextDocument.FileNode as SourceFile;
            var language = fileNode.AspPageLanguage;
            var sourcelanguageExtension = CodeRush.Language.GetLanguageExtensionFromDotNetLanguageType(language);
            ExpressionCollection references = new ExpressionCollection();
            foreach (KeyValuePair<IElement, ITypeElement> pair in elementReferences)
                references.Add(pair.Key as Expression);

            var referenceTypes = ExtractingHelper.GetModelReferences(references, SourceModelUtils.GetModel(fileNode));

            // modelReferenceType is the lastReferenceType chosen by the same helper call that
            // built the replacement in GetElementsForReplace.
            TypeReferenceExpression typeReference = SourceModelUtils.CreateTypeReferenceExpression(modelReferenceType, true);
            var modelName = CodeRush.Language.GenerateExpressionCode(typeReference, sourcelanguageExtension.LanguageID);
            string code = string.Empty;
            // add directive
            code += ExtractingHelper.GetPageDirectiveCode(fileNode, modelName, ExtractingHelper.GetLanguageShortName(sourcelanguageExtension));
            //add using to namespaces
            var namespaces = ExtractingHelper.GetUsingsForReferences(references);
            for (int i = 0; i < namespaces.Count; i++)
            {
                NamespaceReference ns = namespaces[i].Clone() as NamespaceReference;
                var ncode = ExtractingHelper.GetAspCodeEmbedding(fileNode, ns, sourcelanguageExtension);
                ncode.IsRazorEmbedding = SourceModelUtils.IsRazorFile(fileNode);
                code += CodeRush.Language.GenerateElement(ncode, "HTML");
            }


            var reamainigReferences = string.Empty;
            // For a single member, ReplaceModelReferences produces the body text from the struck
            // range with its model references rewritten. For the whole model, the struck text is
            // copied unchanged.
            if (!isWholeModel)
                ExtractingHelper.ReplaceModelReferences(ea.TextDocument, strikeOutRange, referenceTypes, out reamainigReferences);
            else
                reamainigReferences = ea.TextDocument.GetText(strikeOutRange);

            code += reamainigReferences;
            return code;
        }

        /// <summary>
        /// The folder sits beside the current view; for example, Views/Home/Edit.cshtml with
        /// EditorTemplate1.cshtml gives Views/Home/EditorTemplates/EditorTemplate1.cshtml. The
        /// folder path is also returned so Apply can create it.
        /// </summary>
        private string GetExtractedEditorFilePath(RefactoringEventArgs ea, out string editorsDir, string editorFileName)
        {
            var fileNodeDir = Path.GetDirectoryName(ea.TextDocument.FullName);
            editorsDir = Path.Combine(fileNodeDir, "EditorTemplates");
            var editorTemplatePath = Path.Combine(editorsDir, editorFileName);
            return editorTemplatePath;
        }

        /// <summary>
        /// Order matters: the template text is built from the document before the original range is
        /// replaced. The folder and file are then created and added to the project, the source edit
        /// is applied, the source is reparsed and a marker is dropped at the start of the range.
        /// The compound action is closed in finally even when a step throws.
        /// </summary>
        private void rpExtractEditorTemplate_Apply(object sender, ApplyContentEventArgs ea)
        {
            var newFileName = string.Empty;
            GetUniqueEditorTemplateFileName(ea.TextDocument.FileNode as SourceFile);
            var textDoc = ea.TextDocument;
            var act = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpExtractEditorTemplate.DisplayName, true);
            try
            {
                string editorFileName;
                SourceRange strikeOutRange;
                LanguageElementCollection extractedNodes;
                Dictionary<IElement, ITypeElement> elementReferences;
                LanguageElementCollection elementsForReplace;
                string code;
                IElement lastReferenceType;
                bool isWholeModel;
                PrepareElementsForReplace(ea, out extractedNodes, out elementReferences, out strikeOutRange, out code, out elementsForReplace, out editorFileName, out lastReferenceType, out isWholeModel);
                var editorCode = GetExtractedEditorCode(ea, elementReferences, lastReferenceType, strikeOutRange, isWholeModel);
                string editorsDir;
                newFileName = GetExtractedEditorFilePath(ea, out editorsDir, editorFileName);

                AspHelper.CreateDirectory(editorsDir);
                AspHelper.AddDirectoryToProject(ea.TextDocument.Project, editorsDir);
                AspHelper.CreateFile(newFileName, editorCode);
                AspHelper.AddFileToProject(ea.TextDocument.Project, newFileName);

                FileChangeCollection changes = new FileChangeCollection();
                // One change replaces the whole strike range with the generated Html call text.
                FileChange change = new FileChange(textDoc.FullName, strikeOutRange, code);
                changes.Add(change);

                CodeRush.File.ApplyChanges(changes, true, false);
                CodeRush.Source.ParseIfTextChanged();
                ExtractingHelper.DropMarker(strikeOutRange.Start);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
                newFileName = string.Empty;
            }
            finally
            {
                act.Close();
            }

            // newFileName is assigned only after the template code has been built. If any step
            // throws, it is left empty, so no new view is opened or formatted.
            if (string.IsNullOrEmpty(newFileName))
                return;

            // Format acts on whichever document is active once ActivateHtmlView returns.
            CodeRush.File.ActivateHtmlView(newFileName);
            CodeRush.Documents.ActiveTextDocument.Format();
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// InitializeComponent creates the provider and attaches its handlers, so the plugin has no
        /// working refactoring until it has run.
        /// </summary>
        public Refactor_ExtractEditorTemplatePlugin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Disposing the container also disposes rpExtractEditorTemplate, because the provider was
        /// constructed with that container.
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
        /// NeedsSelection is false so the caret path in CheckAvailability can be reached. AutoUndo
        /// is false, and Apply opens its own multi-file compound action instead.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Refactor_ExtractEditorTemplatePlugin));
            this.rpExtractEditorTemplate = new RefactoringProvider(this.components);
            ((ISupportInitialize)(this.rpExtractEditorTemplate)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            // 
            // rpExtractEditorTemplate
            // 
            this.rpExtractEditorTemplate.ActionHintText = resources.GetString("rpExtractEditorTemplate.ActionHintText");
            this.rpExtractEditorTemplate.AutoActivate = true;
            this.rpExtractEditorTemplate.AutoUndo = false;
            this.rpExtractEditorTemplate.CodeIssueMessage = null;
            this.rpExtractEditorTemplate.Description = "Moves the selected content from the active page to a new Editor Template file, a" +
    "nd inserts a new EditorForModel or EditorFor call at the extraction point inside" +
    " the active page";
            this.rpExtractEditorTemplate.NeedsSelection = false;
            this.rpExtractEditorTemplate.ProviderName = "Extract Editor Template";
            this.rpExtractEditorTemplate.Register = true;
            this.rpExtractEditorTemplate.RequiresSubMenuChoice = false;
            this.rpExtractEditorTemplate.SupportsAsyncMode = false;
            this.rpExtractEditorTemplate.CheckAvailability += new CheckAvailabilityEventHandler(rpExtractEditorTemplate_CheckAvailability);
            this.rpExtractEditorTemplate.Apply += new ApplyRefactoringEventHandler(rpExtractEditorTemplate_Apply);
            this.rpExtractEditorTemplate.PreparePreview += new PrepareRefactoringPreviewEventHandler(rpExtractEditorTemplate_PreparePreview);
            ((ISupportInitialize)(this.rpExtractEditorTemplate)).EndInit();
            ((ISupportInitialize)(this)).EndInit();

        }
        #endregion

    }
}
