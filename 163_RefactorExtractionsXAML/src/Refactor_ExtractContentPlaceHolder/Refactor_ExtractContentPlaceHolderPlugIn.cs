/*
 * Offers a refactoring that moves the selected markup of a master page, or of a file that already
 * holds a Content node, into a new content page with a code-behind file, and puts a content
 * placeholder where the selection was. CheckAvailability decides whether the action is offered.
 * Apply then calls ExtractContent, InsertPlaceHolder, a reparse and LinkContentPlaceHolderName, in
 * that order, inside one multi-file compound action so the edits undo as one step. PreparePreview
 * shows the placeholder text at the top of the selection. The only shared state is the
 * designer-created provider rpECPH, whose events are wired in InitializeComponent.
 */
namespace Refactor_ExtractContentPlaceHolder
{
    #region Using Directives
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.ZenmeRix.TextBuffers;
    using DevExpress.Refactor.Core;
    using DevExpress.Refactor.Core.ASP;
    using System;
    using System.IO;
    #endregion

    #region Plugin Definition
    public partial class Refactor_ExtractContentPlaceHolderPlugIn : StandardPlugIn
    {
        public Refactor_ExtractContentPlaceHolderPlugIn()
        {
            // The InitializeComponent call is required for Visual Designer support.
            InitializeComponent();

            // This must run after InitializeComponent, because rpECPH only exists from then on,
            // and its strings then replace the "$"-prefixed values the designer assigned.
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Copies the description, display name and action hint from the UI resource class onto the
        /// provider; Apply later uses DisplayName as the name of its compound action.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpECPH.Description = DevExpress.Refactor.Core.UI.ExtractContentPlaceHolder.Description;
			rpECPH.DisplayName = DevExpress.Refactor.Core.UI.ExtractContentPlaceHolder.Name;
            rpECPH.ActionHintText = DevExpress.Refactor.Core.UI.ExtractContentPlaceHolder.ActionHintText;
        }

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

        #region rpECPH_CheckAvailability
        /// <summary>
        /// Availability starts at None and each failed check returns early, so Available is set
        /// only when every check passes: an element exists, Visual Studio is 2005 or later, the
        /// file is not Razor and belongs to a non-misc project, the file qualifies as a master or
        /// content file, the selection yields extractable nodes, and the selection range holds them
        /// all.
        /// </summary>
        private void rpECPH_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = RefactoringAvailability.None;

            if (ea.Element == null)
                return;

            if (!CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
                return;

            // Check the immediate node's type - must be File Node
            SourceFile fileNode = ea.Element.FileNode;
            if (fileNode == null)
                return;

            if (SourceModelUtils.IsRazorFile(fileNode))
                return;

            ProjectElement project = fileNode.Project as ProjectElement;
            if (project == null || project.IsMiscProject)
                return;

            // Master pages qualify, nested or not, and so do files that already have a Content
            // node in their tree.
            LanguageElement contentNode = fileNode.FindChildByElementType(LanguageElementType.Content);
            // The extension test ignores case, so "Site.MASTER" qualifies; a file such as
            // "Default.aspx" qualifies only when a Content node was found in its tree.
            if (contentNode == null && !String.Equals(Path.GetExtension(fileNode.Name), ".master", StringComparison.OrdinalIgnoreCase))
                return;

            // Ensure there is something to extract
            TextViewSelection selection = ea.TextView.Selection;
            LanguageElementCollection lec = AspHelper.GetExtractionNodes(fileNode, selection);
            // A null or empty node list means the selection covers nothing that could be moved, so
            // the action is not offered.
            if (lec == null || lec.Count == 0)
                return;

            if (!AspHelper.CanExtractAspNodes(lec))
                return;

            SourceRange selectionRange = selection.LogicalRange;

            // A selection whose logical range does not contain every returned node is rejected,
            // even when the nodes themselves are extractable.
            if (!AspHelper.RangeContainsAllNodes(lec, selectionRange))
                return;

            ea.Availability = RefactoringAvailability.Available;
        }
        #endregion

        #region GetStyleNodes
        /// <summary>
        /// Returns null when the file or its head element is missing, and otherwise the style tags
        /// found under the head element.
        /// </summary>
        private LanguageElementCollection GetStyleNodes(SourceFile fileNode)
        {
            if (fileNode == null)
                return null;

            HtmlElement headElement = AspHelper.GetHeadElement(fileNode);
            if (headElement == null)
                return null;

            return AspHelper.GetTagsByName(headElement, "style");
        }
        #endregion

        #region GetLinkNodes
        private LanguageElementCollection GetLinkNodes(SourceFile fileNode)
        {
            if (fileNode == null)
                return null;

            HtmlElement headElement = AspHelper.GetHeadElement(fileNode);
            if (headElement == null)
                return null;

            return AspHelper.GetTagsByName(headElement, "link");
        }
        #endregion

