/*
 * Turns the active ASP.NET page into a content page and a new master page, as a CodeRush
 * refactoring. The availability handler enables it only for a page that has a Page directive
 * without a master page and a selection whose nodes can be extracted. Apply first builds the
 * master page from everything outside the selection, with a content placeholder where the
 * selection was. It writes that page and a code-behind file beside the page, adds both to the
 * project, and then replaces the whole page with a Page directive pointing at the master and an
 * asp:Content element holding the selected nodes. The preview handler builds the same content-page
 * text but writes no files.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor;
using DevExpress.CodeRush.Helpers;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core; //P:Project
using DevExpress.ZenmeRix.TextBuffers; //P:ICompoundAction
using DevExpress.Refactor.Core.ASP;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_ExtractContentPlaceHolder
{
    public class Refactor_ExtractContentPlaceHolderWithMasterPlugIn : StandardPlugIn
    {
        private IContainer components;
        /// <summary>
        /// Created in InitializeComponent, which also wires all four handlers; every other member
        /// that touches it needs that to have run.
        /// </summary>
        private RefactoringProvider rpECPHMaster;

        /// <summary>
        /// These defaults are replaced with AspStrings values in the constructor and serve as
        /// preview comment text when the extracted code is too long to show.
        /// </summary>
        private string SelectionGoesHere = "$<!-- Selection goes here -->";
        private string ActiveElementGoesHere = "$<!-- Active element goes here -->";

        public Refactor_ExtractContentPlaceHolderWithMasterPlugIn()
        {
            // InitializeComponent must run first: LoadUserInterfaceText writes to rpECPHMaster,
            // which is null until InitializeComponent creates it.
            InitializeComponent();
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText()
        {
            // Replaces the "$"-prefixed design-time texts assigned in InitializeComponent with the
            // ExtractContentPlaceHolderMaster resource values.
            rpECPHMaster.Description = ExtractContentPlaceHolderMaster.Description;
            rpECPHMaster.DisplayName = ExtractContentPlaceHolderMaster.Name;
            rpECPHMaster.ActionHintText = ExtractContentPlaceHolderMaster.ActionHintText;

            this.SelectionGoesHere = AspStrings.SelectionGoesHere;
            this.ActiveElementGoesHere = AspStrings.ActiveElementGoesHere;
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #region InitializeComponent
        /// <summary>
        /// AutoUndo is off here; rpECPH_Apply opens its own multi-file compound action instead, so
        /// the new files and the page rewrite are grouped together.
        /// </summary>
        void InitializeComponent()
        {
            this.components = new Container();
            this.rpECPHMaster = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpECPHMaster)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // ECPHMaster
            // 
            this.rpECPHMaster.ActionHintText = "$";
            this.rpECPHMaster.AutoActivate = true;
            this.rpECPHMaster.AutoUndo = false;
            this.rpECPHMaster.Description = "$Moves the content that is *outside* of the selection (in the active .aspx page) to a new master page," +
                " inserting a <asp:contentplaceholder> tag to reference the extracted content, and then wraps the selection in the aspx page with <asp:content>" +
                " tags and adds a MasterPageFile attribute to link to the new master page.";
            this.rpECPHMaster.ProviderName = "Extract ContentPlaceHolder (and create master page)";
            this.rpECPHMaster.Register = true;
            this.rpECPHMaster.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpECPH_CheckAvailability);
            this.rpECPHMaster.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpECPH_PreparePreview);
            this.rpECPHMaster.LanguageSupported += new LanguageSupportedEventHandler(this.rpECPHMaster_LanguageSupported);
            this.rpECPHMaster.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpECPH_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpECPHMaster)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        #region GetTextForMasterPage
        /// <summary>
        /// Joins the text of each range in list order and appends the placeholder markup right
        /// after the range that ends exactly at the selection start. With ranges [0,10) and [20,50)
        /// and a selection of [10,20), the result is text 0–10, then the placeholder, then text
        /// 20–50. It returns empty when there is no document or no ranges.
        /// </summary>
        string GetTextForMasterPage(TextDocument document, SourceRangeCollection ranges, SourceRange selectionRange, string contentPlaceHolderText)
        {
            if (document == null || ranges == null || ranges.Count == 0)
                return string.Empty;
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < ranges.Count; i++)
            {
                result.Append(document.GetText(ranges[i]));
                if (ranges[i].End == selectionRange.Start)
                    result.AppendFormat(contentPlaceHolderText);
            }
            return result.ToString();
        }
        #endregion

        #region SplitRanges
        /// <summary>
        /// Cuts pageRange out of rangeToSplit by replacing it with the part before and the part
        /// after. The insert at pos + 1 comes first, so pos still points at rangeToSplit; the
        /// insert at pos then shifts it right, and it is removed by value. For [A, B] with A split:
        /// [A, A2, B], then [A1, A, A2, B], then [A1, A2, B].
        /// </summary>
        void SplitRanges(SourceRange pageRange, SourceRange rangeToSplit, SourceRangeCollection pageTextRanges)
        {
            if (pageTextRanges == null || pageTextRanges.Count == 0 || pageRange.IsEmpty || rangeToSplit.IsEmpty)
                return;
            SourceRange firstPart = new SourceRange(rangeToSplit.Start, pageRange.Start);
            SourceRange secondPart = new SourceRange(pageRange.End, rangeToSplit.End);

            int pos = pageTextRanges.IndexOf(rangeToSplit);
            pageTextRanges.Insert(pos + 1, secondPart);
            pageTextRanges.Insert(pos, firstPart);
            pageTextRanges.Remove(rangeToSplit);
        }
        #endregion

        #region BuildMasterPageCode
        /// <summary>
        /// The master page keeps the file text before and after the selection, so the selected
        /// markup itself stays only in the content page. The original Page directive is cut out
        /// because BuildExtractionContent prepends a generated Master directive instead.
        /// </summary>
        string BuildMasterPageCode(TextDocument document, TextViewSelection selection, string contentPlaceHolderText)
        {
            if (document == null || selection == null || !selection.Exists)
                return string.Empty;
            SourceFile fileNode = document.FileNode as SourceFile;
            if (fileNode == null)
                return string.Empty;
            PageDirective page = fileNode.FindChildByElementType(LanguageElementType.PageDirective) as PageDirective;
            SourceRangeCollection pageTextRanges = new SourceRangeCollection();

            // The part before the selection ends at the selection start, which is the end value
            // GetTextForMasterPage compares against to place the placeholder.
            SourceRange firstPart = new SourceRange(fileNode.Range.Start, selection.Range.Start);
            SourceRange secondPart = new SourceRange(selection.Range.End, fileNode.Range.End);
            pageTextRanges.Add(firstPart);
            pageTextRanges.Add(secondPart);
            if (page != null)
            {
                SourceRange pageRange = page.Range;
                // The directive is removed only if it lies wholly inside one of the two parts. A
                // directive that overlaps the selection is not split out.
                if (firstPart.Contains(pageRange))
                    SplitRanges(pageRange, firstPart, pageTextRanges);
                else if (secondPart.Contains(pageRange))
                    SplitRanges(pageRange, secondPart, pageTextRanges);
            }
            return GetTextForMasterPage(document, pageTextRanges, selection.Range, contentPlaceHolderText);
        }
        #endregion

        #region GetNodesCode (from SelectionExtractor)
        string GetNodesCode(TextDocument document, LanguageElementCollection nodes)
        {
            return AspHelper.GetNodesCode(document, nodes);
        }
        #endregion

        /// <summary>
        /// Builds the master page text with a placeholder for contentPlaceHolderId and puts the
        /// generated Master directive, using the given file name and language ID, in front of it.
        /// </summary>
        string BuildExtractionContent(TextDocument document, TextViewSelection selection, string masterPageFileName,
            string contentPlaceHolderId, string pageLngID)
        {
            string masterPageText = BuildMasterPageCode(document, selection, EcphHelper.BuildContentPlaceHolder(contentPlaceHolderId));
            PageDirective page = EcphHelper.CreateMasterDirective(masterPageFileName, pageLngID);
            string pageText = AspHelper.GenerateAspElement(page);
            return String.Format("{0}{1}", pageText, masterPageText);
        }

        /// <summary>
        /// Returns the full path of the created master page, or an empty string if any check fails.
        /// All checks run before anything is written, so a failure leaves no files on disk and
        /// nothing added to the project.
        /// </summary>
        string ExtractMasterPage(TextDocument document, SourceFile fileNode, TextViewSelection selection,
            string masterPageFileName, string contentPlaceHolderId)
        {
            if (document == null || fileNode == null || selection == null || !selection.Exists)
                return string.Empty;

            string pageLngID = AspHelper.GetAspPageLanguageID(fileNode.AspPageLanguage);
            // Without a language ID, neither the master directive nor the code-behind can be
            // generated, so the error is logged and nothing is created.
            if (pageLngID == null || pageLngID.Length == 0)
            {
                Log.SendErrorWithStackTrace("Cannot determine asp page language!");
                return string.Empty;
            }

            string masterPageContent = BuildExtractionContent(document, selection, masterPageFileName,
                contentPlaceHolderId, pageLngID);
            if (masterPageContent == null || masterPageContent.Length == 0)
                return string.Empty;
            // The code-behind is generated with System.Web.UI.MasterPage as its base class.
            string masterPageCodeBehindConctent = AspHelper.BuildCodeBehindCode(pageLngID, masterPageFileName,
                "System.Web.UI.MasterPage");

            Project project = CodeRush.Project.Active;
            if (project == null)
                return string.Empty;

            string masterPageName = masterPageFileName;
            string masterPageCodeBehindName = EcphHelper.GetMasterCodeBehindFileName(masterPageName, pageLngID);
            // Both new files go in the same directory as the edited page, under the unique name
            // chosen by the caller.
            string parentDir = System.IO.Path.GetDirectoryName(document.FullName);
            string masterPageFullFileName = System.IO.Path.Combine(parentDir, masterPageName);
            string masterPageFullCodeBehindFileName = System.IO.Path.Combine(parentDir, masterPageCodeBehindName);

            AspHelper.CreateFile(masterPageFullFileName, masterPageContent);
            AspHelper.CreateFile(masterPageFullCodeBehindFileName, masterPageCodeBehindConctent);
            AspHelper.AddFileToProject(project, masterPageFullFileName);
            AspHelper.AddFileToProject(project, masterPageFullCodeBehindFileName);
            return masterPageFullFileName;
        }

        /// <summary>
        /// Availability starts at None, and each guard returns early. The refactoring is offered
        /// only when every check passes: Visual Studio 2005 or later, a non-Razor file in a real
        /// (non-miscellaneous) project, and a Page directive without a master page. The extraction
        /// nodes must also be non-empty, extractable and all inside the selection's logical range.
        /// </summary>
        void rpECPH_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = RefactoringAvailability.None;
            TextViewSelection selection = ea.TextView.Selection;
            if (ea.Element == null)
                return;

            if (!CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
                return;

            SourceFile sourceFile = ea.Element.FileNode;
            if (sourceFile == null)
                return;

            if (SourceModelUtils.IsRazorFile(sourceFile))
                return;

            ProjectElement project = sourceFile.Project as ProjectElement;
            if (project == null || project.IsMiscProject)
                return;

            PageDirective page = sourceFile.FindChildByElementType(LanguageElementType.PageDirective) as PageDirective;
            // A page that already names a MasterPageFile is already a content page, so it cannot
            // become a master's source.
            if (page == null || !string.IsNullOrEmpty(page.MasterPageFile))
                return;

            LanguageElementCollection nodesToRelocate = AspHelper.GetExtractionNodes(sourceFile, selection);
            if (nodesToRelocate == null || nodesToRelocate.Count == 0)
                return;

            if (!AspHelper.CanExtractAspNodes(nodesToRelocate))
                return;

            SourceRange logicalRange = selection.LogicalRange;
            if (!AspHelper.RangeContainsAllNodes(nodesToRelocate, logicalRange))
                return;

            ea.Availability = RefactoringAvailability.Available;
        }

        /// <summary>
        /// The master page is created before the document is edited. If that returns empty, the
        /// method exits without touching the page, and the finally block still closes the compound
        /// action. Any exception is logged rather than rethrown.
        /// </summary>
        void rpECPH_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpECPHMaster.DisplayName, true);
            try
            {
                TextDocument document = ea.TextDocument;
                SourceFile fileNode = ea.Element.FileNode;
                ProjectElement project = fileNode.Project as ProjectElement;
                string pageLngID = AspHelper.GetAspPageLanguageID(fileNode.AspPageLanguage);
                TextViewSelection selection = document.ActiveView.Selection;

                string contentPlaceHolderId = EcphHelper.GetUniqueContentPlaceHolderId(fileNode);
                string masterPageFileName = EcphHelper.GetUniqueMasterPageFileName(project);
                string masterPageFullFileName = ExtractMasterPage(document, fileNode, selection, masterPageFileName, contentPlaceHolderId);
                if (masterPageFullFileName == null || masterPageFullFileName.Length == 0)
                    return;
                // The content-page text has to be built now, because it reads the selected nodes'
                // text from the document that is deleted next.
                string contentPageCode = BuildContentPageCode(document, fileNode, selection, masterPageFileName, contentPlaceHolderId);

                document.DeleteText(fileNode.Range);
                document.InsertText(1, 1, contentPageCode);

                // Reparses so the source tree reflects the replaced text before the placeholder
                // name is linked between the master page and this page.
                CodeRush.Source.ParseIfTextChanged();
                EcphHelper.LinkContentPlaceHolderName(project, masterPageFullFileName, fileNode.Name, contentPlaceHolderId);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
            finally
            {
                compoundAction.Close();
            }
        }

        /// <summary>
        /// Uses the same unique ID and master file name calls as Apply, so the preview matches the
        /// result. It creates no files and shows the content-page code at the start of the
        /// selection's logical range. If an exception occurs, it is only logged, and no preview is
        /// added.
        /// </summary>
        void rpECPH_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            try
            {
                TextDocument document = ea.TextDocument;
                TextViewSelection selection = document.ActiveView.Selection;
                SourceFile fileNode = ea.Element.FileNode;
                ProjectElement project = fileNode.Project as ProjectElement;
                string pageLngID = AspHelper.GetAspPageLanguageID(fileNode.AspPageLanguage);
                string contentPlaceHolderId = EcphHelper.GetUniqueContentPlaceHolderId(fileNode);
                string masterPageFullFileName = EcphHelper.GetUniqueMasterPageFileName(project);
                string contentPageCode = BuildContentPageCode(document, fileNode, selection, masterPageFullFileName, contentPlaceHolderId, true);
                contentPageCode = CodeRush.StrUtil.RemoveLastLineTerminator(contentPageCode);

                ea.AddCodePreview(selection.LogicalRange.Start, contentPageCode);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Offers the provider only for languages that AspHelper treats as ASP.
        /// </summary>
        void rpECPHMaster_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
        }

        string BuildContentPageCode(TextDocument document, SourceFile fileNode, TextViewSelection selection,
            string masterPageFileName, string contentPlaceHolderId)
        {
            return BuildContentPageCode(document, fileNode, selection, masterPageFileName, contentPlaceHolderId, false);
        }
        /// <summary>
        /// Builds a new Page directive that copies the existing directive's attributes, adding each
        /// name once. MasterPageFile is then set to the new master name, so it wins over any copied
        /// value. An asp:Content element for contentPlaceHolderId then receives the code of the
        /// extraction nodes. Returns empty when there is no document, file or selection.
        /// </summary>
        string BuildContentPageCode(TextDocument document, SourceFile fileNode, TextViewSelection selection, 
            string masterPageFileName, string contentPlaceHolderId, bool preview)
        {
            if (document == null || fileNode == null || selection == null || !selection.Exists)
                return string.Empty;
            bool hasSelection = (selection != null && selection.Exists);
            ElementBuilder builder = ElementBuilderFactory.CreateElementBuilder(ParserLanguageID.Hypertext);
            PageDirective page = new PageDirective();
            page.Name = "Page";
            PageDirective fileNodePage = fileNode.FindChildByElementType(LanguageElementType.PageDirective) as PageDirective;
            for (int i = 0; i < fileNodePage.Attributes.Count; ++i)
            {
                HtmlAttribute a = fileNodePage.Attributes[i];
                if (page.Attributes[a.Name] == null)
                    page.AddAttribute(a.Name, a.Value);
            }
            page.MasterPageFile = masterPageFileName;
            builder.AddNode(null, page);

            ServerControlElement content = AspHelper.CreateContentElement(contentPlaceHolderId);
            LanguageElementCollection nodesToRelocate = AspHelper.GetExtractionNodes(fileNode, selection);
            string nodeCode = GetNodesCode(document, nodesToRelocate);
            // In preview mode, selected code longer than 7 lines is replaced by a single snippet
            // comment; for example, 10 lines show the comment and 5 lines show the real code.
            // Outside preview, the full code is always inserted.
            if (preview)
            {
                if (CodeRush.StrUtil.CountLines(nodeCode) > 7)
                {
                    string previewText = hasSelection ? SelectionGoesHere : ActiveElementGoesHere;
                    Comment previewComment = builder.BuildComment(previewText, CommentType.Snippet);
                    content.AddNode(previewComment);
                }
                else
                    builder.AddSnippetCodeElement(content, nodeCode);
            }
            else
            {
                builder.AddSnippetCodeElement(content, nodeCode);
            }
            builder.AddNode(null, content);
            return builder.GenerateCode();
        }
    }
}
