/*
 * Provides a refactoring for ASP.NET markup that moves the selected tags, or the tag whose name
 * holds the caret, into a new .ascx user control with a code-behind file, and puts a tag for that
 * control and a Register directive in the page. The provider built in InitializeComponent raises
 * four events: language support, availability, preview and apply. Apply writes the control files
 * and changes the page. It copies event-handler methods named in the tags' attributes into the new
 * code-behind, marks references they still make to page members, and removes those handlers from
 * their files. Finally it links the control's name across files and remembers the page path,
 * folder and language in fields. When that linked rename is committed, the commit handler reads
 * those fields to update file references and rename both files.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Core;
using System.IO;
using EnvDTE;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using DevExpress.Refactor.Core.ASP;
using DevExpress.Refactor.Diagnostics;
using System.Text;
using System.Collections;
using TextDocument = DevExpress.CodeRush.Core.TextDocument;
using Constants = EnvDTE.Constants;

namespace Refactor_ExtractUserControl
{
	public partial class Refactor_ExtractUserControlPlugIn : StandardPlugIn
	{
		#region Constants
		/// <summary>
		/// Tag prefix written into the Register directive and into the inserted tag.
		/// GetTagRegisterDirective finds the directive by this value again, so the two must stay
		/// the same.
		/// </summary>
		private const string STR_Prefix = "user";
		private const string STR_TagPrefix = "TagPrefix";
		private const string STR_TagName = "TagName";
		private const string STR_Src = "Src";
		private const string STR_Control = "Control";
		private const string STR_False = "false";
		private const string STR_True = "true";
		private const string STR_Inherits = "Inherits";
		#endregion
		#region Fields
		/// <summary>
		/// Provider whose events drive the whole refactoring. Its DisplayName also names the undo
		/// actions opened in Apply and RenameFile.
		/// </summary>
		private DevExpress.Refactor.Core.RefactoringProvider rpExtractUserControl;
		private System.ComponentModel.IContainer components;
        /// <summary>
        /// Page path, control folder and page language of the latest extraction. They are set by
        /// AddUserControlMultiDocLinks and read only by ehContainterCommit, so a second extraction
        /// before the first rename is committed replaces them.
        /// </summary>
        private string _DocumentFullPath;
        private string _UserControlFileFolder;
        private string _PageLanguageID;
		#endregion
		#region Constructors and Destructors
		/// <summary>
		/// InitializeComponent must run first, because LoadUserInterfaceText writes to the provider
		/// it creates.
		/// </summary>
		public Refactor_ExtractUserControlPlugIn() 
		{
			InitializeComponent();
			LoadUserInterfaceText();
		}
		#endregion
		#region Methods
		#region Public
		/// <summary>
		/// Replaces the "$" placeholder texts set in InitializeComponent with the UI strings for
		/// this refactoring.
		/// </summary>
		public void LoadUserInterfaceText()
		{
			rpExtractUserControl.Description = DevExpress.Refactor.Core.UI.ExtractToUserControl.Description;
			rpExtractUserControl.DisplayName = DevExpress.Refactor.Core.UI.ExtractToUserControl.Name;
			rpExtractUserControl.ActionHintText = DevExpress.Refactor.Core.UI.ExtractToUserControl.Name;
		}
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion
		#region Protected
		/// <summary>
		/// Creates the provider and hooks its four events. AutoUndo is off; Apply and
		/// ExtractUserControl open their own multi-file compound undo actions instead.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.rpExtractUserControl = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpExtractUserControl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpExtractUserControl
			// 
			this.rpExtractUserControl.ActionHintText = "$";
			this.rpExtractUserControl.AutoActivate = true;
			this.rpExtractUserControl.AutoUndo = false;
			this.rpExtractUserControl.Description = "$Creates a UserControl for the selected block including content and dependent code" +
				".";
			this.rpExtractUserControl.ProviderName = "Extract UserControl";
			this.rpExtractUserControl.Register = true;
			this.rpExtractUserControl.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(rpExtractUserControl_CheckAvailability);
			this.rpExtractUserControl.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(rpExtractUserControl_PreparePreview);
			this.rpExtractUserControl.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(rpExtractUserControl_LanguageSupported);
			this.rpExtractUserControl.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(rpExtractUserControl_Apply);
			((System.ComponentModel.ISupportInitialize)(this.rpExtractUserControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion
		#region Private
		/// <summary>
		/// Walks from the file to its project element, then to the IDE project, and returns false
		/// as soon as any link is missing.
		/// </summary>
		private bool IsWebProject(SourceFile fileNode)
		{
			if (fileNode == null)
				return false;
			ProjectElement element = fileNode.Project as ProjectElement;
			if (element == null)
				return false;
			EnvDTE.Project project = CodeRush.Solution.FindEnvDTEProject(element.Name);
			if (project == null)
				return false;
			return DevExpress.CodeRush.VSCore.Manager.WebProject.IsWebProject(project);
		}
		/// <summary>
		/// Picks the directive attribute that names the code file: "CodeBehind" for versions before
		/// VS2005 or when the project is not a web project, otherwise "CodeFile". The same choice
		/// is used when reading the page, when writing the new control and when the rename is
		/// committed.
		/// </summary>
		private string GetCodeFileAttributeName(SourceFile fileNode)
		{
			if (CodeRush.VSSettings.VersionLessThan(VisualStudioVersion.VS2005) || (!IsWebProject(fileNode)))
				return "CodeBehind";
			else
				return "CodeFile";
		}
		/// <summary>
		/// Reads the code-file attribute from the Page directive, then from the Control directive.
		/// If both carry it, the Control value wins because it is read last. The value is resolved
		/// against the page through the project, and the result is null when no such file is known
		/// to the project.
		/// </summary>
		private SourceFile GetCodeBehindFile(SourceFile fileNode)
		{
			if (fileNode == null)
				return null;
			ProjectElement project = fileNode.Project as ProjectElement;
			if (project == null)
				return null;
			string filePath = String.Empty;
			string attrName = GetCodeFileAttributeName(fileNode);
			PageDirective pageDirective = AspHelper.GetPageDirective(fileNode);
			if (pageDirective != null)
			{
				HtmlAttribute attr = pageDirective.Attributes[attrName];
				if (attr != null)
					filePath = attr.Value;
			}
			ControlDirective controlDirective = AspHelper.GetControlDirective(fileNode);
			if (controlDirective != null)
			{
				HtmlAttribute attr = controlDirective.Attributes[attrName];
				if (attr != null)
					filePath = attr.Value;
			}
			// When neither directive has the attribute, filePath stays empty and the lookup is
			// made with the page's folder.
			string fullPath = project.GetFullPath(fileNode, filePath);
			SourceFile result = project.FindDiskFile(fullPath);
			if (result != null)
				return result;
			else
				return null;
		}
		/// <summary>
		/// Keeps only the trailing class name of a dotted Inherits value. For example, if the value
		/// "Shop.WebUserControl1" ends at offset 40 and the tag name has 15 characters, the range
		/// runs from offset 25 to 40. The start takes the line of the range's start, so the value
		/// must sit on one line.
		/// </summary>
		private SourceRange GetCodeBehindClassNameRange(string tagName, SourceRange range)
		{
			SourcePoint start = range.Start;
			SourcePoint end = range.End;
			return new SourceRange( start.Line, end.Offset - tagName.Length, end.Line, end.Offset );
		}
		/// <summary>
		/// The tag name and class name are later taken from this file name without its extension.
		/// </summary>
		private string GetUniqueWebUserControlFileName(ProjectElement project)
		{
			return AspHelper.GenerateUniqueBaseFileName(project, "WebUserControl", ".ascx");
		}
		/// <summary>
		/// With a selection, the nodes come from the selected markup. Without one, the list holds
		/// the element only when the caret lies inside its name, and is otherwise empty.
		/// </summary>
		private LanguageElementCollection GetExtractionNodes(TextDocument document, LanguageElement element)
		{
			TextViewSelection selection = document.ActiveView.Selection;
			if (selection.Exists)
			{
				return AspHelper.GetExtractionNodes(document.FileNode, selection, false);
			}
			else
			{
                // An empty list here makes CheckAvailability rely on the single-element test.
                LanguageElementCollection nodes = new LanguageElementCollection();
				if (element != null)
				{
					if (element.NameRange.Contains(selection.LogicalRange))
					{
						nodes.Add(element);
					}
				}
				return nodes;
			}
		}
		/// <summary>
		/// Returns null for null input and skips declarations that do not map to a language
		/// element.
		/// </summary>
		private LanguageElementCollection GetLanguageElements(IElementCollection declarations)
		{
			if (declarations == null)
				return null;
			LanguageElementCollection result = new LanguageElementCollection();
			int count = declarations.Count;
			for (int i = 0; i < count; i++)
			{
				LanguageElement element = declarations[i].ToLanguageElement();
				if (element != null)
				{
					result.Add(element);
				}
			}
			return result;
		}
		/// <summary>
		/// Returns the first Register directive whose TagPrefix and TagName both match with a
		/// case-sensitive comparison, or null if none does.
		/// </summary>
		private RegisterDirective GetTagRegisterDirective(SourceFile fileNode, string tagPrefix, string tagName)
		{
			if (fileNode == null)
				return null;
			foreach (RegisterDirective directive in AspHelper.GetRegisterDirectives(fileNode) )
			{
				if ((String.Compare(directive.TagPrefix, tagPrefix) == 0) && (String.Compare(directive.TagName, tagName) == 0))
				{
					return directive;
				}
			}
			return null;
		}
		/// <summary>
		/// Each node becomes a change that replaces its full range with empty text in the node's
		/// own file. That file can be the code-behind rather than the page. Nodes without a file
		/// are skipped.
		/// </summary>
		private void RemoveNodes(FileChangeCollection changes, LanguageElementCollection nodes)
		{
			if (changes == null || nodes == null)
				return;
			int count = nodes.Count;
			for (int i = 0; i < count; i++)
			{
				LanguageElement nodeToRemove = nodes[i];
				SourceFile fileNodeToRemove = nodeToRemove.FileNode;
				if (fileNodeToRemove != null)
				{
					FileChange change = new FileChange(fileNodeToRemove.FilePath, nodeToRemove.Range, String.Empty);
					changes.Add(change);
				}
			}
		}
		/// <summary>
		/// True when the element belongs to at least one of the given files; null entries in the
		/// array are passed on and yield false.
		/// </summary>
		private bool IsContainedInFile(SourceFile[] files, IElement element)
		{
			if (files == null || element == null)
				return false;
			int count = files.Length;
			for (int i = 0; i < count; i++)
			{
				if (IsContainedInFile(files[i], element))
					return true;
			}
			return false;
		}
		private bool IsContainedInFile(SourceFile fileNode, IElement declaration) 
		{ //	Return true if any of the associated files of the declaration are in the fileNode.
			if (fileNode == null || declaration == null)
				return false;
			// Both sides are mapped to their proxy before the reference comparison, so two
			// different objects for the same file still count as equal.
			SourceFile proxyFileForFileNode = fileNode.GetSourceFileProxy();
			ISourceFileCollection sourceFiles = declaration.Files;
			if (sourceFiles == null || sourceFiles.Count == 0)
				return false;
			int count = sourceFiles.Count;
			for (int i = 0; i < count; i++)
			{
				SourceFile file = sourceFiles[i] as SourceFile;
				if (file != null)
				{
					file = file.GetSourceFileProxy();
					if (file == proxyFileForFileNode)
						return true;
				}
			}
			return false;
		}
		/// <summary>
		/// The range passed in is the span of the extracted markup, so a declaration made inside it
		/// travels with the control and is not treated as external.
		/// </summary>
		private bool IsContaiedInRange(SourceRange range, IElement element)
		{ //	Return true if the range contains any range of the element.
			if (element == null)
				return false;
			ITextRangeCollection elementRanges = element.Ranges;
			if (elementRanges == null)
				return false;
			int count = elementRanges.Count;
			for (int i = 0; i < count; i++)
			{
				if (range.Contains(elementRanges[i]))
					return true;
			}
			return false;
		}
		/// <summary>
		/// A reference to one of the handlers being copied is not external, because its declaration
		/// moves into the new code-behind too.
		/// </summary>
		private bool IsContainedInNodes(LanguageElementCollection nodes, IElement element)
		{ //	Return true if any node is equal to the element.
			if (nodes == null || element == null)
				return false;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			int count = nodes.Count;
			for (int i = 0; i < count; i++)
			{
				LanguageElement node = nodes[i];
				if (SourceModelUtils.DeclarationsMatch(resolver, node, element, false))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Locals and parameters are declared inside the copied method itself, so references to
		/// them never need a comment.
		/// </summary>
		private bool IsLocalDeclaration(IElement element)
		{
			if (element == null)
				return false;
			IBaseVariable bv = element as IBaseVariable;
			if (bv == null)
				return false;
			return (bv.IsLocal || bv.IsParameter);
		}
		/// <summary>
		/// Collects handler methods for every tag in the list and for all their descendants. A
		/// handler named by several tags appears once.
		/// </summary>
		private LanguageElementCollection GetDependentEventNodes(NodeList tags)
		{
			if (tags == null)
				return null;
			LanguageElementCollection result = new LanguageElementCollection();
			int count = tags.Count;
			for (int i = 0; i < count; i++)
			{
				LanguageElement tag = tags[i] as LanguageElement;
				if (tag == null)
					continue;
				// The attributes of each tag are read recursively, and its child nodes are walked
				// as well. Each handler is added to the result only once.
				LanguageElementCollection dependentElements = GetDependentEventNodes(tag);
				if (dependentElements != null)
				{
					AddDistinct(result, dependentElements);
				}
				LanguageElementCollection childDependentElements = GetDependentEventNodes(tag.Nodes);
				if (childDependentElements != null)
				{
					AddDistinct(result, childDependentElements);
				}
			}
			return result;
		}
		/// <summary>
		/// Every HtmlAttribute under the tag is treated as a possible name. Its value is resolved
		/// as a declaration, and only methods are kept, so onclick="Save_Click" adds the Save_Click
		/// method while plain values such as "server" resolve to nothing useful. The result is then
		/// merged, without duplicates, with what GetVBHandleEvents returns for the tag.
		/// </summary>
		private LanguageElementCollection GetDependentEventNodes(LanguageElement tag)
		{
			if (tag == null)
				return null;
			LanguageElementCollection result = new LanguageElementCollection();
			foreach (HtmlAttribute attribute in new ElementEnumerable(tag, typeof(HtmlAttribute), true))
			{
				IElement element = CodeRush.Source.GetDeclaration( attribute, attribute.Value );
				if (ElementFilters.IsMethod(element))
				{
					LanguageElement le = element.ToLanguageElement();
					if (le != null && !result.Contains(le))
						result.Add(le);
				}
			}
			LanguageElementCollection vbElements = GetVBHandleEvents(tag);
			if (vbElements != null)
				AddDistinct(result, vbElements);
			return result;
		}
		/// <summary>
		/// Keeps the first occurrence of each element; source must not be null, which every caller
		/// checks.
		/// </summary>
		private void AddDistinct(LanguageElementCollection target, LanguageElementCollection source)
		{
			int count = source.Count;
			for (int i = 0; i < count; i++)
			{
				LanguageElement le = source[i];
				if (le != null && !target.Contains(le))
					target.Add(le);
			}
		}
		/// <summary>
		/// Joins the text of each handler, each followed by CRLF; handlers that produce no text are
		/// left out.
		/// </summary>
		private string GetDependentNodesCode(SourceFile[] excludedFiles, SourceRange excludedRange, LanguageElementCollection nodes, string pageLngID)
		{
			if (nodes == null || nodes.Count == 0)
				return String.Empty;
			StringBuilder result = new StringBuilder();
			int count = nodes.Count;
			for (int i = 0; i < count; i++)
			{
				LanguageElement node = nodes[i];
				string code = GetDependentNodeCode(excludedFiles, excludedRange, nodes, node, pageLngID);
				if (code != null && code.Length > 0)
				{
					result.AppendFormat("{0}\r\n", code);
				}
			}
			return result.ToString();
		}
		/// <summary>
		/// The handler's text is copied into a separate buffer, so the comments added to it never
		/// touch the source file.
		/// </summary>
		private string GetDependentNodeCode(SourceFile[] excludedFiles, SourceRange excludedRange, LanguageElementCollection nodes, LanguageElement node, string pageLngID)
		{
			if (node == null)
				return String.Empty;
			SourceFile nodeFileNode = node.FileNode;
			if (nodeFileNode == null)
				return String.Empty;
            SmartTextBuffer codeBuffer = new SmartTextBuffer(CodeRush.TextBuffers.Open(nodeFileNode.FilePath).GetText(node.Range));
			ArrayList references = GetExternTextRefs(codeBuffer, excludedFiles, excludedRange, nodes, node);
			AddCommentsToExternRefs(codeBuffer, references, pageLngID);
			return codeBuffer.Text;
		}
		/// <summary>
		/// Finds references inside the handler and turns their document ranges into ranges relative
		/// to the handler's start, so they address the copied buffer and not the file.
		/// </summary>
		private ArrayList GetExternTextRefs(SmartTextBuffer codeBuffer, SourceFile[] excludedFiles, SourceRange excludedRange, LanguageElementCollection nodes, LanguageElement node)
		{
			ArrayList result = new ArrayList();
			ReferenceFilter filter = new ReferenceFilter(node.Range);
			foreach (LanguageElement le in new ElementEnumerable(node, filter, true) )
			{
				if (IsExternRef(excludedFiles, excludedRange, nodes, le))
				{
					SourceRange range = le.Range;
					range = range.ExtractFromDocument(node.Range.Start);
					TextReference reference = codeBuffer.CreateReference(range);
					result.Add(reference);
				}
			}
			return result;
		}
		/// <summary>
		/// A reference is external only if every test passes in order. It must resolve to a member
		/// and not to a local or parameter. That member must be declared outside the extracted
		/// markup but in the page or its code-behind. It must also not be one of the handlers being
		/// copied. A field of the page used by a copied handler passes every test, so it gets a
		/// comment.
		/// </summary>
		private bool IsExternRef(SourceFile[] externFiles, SourceRange selectionRange, LanguageElementCollection nodes, LanguageElement le)
		{
			if (externFiles == null || le == null)
				return false;
			IElement declr = CodeRush.Source.GetDeclaration(le);
			if (ElementFilters.IsMember(declr) == false)
				return false;
			if (IsLocalDeclaration(declr))
				return false;
			if (IsContaiedInRange(selectionRange, declr))
				return false;
			if (IsContainedInFile(externFiles, declr) == false)
				return false;
			if (IsContainedInNodes(nodes, declr))
				return false;
			return true;
		}
		/// <summary>
		/// Adds one comment per distinct referenced name, in the page language's comment syntax, on
		/// a new line inserted at the line of that name's first reference.
		/// </summary>
		private void AddCommentsToExternRefs(SmartTextBuffer codeBuffer, ArrayList references, string pageLngID)
		{
			Hashtable hashedReferences = new Hashtable();
			foreach (TextReference reference in references)
			{
				string name = reference.Text;
				if (!hashedReferences.ContainsKey(name))
				{
					hashedReferences.Add(name, name);
					string comment = String.Format("REFACTOR: Reference to {0} needs resolution.", name);
					comment = CodeRush.Language.GetComment( comment, pageLngID );
					int line = reference.Range.Start.Line;
					codeBuffer.InsertLine(line, comment);
				}
			}
		}
		/// <summary>
		/// Sets AutoEventWireUp to "true" for VS2005 and later, otherwise "false".
		/// </summary>
		private string GetAutoEventWireUp()
		{
			if (CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
				return STR_True;
			else
				return STR_False;
		}
		/// <summary>
		/// Builds a tag named with the "user" prefix and the tag name, with the given id and
		/// runat="server".
		/// </summary>
		private ServerControlElement BuildUserControlTag(SourceFile fileNode, string tagName, string id)
		{
			string tag = STR_Prefix + ":" + tagName;
			ServerControlElement result = new ServerControlElement();
			result.Name = tag;
			result.AddAttribute("id", id);
			result.AddAttribute("runat", "server");
			return result;
		}
		private string BuildUserControlTagCode(SourceFile fileNode, string tagName, string id)
		{
			ServerControlElement element = BuildUserControlTag(fileNode, tagName, id);
			return AspHelper.GenerateAspElement(element);
		}
		/// <summary>
		/// The control's markup starts with a Control directive that sets Language, AutoEventWireUp
		/// and the code-file attribute pointing at the new code-behind. Copies of the page's
		/// Register directives follow, then the extracted markup.
		/// </summary>
		private string BuildUserControlMarkupCode(SourceFile fileNode, string selection, string tagName, string codeFile, string pageLanguage)
		{
			string codeFileName = GetCodeFileAttributeName(fileNode);
			ElementBuilder builder = ElementBuilderFactory.CreateElementBuilder(ParserLanguageID.ASP);
			AspDirective directive = new AspDirective();
			directive.Name = STR_Control;
			string asLanguageForPage = AspHelper.GetLanguageString(pageLanguage);
			directive.AddAttribute("Language", asLanguageForPage);
			directive.AddAttribute("AutoEventWireUp", GetAutoEventWireUp());
			directive.AddAttribute(codeFileName, codeFile);
			ProjectElement project = fileNode.Project as ProjectElement;
			string defaultNamespace = String.Empty;
            // The project's DefaultNamespace is used, falling back to RootNamespace when it is
            // empty. With DefaultNamespace empty, RootNamespace "Shop" and tag "WebUserControl1",
            // Inherits becomes "Shop.WebUserControl1".
            if (project != null && project.SupportsRootNamespace)
            {
                defaultNamespace = project.DefaultNamespace;
                if (defaultNamespace == null || defaultNamespace.Length == 0)
                    defaultNamespace = project.RootNamespace;
            }
            string full = tagName;
            if (defaultNamespace != null && defaultNamespace.Length > 0)
            {
                full = defaultNamespace + "." + full;
            }
            // AddContentFileMultiDocLinks links only the last tagName.Length characters of this
            // value, so the class name must stay at its end.
            directive.AddAttribute(STR_Inherits, full);
			builder.AddNode(null, directive);
			BuildRegisterDirectives(builder, fileNode);
			builder.AddSnippetCodeElement(null, selection);
			return builder.GenerateCode();			
		}
		/// <summary>
		/// The page's Register directives are repeated in the control so that controls used inside
		/// the extracted markup still resolve there; clones are added so the page keeps its own.
		/// </summary>
		private void BuildRegisterDirectives(ElementBuilder builder, SourceFile fileNode)
		{
			if (builder == null || fileNode == null)
				return;
			ArrayList directives = AspHelper.GetRegisterDirectives(fileNode);
			int count = directives.Count;
			for (int i = 0; i < count; i++)
			{
				AspDirective prevDirective = directives[i] as AspDirective;
				if (prevDirective != null)
				{
					AspDirective newDirective = prevDirective.Clone() as AspDirective;
					builder.AddNode(null, newDirective);
				}
			}
		}
		/// <summary>
		/// Src is rooted at "~/" and includes the page's folder relative to the project, because
		/// the control is written next to the page.
		/// </summary>
		private string BuildRegisterTagCode(SourceFile fileNode, string tagName, string fileName, string pageLngID)
		{
			string newFileName = AspHelper.GetContentFileName(fileName, pageLngID, ".ascx");
			// The control is created in the page's folder, so Src names that folder.
			string projectFolder = ((ProjectElement)fileNode.Project).GetFullPath("~/").TrimEnd('\\', '/');
			string pageFolder = Path.GetDirectoryName(fileNode.FilePath);
			// For example, with project folder C:\Site, page C:\Site\Admin\Page.aspx and content
			// name WebUserControl1.ascx, the name becomes "Admin/WebUserControl1.ascx" and Src
			// becomes "~/Admin/WebUserControl1.ascx". A page at the project root leaves the name
			// unchanged.
			if (pageFolder.StartsWith(projectFolder + Path.DirectorySeparatorChar))
				newFileName = pageFolder.Substring(projectFolder.Length + 1).Replace('\\', '/') + "/" + newFileName;
			RegisterDirective directive = new RegisterDirective();
			directive.AddAttribute(STR_TagPrefix, STR_Prefix);
			directive.AddAttribute(STR_TagName, tagName);
			directive.AddAttribute(STR_Src, String.Format("{0}{1}", "~/", newFileName));
			return AspHelper.GenerateAspElement(directive);
		}
		/// <summary>
		/// Writes the control's two files, then adds them to the project. It returns before writing
		/// anything when there is nothing to extract or the markup comes out empty.
		/// </summary>
		private void ExtractUserControl(TextDocument document, LanguageElementCollection nodes, LanguageElementCollection eventNodes, string folder, string tagName, string fileName)
		{
			if (document == null || nodes == null || nodes.Count == 0)
				return;
			DevExpress.CodeRush.Core.Project project = document.Project;
			if (project == null)
				return;
			SourceFile documentFileNode = document.FileNode as SourceFile;
			string pageLanguage = AspHelper.GetAspPageLanguageID(documentFileNode.AspPageLanguage);
			string codeFileName = AspHelper.GetCodeBehindFileName(fileName, pageLanguage, ".ascx");
			string contentFileName = AspHelper.GetContentFileName(fileName, pageLanguage, ".ascx");
			string selection = AspHelper.GetNodesCode(document, nodes);
			string markupContent = BuildUserControlMarkupCode(documentFileNode, selection, tagName, codeFileName, pageLanguage);
			if (markupContent == null || markupContent.Length == 0)
				return;
			// The page's own code-behind, with the page itself, defines what counts as external in
			// the copied handlers; it can be null, and then only the page is checked.
			SourceFile userControlCodeBehindFile = GetCodeBehindFile(documentFileNode);
			// The span of all extracted nodes marks declarations that move with the markup.
			SourceRange parentRange = nodes.GetRange();
			string depCode = GetDependentNodesCode(new SourceFile[] { documentFileNode, userControlCodeBehindFile }, parentRange, eventNodes, pageLanguage);
			string codeBehindCode = AspHelper.BuildCodeBehindCode(pageLanguage, depCode, fileName, "System.Web.UI.UserControl");
			string contentFilePath = Path.Combine(folder, contentFileName);
			string codeBehindFilePath = Path.Combine(folder, codeFileName);
			AspHelper.CreateFile(contentFilePath, markupContent, true, Encoding.UTF8);
			AspHelper.CreateFile(codeBehindFilePath, codeBehindCode, true, Encoding.UTF8);
			AspHelper.AddFileToProject(project, contentFilePath);
			AspHelper.AddFileToProject(project, codeBehindFilePath);
			// Runs last, because the new .ascx must already be in the project for Solution
			// Explorer to show it.
			CreateDesignerFileForWebApplication(contentFilePath);
		}
		/// <summary>
		/// Selects the new .ascx in Solution Explorer and runs the Convert to Web Application
		/// command when it is available. Any exception is logged and swallowed, so the extraction
		/// still completes when this step fails.
		/// </summary>
		private void CreateDesignerFileForWebApplication( string contentFilePath )
		{
			try
			{
				if ( ! SelectProjectItem( contentFilePath ) )
					return;
				Command cmd = CodeRush.Command.Get( "ClassViewContextMenus.ClassViewProject.ConverttoWebApplication" );
				if ( cmd != null && cmd.IsAvailable )
				{
					CodeRush.Command.Execute( "ClassViewContextMenus.ClassViewProject.ConverttoWebApplication" );
				}
			}
			catch ( Exception ex )
			{
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// Activates the Solution Explorer window before searching, then selects the item whose
		/// file path matches; false when the window or item is not found.
		/// </summary>
		private bool SelectProjectItem(string projectItemName)
		{
			if (String.IsNullOrEmpty(projectItemName))
				return false;
			Window window = CodeRush.ApplicationObject.Windows.Item(Constants.vsext_wk_SProjectWindow);
			if (window == null)
				return false;
			window.Activate();
			UIHierarchyItem projectItem = FindSolutionExplorerItem(projectItemName);
			if (projectItem == null)
				return false;
			projectItem.Select(vsUISelectionType.vsUISelectionTypeSelect);
			return true;
		}
		private UIHierarchyItem FindSolutionExplorerItem(string fileName)
		{
			// Hierarchy collections are 1-based, so item 1 is the solution's root node.
			UIHierarchy uiHierarchy = CodeRush.ApplicationObject.Windows.Item(Constants.vsext_wk_SProjectWindow).Object as UIHierarchy;
			if (uiHierarchy != null && uiHierarchy.UIHierarchyItems.Count > 0)
			{
				return FindSolutionExplorerItem(fileName, uiHierarchy.UIHierarchyItems.Item(1));	// Root node
			}
			return null;
		}
		/// <summary>
		/// Searches depth-first. It compares each file name of every project item with the given
		/// full path, case-sensitively, and returns the first match.
		/// </summary>
		private UIHierarchyItem FindSolutionExplorerItem(string fileName, UIHierarchyItem item)
		{
			if (item.UIHierarchyItems.Count > 0)
			{
				for (int index = 1; index <= item.UIHierarchyItems.Count; ++index)
				{
					UIHierarchyItem child = item.UIHierarchyItems.Item(index);
					ProjectItem projectItem = child.Object as ProjectItem;
					if (projectItem != null)
					{
						for (short fileIndex = 1; fileIndex <= projectItem.FileCount; ++fileIndex)
						{
							if (String.Compare(projectItem.get_FileNames(fileIndex), fileName, false) == 0)
							{
								return child;
							}
						}
					}
					UIHierarchyItem found = FindSolutionExplorerItem(fileName, child);
					if (found != null)
					{
						return found;
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Names the control from a unique file name and takes a tag id that is unique in the page.
		/// It places the files in the page's folder, then creates the control files before changing
		/// the page. Everything runs inside a compound undo action that is closed in finally, even
		/// when a step throws.
		/// </summary>
		private void ExtractUserControl(TextDocument document, XmlNode element, LanguageElementCollection extractionNodes)			
		{
			TextViewSelection selection = document.ActiveView.Selection;
			SourceFile fileNode = element.FileNode;
			ProjectElement project = fileNode.Project as ProjectElement;
			string userControlFileName = GetUniqueWebUserControlFileName(project);
			string tagName = Path.GetFileNameWithoutExtension(userControlFileName);
			string tagId = AspHelper.GetUniqueTagId(fileNode, tagName);
			string folder = Path.GetDirectoryName(document.FullName);
			ICompoundAction undoAction = CodeRush.TextBuffers.NewMultiFileCompoundAction( "Extract to UserControl", true );
			try
			{
                // Handlers must be collected before the page changes, while the extracted tags are
                // still in the parsed tree.
                LanguageElementCollection eventNodes = GetDependentEventNodes(extractionNodes);
				ExtractUserControl(document, extractionNodes, eventNodes, folder, tagName, userControlFileName);
				#region Markup file changes
				string tagString = BuildUserControlTagCode(fileNode, tagName, tagId);
				tagString = CodeRush.StrUtil.RemoveLastLineTerminator(tagString);
				string pageLanguage = AspHelper.GetAspPageLanguageID(fileNode.AspPageLanguage);
				string directiveString = BuildRegisterTagCode(fileNode, tagName, userControlFileName, pageLanguage);
				SourcePoint directiveInsertionPoint = AspHelper.GetRegisterDirectiveInsertionPoint(fileNode);
				FileChangeCollection markupChanges = new FileChangeCollection();
				FileChange change = null;
				// With a selection the selected text is replaced; otherwise the whole element is
				// replaced, matching the single node GetExtractionNodes returned.
				if (selection.Exists)
				{
					change = new FileChange(document.FullName, selection.LogicalRange, tagString);
					markupChanges.Add(change);
				}
				else
				{
					change = new FileChange(document.FullName, element.Range, tagString);
					markupChanges.Add(change);
				}
				// The Register directive is inserted as a zero-length change at the insertion
				// point.
				change = new FileChange(document.FullName, new SourceRange( directiveInsertionPoint, directiveInsertionPoint ), directiveString);
				markupChanges.Add(change);
				// The copied handlers are removed from their original files in the same batch of
				// changes.
				RemoveNodes(markupChanges, eventNodes);
				CodeRush.File.ApplyChanges(markupChanges, true, false);
				// A reparse is needed so AddUserControlMultiDocLinks can find the new tag by id
				// and the new Register directive in the tree.
				CodeRush.Source.ParseIfTextChanged();
				#endregion Markup file changes
				AddUserControlMultiDocLinks(document, userControlFileName, tagName, tagId, pageLanguage);
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
			}
            finally
            {
                undoAction.Close();
            }
		}
		/// <summary>
		/// Selects the new tag's name and links all places that spell the control's name, so typing
		/// a new name edits them together. On commit, ehContainterCommit renames the files.
		/// </summary>
		private void AddUserControlMultiDocLinks(TextDocument document, string fileName, string tagName, string id, string pageLngID)
		{
			if (document == null)
				return;
			if (fileName == null || fileName.Length == 0)
				return;
			#region Variables Description
			/*
			 * folder - The folder where the user control was placed.
			 * fileName - The full name of the user control file.
			 * tagName - The name of the user control tag.
			 * tagClass - The name of the Class that represents the tag in the .ascx.cs file. 
			 * id - The id of the user control tag.
			 * pageLngID - A string that represents the page language.
			 * codeFileName - The file name used in the code behind file for the user control.
			 * contentFileName - The file name used in the content file for the user control.
			 * projectNode - A specialized ProjectElement that contains information about the current CodeRush project being refactored.
			 * codeBehindFile - A specialized SourceFile that contains information about the Code-Behind file for the user control.
			 * contentFile - A specialized SourceFile that contains information about the content file for the user control.
			 * tag - A specialized ServerControlElement that contains information about the content file's tag for the user control.
			 * ranges - A collection of linked ranges of the user control name: the open and close tag names in the markup file, the TagName of the register directive, the class name in the code-behind file, and the inherited class in the content file.  
			 * fileSourceContainer - A multi-document linked identifier container that keeps the ranges in step and handles the rename on commit. 
			 * */
			#endregion Variables Description
			string folder = Path.GetDirectoryName(document.FullName);
			// These values outlive this call and are what the commit handler uses to rebuild the
			// old and new file paths.
			this._DocumentFullPath = document.FullName;
			this._UserControlFileFolder = folder;
			this._PageLanguageID = pageLngID;
			string tagClass = tagName;
			string codeFileName = AspHelper.GetCodeBehindFileName(fileName, pageLngID, ".ascx");
			string contentFileName = AspHelper.GetContentFileName(fileName, pageLngID, ".ascx");
			ProjectElement projectNode = document.ProjectElement;
			SourceFile fileNode = document.FileNode as SourceFile;
			if (projectNode == null || fileNode == null)
				return;
			string codeBehindFilePath = Path.Combine(folder, codeFileName);
			SourceFile codeBehindFile = projectNode.FindDiskFile(codeBehindFilePath);
			string contentFilePath = Path.Combine(folder, contentFileName);
			SourceFile contentFile = projectNode.FindDiskFile(contentFilePath);
			// The tag is found by the unique id given to it; if it is missing, no tag-name ranges
			// are linked and nothing is selected.
			ServerControlElement tag = AspHelper.FindByID(fileNode, id) as ServerControlElement;
			if (tag != null)
				document.SelectText(tag.TagNameRange);
			FileSourceRangeCollection ranges = new FileSourceRangeCollection();
			AddUserControlTagNameMultiDocLinks(ranges, fileNode, tag);
			AddRegisterDirectiveTagNameMultiDocLinks(ranges, fileNode, tagName);
			AddCodeBehindFileMultiDocLinks(ranges, codeBehindFile, tagName, tagClass);
			AddContentFileMultiDocLinks(ranges, contentFile, tagName);
			// The container keeps the linked ranges in step while the user types, and raises
			// ContainterCommit with the old and new text.
			IMultiDocumentLinkedIdentifierContainter fileSourceContainer = CodeRush.LinkedIdentifiers.NewMultiDocumentContainer();
			fileSourceContainer.ContainterCommit += new MultiDocumentLidContainerCommittedEventHandler(ehContainterCommit);
			fileSourceContainer.AddRange(ranges);
		}
		/// <summary>
		/// Links both the opening and the closing tag name.
		/// </summary>
		private void AddUserControlTagNameMultiDocLinks(FileSourceRangeCollection ranges, SourceFile fileNode, ServerControlElement userControlTag)
		{
			if (ranges == null || fileNode == null || userControlTag == null)
				return;
			#region User control refactoring
			FileSourceRange range = new FileSourceRange( fileNode, userControlTag.TagNameRange );
			ranges.Add( range );
			range = new FileSourceRange(fileNode, userControlTag.CloseTagNameRange);
			ranges.Add( range );
			#endregion
		}
		/// <summary>
		/// Links the value of the TagName attribute of the directive that uses the "user" prefix
		/// and this tag name.
		/// </summary>
		private void AddRegisterDirectiveTagNameMultiDocLinks(FileSourceRangeCollection ranges, SourceFile fileNode, string tagName)
		{
			if (ranges == null || fileNode == null)
				return;
			#region Register directive refactoring
			RegisterDirective directive = GetTagRegisterDirective(fileNode, STR_Prefix, tagName);
			if (directive != null)
			{
				HtmlAttribute attr = directive.Attributes[STR_TagName];
				FileSourceRange range = new FileSourceRange(fileNode, attr.ValueRange);
				ranges.Add(range);
			}
			#endregion
		}
		/// <summary>
		/// Links the name of the class in the code-behind whose name equals className; here
		/// className is the tag name.
		/// </summary>
		private void AddCodeBehindFileMultiDocLinks(FileSourceRangeCollection ranges, SourceFile codeBehindFile, string tagName, string className)
		{
			if (codeBehindFile == null)
				return;
			#region Code-beind file refactoring
			Class tagClass = codeBehindFile.FindChildByName( className ) as Class;
			if (tagClass != null)
			{
				SourceRange range = tagClass.NameRange;
				FileSourceRange fsRange = new FileSourceRange(codeBehindFile, range);
				ranges.Add(fsRange);
			}
			#endregion
		}
		/// <summary>
		/// Links only the class name at the end of the Inherits value, leaving any namespace prefix
		/// alone.
		/// </summary>
		private void AddContentFileMultiDocLinks(FileSourceRangeCollection ranges, SourceFile contentFile, string tagName)
		{
			if (contentFile == null)
				return;
			#region Content file refactoring
			ControlDirective directive = AspHelper.GetControlDirective(contentFile);
			SourceRange fullClassNameRange = (directive.Attributes[STR_Inherits] as XmlAttribute).ValueRange;
			SourceRange classNameRange = GetCodeBehindClassNameRange(tagName, fullClassNameRange);
			FileSourceRange fsRange = new FileSourceRange(contentFile, classNameRange);
			ranges.Add(fsRange);
			#endregion
		}
		/// <summary>
		/// Renames the file in the project and pushes an undo unit for it, inside its own compound
		/// action that closes even if the rename throws.
		/// </summary>
		private void RenameFile(string projectName, string sourceFullPath, string newFileName)
		{
			RenamedFileInProjectUndoUnit undoUnit = null;
			ICompoundAction undoAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpExtractUserControl.DisplayName, true);
			try
			{
				CodeRush.Solution.RenameFileInProject(projectName, sourceFullPath, newFileName);
				undoUnit = new RenamedFileInProjectUndoUnit(projectName, sourceFullPath, newFileName);
				CodeRush.UndoStack.Add(undoUnit);
			}
			finally
			{
				undoAction.Close();
			}
		}
		/// <summary>
		/// Global application files (.asax, any case) are never offered this refactoring.
		/// </summary>
		private bool IsAsaxDocument(TextDocument document)
		{
			const int CompareResultEqual = 0;
			if (String.Compare(Path.GetExtension(document.Name), ".asax", true) == CompareResultEqual)
				return true;
			else
				return false;
		}
		/// <summary>
		/// Only XML nodes qualify, and .asax documents are excluded. Without a selection, or when
		/// it yields no nodes, the caret must be in the element's name and the element must be
		/// extractable. With a selection, the selection must cover every node and all of them must
		/// be extractable.
		/// </summary>
		private RefactoringAvailability CheckAvailability(LanguageElement element, TextDocument document, LanguageElementCollection nodes)
		{
            if (!(element is XmlNode))
                return RefactoringAvailability.NotAvailable;
			if (nodes == null)
				return RefactoringAvailability.NotAvailable;
			int count = nodes.Count;
			TextViewSelection selection = document.ActiveView.Selection;
			if (IsAsaxDocument(document))
				return RefactoringAvailability.NotAvailable;
			if (!selection.Exists || (count <= 0) )
			{
                if (!element.NameRange.Contains(selection.LogicalRange))
                    return RefactoringAvailability.NotAvailable;
                else if (!AspHelper.CanExtractAspNode(element))
                    return RefactoringAvailability.NotAvailable;
				return RefactoringAvailability.Available;
			}
            else
			{
				if (nodes == null || nodes.Count == 0)
					return RefactoringAvailability.NotAvailable;
				SourceRange selectionRange = selection.LogicalRange;
				if (!AspHelper.RangeContainsAllNodes(nodes, selectionRange))
					return RefactoringAvailability.NotAvailable;
				else if (!AspHelper.CanExtractAspNodes(nodes))
					return RefactoringAvailability.NotAvailable;
				return RefactoringAvailability.Available;
			}
		}
		/// <summary>
		/// The compound action opened here encloses the one ExtractUserControl opens, and
		/// exceptions are logged, not rethrown.
		/// </summary>
		private void Apply(ApplyRefactoringEventArgs ea)
		{
			TextDocument document = ea.TextDocument;
			XmlNode element = ea.Element as XmlNode;
			LanguageElementCollection extractionNodes = GetExtractionNodes(document, ea.Element);
			ICompoundAction undoAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpExtractUserControl.DisplayName, true);
			try
			{
				ExtractUserControl(document, element, extractionNodes);
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
			}
            finally
            {
                undoAction.Close();
            }
		}
		/// <summary>
		/// Uses the same naming steps as the extraction, so the preview shows the names Apply will
		/// produce. The tag appears at the selection start and the directive at its insertion
		/// point, and any exception is logged.
		/// </summary>
		private void PreparePreview(PrepareContentPreviewEventArgs ea)
		{
			try
			{
				TextViewSelection selection = ea.TextDocument.ActiveView.Selection;
				SourceFile fileNode = ea.Element.FileNode;
				ProjectElement project = fileNode.Project as ProjectElement;
				string fileName = GetUniqueWebUserControlFileName(project);
				string tagName = Path.GetFileNameWithoutExtension(fileName);
				string tagId = AspHelper.GetUniqueTagId(fileNode, tagName);
				PrepareUserControlTagPreview(ea, fileNode, selection.LogicalRange.Start, tagName, tagId);
				PrepareRegisterDirectivePreview(ea, fileNode, fileName, tagName);
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
			}
		}
		private void PrepareUserControlTagPreview(PrepareContentPreviewEventArgs ea, SourceFile fileNode, SourcePoint start, string tagName, string id)
		{
			string tagString = BuildUserControlTagCode(fileNode, tagName, id);
			tagString = DevExpress.CodeRush.Core.CodeRush.StrUtil.RemoveLastLineTerminator(tagString);
			ea.AddCodePreview(start, tagString);
		}
		/// <summary>
		/// The trailing line terminator is dropped so the preview text does not end with an empty
		/// line.
		/// </summary>
		private void PrepareRegisterDirectivePreview(PrepareContentPreviewEventArgs ea, SourceFile fileNode, string fileName, string tagName)
		{
			string pageLanguage = AspHelper.GetAspPageLanguageID(fileNode.AspPageLanguage);
			string directiveString = BuildRegisterTagCode(fileNode, tagName, fileName, pageLanguage);
			if (DevExpress.CodeRush.Core.CodeRush.StrUtil.EndsWithLineTerminator(directiveString))
			{
				directiveString = DevExpress.CodeRush.Core.CodeRush.StrUtil.RemoveLastLineTerminator(directiveString);
			}
			SourcePoint directiveInsertionPoint = AspHelper.GetRegisterDirectiveInsertionPoint(fileNode);
			ea.AddCodePreview(directiveInsertionPoint, directiveString);
		}
		/// <summary>
		/// Only documents with the language ID "HTML" or "HTML/XML" are handled.
		/// </summary>
		private void rpExtractUserControl_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			ea.Handled = (ea.LanguageID == "HTML") || (ea.LanguageID == "HTML/XML");
		}
		/// <summary>
		/// Each early return leaves Availability unset. Files flagged as Razor, files with no
		/// project element and files in the miscellaneous project are all left out.
		/// </summary>
		private void rpExtractUserControl_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			TextDocument document = ea.TextDocument;
			if (document == null)
				return;
			LanguageElement element = ea.Element;
			if (element == null)
				return;
			SourceFile fileNode = element.FileNode;
			if (fileNode == null)
				return;
            if (SourceModelUtils.IsRazorFile(fileNode))
                return;
			ProjectElement project = fileNode.Project as ProjectElement;
			if (project == null || project.IsMiscProject)
				return;
			LanguageElementCollection nodes = GetExtractionNodes(document, ea.Element);
			ea.Availability = CheckAvailability(ea.Element, document, nodes);
		}
		private void rpExtractUserControl_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			this.Apply( ea );
		}
		private void rpExtractUserControl_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			this.PreparePreview( ea );
		}
        /// <summary>
        /// OldText and NewText are the control's old and new names. The old file paths are rebuilt
        /// from the saved folder and page language. The directive is looked up by the new name
        /// because the linked edit has already renamed its TagName. Src and the control's code-file
        /// attribute are changed first, then both files are renamed. Any exception is logged.
        /// </summary>
        private void ehContainterCommit(MultiDocumentLidContainerCommittedEventArgs ea)
        {
            string folder = this._UserControlFileFolder;
            try
            {
                ProjectElement project = CodeRush.Source.ActiveProject;
                string oldName = ea.OldText;
                string oldCodeFileName = AspHelper.GetCodeBehindFileName(oldName, this._PageLanguageID, ".ascx");
                string oldContentFileName = AspHelper.GetContentFileName(oldName, this._PageLanguageID, ".ascx");
                string oldCodeFilePath = Path.Combine(folder, oldCodeFileName);
                string oldContentFilePath = Path.Combine(folder, oldContentFileName);
                string newName = ea.NewText;
                string newCodeFileName = AspHelper.GetCodeBehindFileName(newName, this._PageLanguageID, ".ascx");
                string newContentFileName = AspHelper.GetContentFileName(newName, this._PageLanguageID, ".ascx");
                FileChange change = null;
                FileChangeCollection markupChanges = new FileChangeCollection();
                SourceFile documentFileNode = project.FindDiskFile(this._DocumentFullPath);
                // If the directive is not found, Src is left unchanged.
                RegisterDirective directive = this.GetTagRegisterDirective(documentFileNode, STR_Prefix, newName);
                if (directive != null)
                {
                    HtmlAttribute srcAttr = directive.Attributes[STR_Src];
                    change = new FileChange(this._DocumentFullPath, srcAttr.ValueRange, newContentFileName);
                    markupChanges.Add(change);
                }
                // The content file still has its old name at this point, because the renames
                // happen after the text changes are applied.
                SourceFile contentFile = project.FindDiskFile(oldContentFilePath);
                ControlDirective controlDirective = AspHelper.GetControlDirective(contentFile);
                if (controlDirective != null)
                {
                    string attrName = this.GetCodeFileAttributeName(documentFileNode);
                    HtmlAttribute codeFileAttr = controlDirective.Attributes[attrName];
                    change = new FileChange(oldContentFilePath, codeFileAttr.ValueRange, newCodeFileName);
                    markupChanges.Add(change);
                }
                CodeRush.File.ApplyChanges(markupChanges);
                // The files are renamed only after the text changes are applied.
                this.RenameFile(project.Name, oldCodeFilePath, newCodeFileName);
                this.RenameFile(project.Name, oldContentFilePath, newContentFileName);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }
		#endregion
		#endregion
	}
}