        #region AddLinkAndStyleNodes
        /// <summary>
        /// A null collection from either lookup is skipped; style tags are added to the content
        /// element before link tags.
        /// </summary>
        private void AddLinkAndStyleNodes(SourceFile fileNode, ServerControlElement content)
        {
            LanguageElementCollection lecStyle = GetStyleNodes(fileNode);
            LanguageElementCollection lecLink = GetLinkNodes(fileNode);

            if (lecStyle != null)
                content.AddNodes(lecStyle);

            if (lecLink != null)
                content.AddNodes(lecLink);
        }
        #endregion

        #region BuildExtractionContent
        /// <summary>
        /// Returns null for a missing document or node list. The page directive is added as the
        /// first top-level node, so it comes before the content element in the generated text. The
        /// source text of the extracted nodes goes into the content element, which carries the
        /// placeholder id.
        /// </summary>
        private string BuildExtractionContent(TextDocument document, LanguageElementCollection nodesToExtract, string contentPlaceHolderId, string masterPageFileName, string codeFileName, string pageLngID)
        {
            if (document == null || nodesToExtract == null)
                return null;

            ElementBuilder elementBuilder = ElementBuilderFactory.CreateElementBuilder(ParserLanguageID.XHTML);

            PageDirective directiveElement = EcphHelper.CreatePageDirectiveForContentPage(masterPageFileName, codeFileName, pageLngID);
            elementBuilder.AddNode(null, directiveElement);

            ServerControlElement content = AspHelper.CreateContentElement(contentPlaceHolderId);

            string html = AspHelper.GetNodesCode(document, nodesToExtract);
            elementBuilder.AddSnippetCodeElement(content, html);

            elementBuilder.AddNode(null, content);

            return elementBuilder.GenerateCode();
        }
        #endregion

        #region ExtractContent
        /// <summary>
        /// Returns the full path of the new content page, or an empty string on any failure; Apply
        /// stops when it gets the empty string. Both new files are placed in the master page's
        /// directory, and each is written to disk before it is added to the project.
        /// </summary>
        private string ExtractContent(LanguageElementCollection nodesToExtract, TextDocument document, string contentPlaceHolderId,
                                        string masterPageFileName, string codeFileName)
        {
            if (nodesToExtract == null || nodesToExtract.Count == 0 || document == null)
                return String.Empty;

            SourceFile sourceFile = document.FileNode as SourceFile;

            string pageLngID = AspHelper.GetAspPageLanguageID(sourceFile.AspPageLanguage);
            // The directive and both file names depend on the page language, so when it cannot be
            // found the error is logged and nothing is written.
            if (pageLngID == null || pageLngID.Length == 0)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Cannot determine asp page language!");
                return String.Empty;
            }

            string contentFile = BuildExtractionContent(document, nodesToExtract, contentPlaceHolderId, masterPageFileName, codeFileName, pageLngID);
            if (contentFile == null || contentFile.Length == 0)
                return String.Empty;

            string codeBehindFile = AspHelper.BuildCodeBehindCode(pageLngID, codeFileName);

            Project activeProject = CodeRush.Project.Active;
            // This check comes before any file is created, so when there is no active project,
            // nothing is written to disk.
            if (activeProject == null)
                return String.Empty;

            string codeBehindFileName = AspHelper.GetCodeBehindFileName(codeFileName, pageLngID);
            string contentFileName = AspHelper.GetContentFileName(codeFileName, pageLngID);

            string directoryName = Path.GetDirectoryName(document.FullName);
            string contentFileFullPath = Path.Combine(directoryName, contentFileName);
            string codebehindFileFullPath = Path.Combine(directoryName, codeBehindFileName);

            AspHelper.CreateFile(contentFileFullPath, contentFile);
            AspHelper.CreateFile(codebehindFileFullPath, codeBehindFile);

            AspHelper.AddFileToProject(activeProject, contentFileFullPath);
            AspHelper.AddFileToProject(activeProject, codebehindFileFullPath);

            return contentFileFullPath;
        }
        #endregion

        #region InsertPlaceHolder
        /// <summary>
        /// Replaces the current selection in the active view with the placeholder markup. The
        /// trailing line terminator is removed so the replaced range does not end with an extra
        /// line break.
        /// </summary>
        private void InsertPlaceHolder(TextDocument document, string contentPlaceHolderId)
        {
            if (document == null)
                return;

            string placeholder = EcphHelper.BuildContentPlaceHolder(contentPlaceHolderId);
            if (placeholder == null || placeholder.Length == 0)
                return;

            placeholder = CodeRush.StrUtil.RemoveLastLineTerminator(placeholder);
            document.ActiveView.Selection.Text = placeholder;
        }
        #endregion

