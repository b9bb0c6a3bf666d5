/*
 * Builds the ASP.NET Web Forms markup pieces needed when content is split into a master page and a
 * content page: Page and Master directives, asp:ContentPlaceHolder server controls and default
 * names for new files and placeholder ids. Class names, code-behind names, language strings and
 * unique names all come from AspHelper, so these methods mostly assemble its results into parser
 * elements. BuildContentPlaceHolder turns a placeholder element into HTML text through an
 * ElementBuilder. LinkContentPlaceHolderName then joins the id in the master file and the matching
 * placeholder reference in the content file as linked identifiers, so that editing one edits the
 * other.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using System.IO;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core.ASP;

namespace Refactor_ExtractContentPlaceHolder {
     /// <summary>
    /// Provides helper methods for ExtractContentPlaceHolder plugin.
    /// </summary>
    public sealed class EcphHelper
    {
        /// <summary>
        /// The private constructor stops instances from being created; every member of this class
        /// is static.
        /// </summary>
        private EcphHelper()
        {
        }
        /// <summary>
        /// Creates new page directive element for content page.
        /// </summary>
        public static PageDirective CreatePageDirectiveForContentPage(string masterPageFileName, string codeFileName, string pageLngID)
        {
            PageDirective pageDirective = new PageDirective();
            pageDirective.Name = "Page";
            pageDirective.MasterPageFile = masterPageFileName;
            // CodeFile is built from the full code file name and the language, while Inherits uses
            // the name without its extension; for "Default.aspx", the class name is taken from
            // "Default".
            pageDirective.CodeFile = AspHelper.GetCodeBehindFileName(codeFileName, pageLngID);
            pageDirective.AddAttribute("Language", AspHelper.GetLanguageString(pageLngID));
            pageDirective.AddAttribute("Inherits", AspHelper.GetClassName(Path.GetFileNameWithoutExtension(codeFileName)));
            return pageDirective;
        }
        const string STR_AspContentPlaceHolder = "asp:ContentPlaceHolder";
        /// <summary>
        /// Produces an element with no children, of the form asp:ContentPlaceHolder id="..."
        /// runat="server"; the id is used exactly as passed in.
        /// </summary>
        public static ServerControlElement CreateContextPlaceHolderElement(string contentPlaceHolderId)
        {
            ServerControlElement serverControlElement = new ServerControlElement();
            serverControlElement.Name = STR_AspContentPlaceHolder;
            serverControlElement.AddAttribute("id", contentPlaceHolderId);
            serverControlElement.AddAttribute("runat", "server");
            return serverControlElement;
        }
        /// <summary>
        /// Build new content place holder code with a unique id for the file.
        /// </summary>
        public static string BuildContentPlaceHolder(SourceFile fileNode)
        {
            // A null file gives an empty string, while the string overload gives null for a null
            // or empty id, so callers can receive either value when nothing is built.
            if (fileNode == null)
            {
                return string.Empty;
            }
            // The default id is first made unique within the whole file, and the string overload
            // then renders it.
            return BuildContentPlaceHolder(GetUniqueContentPlaceHolderId(fileNode));
        }
        /// <summary>
        /// Build new content place holder code from Content Place Holder Id.
        /// </summary>
        public static string BuildContentPlaceHolder(string contentPlaceHolderId)
        {
            if (contentPlaceHolderId == null || contentPlaceHolderId.Length == 0)
            {
                return null;
            }

            ElementBuilder elementBuilder = ElementBuilderFactory.CreateElementBuilder(ParserLanguageID.Html);
            ServerControlElement serverControl = CreateContextPlaceHolderElement(contentPlaceHolderId);
            // A null parent adds the control as a top-level node, so GenerateCode renders just
            // this one element.
            elementBuilder.AddNode(null, serverControl);

            return elementBuilder.GenerateCode();
        }
        const string STR_NewCodeFile = "NewCodeFile";
        public static string GetUniqueCodeFileName(ProjectElement project)
        {
            // The base name "NewCodeFile" with the ".aspx" extension is passed to AspHelper, which
            // picks a name that is unique within the project.
            return AspHelper.GenerateUniqueBaseFileName(project, STR_NewCodeFile, ".aspx");
        }
        /// <summary>
        /// Builds code behind file name from design file name based on language.
        /// </summary>
        public static string GetMasterCodeBehindFileName(string codeFileName, string pageLngID)
        {
            string masterFileName = codeFileName;
            // GetSupportedFileExtensions returns a colon-separated list and only its first entry
            // is used; with no colon, Split returns the whole string.
            string supportedExt = CodeRush.Language.GetSupportedFileExtensions(pageLngID).Split(':')[0];
            // The extension is appended to the full name, extension included; with a first entry
            // of ".cs", "Site.master" would become "Site.master.cs".
            return String.Format("{0}{1}", masterFileName, supportedExt);
        }

        const string STR_NewContentPlaceHolderId = "NewContentPlaceHolderId";
        /// <summary>
        /// Generates unique ContentPlaceHolderId.
        /// </summary>
        public static string GetUniqueContentPlaceHolderId(LanguageElement scope)
        {
           string uniqueName = STR_NewContentPlaceHolderId;
           return AspHelper.GetUniqueTagId(scope, uniqueName);
        }
        
         
        const string STR_NewMasterPageFile = "NewMasterPageFile";
        /// <summary>
        /// Generates unique name for master file.
        /// </summary>
        public static string GetUniqueMasterPageFileName(ProjectElement project)
        {
           // Same scheme as GetUniqueCodeFileName, with the base name "NewMasterPageFile" and the
           // ".master" extension.
           return AspHelper.GenerateUniqueBaseFileName(project, STR_NewMasterPageFile, ".master");
        }

        /// <summary>
        /// Creates new design master page directive code element. 
        /// </summary>
        public static PageDirective CreateMasterDirective(string codeFileName, string pageLngID)
        {
            // Unlike the content page directive, CodeFile is added here as a plain attribute, and
            // its value comes from GetMasterCodeBehindFileName rather than from AspHelper.
            PageDirective htmlDirective = new MasterDirective();
            htmlDirective.Name = "Master";
            htmlDirective.AddAttribute("CodeFile", GetMasterCodeBehindFileName(codeFileName, pageLngID));
            htmlDirective.AddAttribute("Language", AspHelper.GetLanguageString(pageLngID));
            htmlDirective.AddAttribute("Inherits", AspHelper.GetClassName(Path.GetFileNameWithoutExtension(codeFileName)));
            return htmlDirective;
        }

        public static void LinkContentPlaceHolderName(ProjectElement project, string masterPath, string contentPath, string id)
        {
            // If any argument is null or empty, the method returns without doing anything.
            if (project == null || CodeRush.StrUtil.IsNullOrEmpty(masterPath) || CodeRush.StrUtil.IsNullOrEmpty(contentPath) || CodeRush.StrUtil.IsNullOrEmpty(id))
                return;            
            SourceFile masterFile = project.FindDiskFile(masterPath);
            SourceFile contentFile = project.FindDiskFile(contentPath);
            TextDocument masterDocument = masterFile.Document as TextDocument;
            TextDocument contentDocument = contentFile.Document as TextDocument;

            SourceRange masterRange = AspHelper.GetElementIdRange(masterFile, id);
            SourceRange contentRange = AspHelper.GetElementContentPlaceHolderIdRange(contentFile, id);
            // If the id is not found in either file, no link is created and nothing is selected.
            if (masterRange.IsEmpty || contentRange.IsEmpty)
                return;
            // The container holds one range in each file, so an edit to the placeholder id in one
            // document is mirrored in the other.
            IMultiDocumentLinkedIdentifierContainter linkContainer = CodeRush.LinkedIdentifiers.NewMultiDocumentContainer();
            linkContainer.Add(new FileSourceRange(masterFile, masterRange));
            linkContainer.Add(new FileSourceRange(contentFile, contentRange));
            // Both documents are invalidated so the new linked ranges are drawn in each of them.
            CodeRush.LinkedIdentifiers.Invalidate(masterDocument);
            CodeRush.LinkedIdentifiers.Invalidate(contentDocument);
            // The content-side id is selected only when the content file's document is a
            // TextDocument.
            if (contentDocument != null)
                contentDocument.SelectText(contentRange);
        }
    }
}