        #region LinkContentPlaceHolderName
        /// <summary>
        /// Finds the placeholder id in the master page and the matching id in the new content file,
        /// then puts both ranges in one multi-document linked-identifier container, which links the
        /// two ids across the documents. The content file must already be in the project for
        /// FindDiskFile to locate it. If either range is empty, nothing is linked.
        /// </summary>
        private void LinkContentPlaceHolderName(TextDocument document, string path, string id)
        {
            if (document == null)
                return;

            ProjectElement project = document.ProjectElement;
            if (project == null)
                return;

            SourceFile sourceFile = document.FileNode as SourceFile;
            SourceFile contentFileNode = project.FindDiskFile(path);

            SourceRange idRange = GetContentPlaceHolderIdRange(sourceFile, id);
            SourceRange contentRange = GetContentIdRange(contentFileNode, id);

            if (idRange.IsEmpty || contentRange.IsEmpty)
                return;

            IMultiDocumentLinkedIdentifierContainter container = CodeRush.LinkedIdentifiers.NewMultiDocumentContainer();
            container.Add(new FileSourceRange(sourceFile, idRange));
            container.Add(new FileSourceRange(contentFileNode, contentRange));

            CodeRush.LinkedIdentifiers.Invalidate(document);
            // Selecting the placeholder id leaves the caret on the name the user is most likely to
            // rename next.
            document.SelectText(idRange);
        }
        #endregion

        #region GetContentPlaceHolderIdRange
        private SourceRange GetContentPlaceHolderIdRange(SourceFile fileNode, string id)
        {
            return AspHelper.GetElementIdRange(fileNode, id);
        }
        #endregion

        #region GetContentIdRange
        private SourceRange GetContentIdRange(SourceFile fileNode, string id)
        {
            return AspHelper.GetElementContentPlaceHolderIdRange(fileNode, id);
        }
        #endregion

        #region rpECPH_Apply
        /// <summary>
        /// Ids and file names are computed before any edit. The order inside the try block matters:
        /// ExtractContent reads the selected nodes' code from the document, so the selection must
        /// not be replaced with the placeholder before that step.
        /// </summary>
        private void rpECPH_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            SourceFile sourceFile = ea.Element.FileNode;

            ProjectElement project = sourceFile.Project as ProjectElement;
            TextDocument document = ea.TextDocument;
            TextViewSelection selection = ea.TextView.Selection;

            LanguageElementCollection lecNodesToExtract = AspHelper.GetExtractionNodes(sourceFile, selection);

            // Dream up compatible unique IDs for content placeholder and content controls
            string contentPlaceHolderId = EcphHelper.GetUniqueContentPlaceHolderId(sourceFile);
            string masterPageFileName = Path.GetFileName(sourceFile.Name);
            string codeFileName = EcphHelper.GetUniqueCodeFileName(project);

            ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpECPH.DisplayName, true);
            try
            {
                string contentFile = ExtractContent(lecNodesToExtract, document, contentPlaceHolderId, masterPageFileName, codeFileName);
                // An empty result means no files were created, so the master page is left
                // unchanged; the finally block still closes the compound action.
                if (String.IsNullOrEmpty(contentFile))
                    return;
                InsertPlaceHolder(document, contentPlaceHolderId);

                // Reparsing makes the placeholder inserted above visible in the source tree, which
                // the id-range lookups in LinkContentPlaceHolderName rely on.
                CodeRush.Source.ParseIfTextChanged();

                LinkContentPlaceHolderName(document, contentFile, contentPlaceHolderId);
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown, so a failure part way through leaves any
                // edits already made inside the compound action.
                DevExpress.Refactor.Diagnostics.Log.SendException(e);
            }
            finally
            {
                compoundAction.Close();
            }
        }
        #endregion

        #region rpECPH_PreparePreview
        /// <summary>
        /// Builds the placeholder from the source file alone rather than from the id computed in
        /// Apply, and inserts it into the preview at the top of the selection's logical range; the
        /// terminator trim is skipped for null or empty text.
        /// </summary>
        private void rpECPH_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            SourceFile sourceFile = ea.Element.FileNode;
            TextViewSelection selection = ea.TextView.Selection;

            try
            {
                string placeholder = EcphHelper.BuildContentPlaceHolder(sourceFile);
                if (placeholder != null && placeholder.Length > 0)
                {
                    placeholder = CodeRush.StrUtil.RemoveLastLineTerminator(placeholder);
                }

                ea.AddCodePreview(selection.LogicalRange.Top, placeholder);
            }
            catch (Exception e)
            {
                DevExpress.Refactor.Diagnostics.Log.SendException(e);
            }
        }
        #endregion

        #region rpECPH_LanguageSupported
        /// <summary>
        /// Handled is set to true only for ASP languages, which limits the provider to ASP.NET
        /// documents.
        /// </summary>
        private void rpECPH_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            bool isAsp = AspHelper.IsAspLanguage(ea.LanguageID);
            ea.Handled = isAsp;
        }
        #endregion
    }
    #endregion
}
