/*
 * Offers a CodeRush refactoring for ASP.NET markup that wraps the selected sibling elements, or
 * the active element, in an asp:UpdatePanel whose ContentTemplate holds clones of them.
 * CheckAvailability decides whether the refactoring applies and stores the range to strike
 * through, which PreparePreview later reads when it shows the generated markup, so availability
 * must be checked before a preview is prepared. Apply first adds any missing Ajax control
 * registration and ScriptResource.axd handler to web.config, then inserts a ScriptManager if the
 * page has none, replaces the wrapped range with the panel, and selects the new panel's id.
 * TagPrefix, TagName and ConfigureEmbeddedControl are virtual, so a subclass can emit a different
 * wrapper through the same path.
 */
namespace Refactor_AspEmbed
{
	using System;
	using System.ComponentModel;
	using System.Text;
	using System.Xml;
	using System.IO;

	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.PlugInCore;
	using DevExpress.Refactor.Core;
	using DevExpress.Refactor.Core.ASP;
	using DevExpress.CodeRush.Core.Replacement;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.CodeRush.UserControls;
	using DevExpress.ZenmeRix.TextBuffers;

	using XmlWriter = System.Xml.XmlWriter;
	using XmlNode = System.Xml.XmlNode;
	using XmlAttribute = System.Xml.XmlAttribute;
	using XmlDocument = System.Xml.XmlDocument;
	using XmlNodeType = System.Xml.XmlNodeType;


	using static DevExpress.Refactor.Core.UI;
	using DevExpress.CodeRush.Common;

	/// <summary>
	/// Summary description for Refactor_SurroundWithUpdatePanelPlugIn.
	/// </summary>
	public class Refactor_SurroundWithUpdatePanelPlugIn : DevExpress.CodeRush.PlugInCore.StandardPlugIn
	{
		/// <summary>
		/// Both assembly names are matched as substrings of Register directive assemblies and
		/// looked up as web.config assembly definitions; in web.config the first is tried before
		/// the second.
		/// </summary>
		private const string STR_MSAjaxAssemblyShortName = "Microsoft.Web.Extensions";
		private const string STR_AjaxAssemblyShortName = "System.Web.Extensions";
		private const string STR_UpdatePanel   = "UpdatePanel";
		/// <summary>
		/// Full tag name written for an inserted ScriptManager, whose id is always
		/// STR_ScriptManagerId.
		/// </summary>
		private const string STR_AspScriptManager = "asp:ScriptManager";
    private const string STR_ScriptManagerId = "ScriptManager1";
    private const string STR_TagPrefix = "asp";
    /// <summary>
    /// Generated preview longer than this many lines is replaced by a placeholder comment wrapped
    /// in the panel.
    /// </summary>
    private const int MAX_PREVIEW_LINES = 10;
		private DevExpress.CodeRush.Core.CodeProvider embedUpdatePanelRefactoringProvider;
		private System.ComponentModel.IContainer components;

    protected virtual string TagPrefix { get { return STR_TagPrefix; } }
    protected virtual string TagName { get { return STR_UpdatePanel; } }

		/// <summary>
		/// These defaults are overwritten in the constructor with text from
		/// SurroundWithUpdatePanel; CheckAvailability shows the first when a selection exists and
		/// the second otherwise.
		/// </summary>
		private string DescriptionSelection = "$Surrounds the selection with an ASP.NET Ajax UpdatePanel";
    private string DescriptionActiveElement = "$Surrounds the active element with an ASP.NET Ajax UpdatePanel";
		/// <summary>
		/// Range recorded by CheckAvailability and struck through by PreparePreview; it keeps
		/// whatever value the last successful availability check set.
		/// </summary>
		private SourceRange _StrikeThroughRange;

		public Refactor_SurroundWithUpdatePanelPlugIn()
		{
			// The provider is created in InitializeComponent, so it must run before
			// LoadUserInterfaceText sets the provider's texts.
			InitializeComponent();
      LoadUserInterfaceText();
		}

    public void LoadUserInterfaceText()
    {
      embedUpdatePanelRefactoringProvider.Description = SurroundWithUpdatePanel.Description;
      embedUpdatePanelRefactoringProvider.DisplayName = SurroundWithUpdatePanel.Name;
      embedUpdatePanelRefactoringProvider.ActionHintText = SurroundWithUpdatePanel.Name;

      DescriptionSelection = SurroundWithUpdatePanel.DescriptionSelection;
      DescriptionActiveElement = SurroundWithUpdatePanel.DescriptionActiveElement;
    }
		
		#region Component Designer generated code
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		
		/// <summary>
		/// Creates the code provider, turns off its automatic undo (Apply opens its own compound
		/// action instead), and hooks the availability, preview, language and apply handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.embedUpdatePanelRefactoringProvider = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.embedUpdatePanelRefactoringProvider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// embedUpdatePanelRefactoringProvider
			// 
			this.embedUpdatePanelRefactoringProvider.ActionHintText = "$Surround with UpdatePanel";
			this.embedUpdatePanelRefactoringProvider.AutoActivate = true;
			this.embedUpdatePanelRefactoringProvider.AutoUndo = false;
			this.embedUpdatePanelRefactoringProvider.Description = "$Surrounds the selected element(s) with a ASP.NET Ajax UpdatePanel.";
      this.embedUpdatePanelRefactoringProvider.ProviderName = "Surround with UpdatePanel";
			this.embedUpdatePanelRefactoringProvider.Register = true;
			this.embedUpdatePanelRefactoringProvider.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.embedDivRefactoringProvider_CheckAvailability);
			this.embedUpdatePanelRefactoringProvider.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.embedUpdatePanelRefactoringProvider_PreparePreview);
			this.embedUpdatePanelRefactoringProvider.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.embedDivRefactoringProvider_LanguageSupported);
			this.embedUpdatePanelRefactoringProvider.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.embedDivRefactoringProvider_Apply);
			((System.ComponentModel.ISupportInitialize)(this.embedUpdatePanelRefactoringProvider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}

		#endregion
    #region Check Is Ajax Installed
    /// <summary>
    /// Returns true when a Register directive anywhere in the file names an assembly containing
    /// either Ajax assembly name and uses exactly the tag prefix "asp" (case-sensitive); a null
    /// file gives false.
    /// </summary>
    private bool IsAjaxSupportDefinedInPage(SourceFile fileNode)
    {
      if (fileNode == null)
        return false;

			string assemblyName = string.Empty;

			foreach (RegisterDirective d in new ElementEnumerable(fileNode, typeof(RegisterDirective), true))
			{
				if (d != null && (!CodeRush.StrUtil.IsNullOrEmpty(d.Assembly)))
				{
					assemblyName = d.Assembly;
          if (assemblyName.IndexOf(STR_MSAjaxAssemblyShortName) != -1 || assemblyName.IndexOf(STR_AjaxAssemblyShortName) != -1) 
          {
            if (!string.IsNullOrEmpty(d.TagPrefix) && string.Compare(d.TagPrefix, STR_TagPrefix) == 0)
              return true;
          }
				}
			}
			return false;
    }

    /// <summary>
    /// Looks up the web.config assembly definition, trying the Microsoft.Web.Extensions name first,
    /// and requires its tagPrefix attribute to equal "asp" exactly; a missing definition or an
    /// empty prefix gives false.
    /// </summary>
    private bool IsAjaxSupportDefinedInWebConfig()
    {
			XmlNode assembly = WebConfigHelper.GetAssemblyDefinition(STR_MSAjaxAssemblyShortName);
			if (assembly == null)
				assembly = WebConfigHelper.GetAssemblyDefinition(STR_AjaxAssemblyShortName);

			if (assembly == null)
				return false;

			XmlAttribute tagPrefix = assembly.Attributes["tagPrefix"];
			if (tagPrefix == null || string.IsNullOrEmpty(tagPrefix.Value))
				return false;

      return string.Compare(tagPrefix.Value, STR_TagPrefix) == 0;
    }

    /// <summary>
    /// The page is checked before web.config, so a matching Register directive in the page alone is
    /// enough.
    /// </summary>
    private bool HasAspNetAjaxAssemblyReference(SourceFile fileNode)
    {
      if (IsAjaxSupportDefinedInPage(fileNode))
        return true;

      return IsAjaxSupportDefinedInWebConfig();
    }
    #endregion

    #region Embedding
		/// <summary>
		/// Copies clones of consecutive siblings, starting at the first selected node, while each
		/// one is contained by the selected nodes as AspHelper.NodeIsContainedBy judges it, or has
		/// no file node. Copying stops at the first sibling that fails the test or at the end of
		/// the siblings; cloning keeps the document's own nodes out of the new panel.
		/// </summary>
		private void AddChildren(HtmlElement parentControl, LanguageElement[] selectedNodes)
		{
			LanguageElement child = selectedNodes[0];
			while(child != null && (AspHelper.NodeIsContainedBy(child, selectedNodes) || child.FileNode == null))
			{
				parentControl.AddNode(child.Clone() as LanguageElement);
				child = child.NextSibling;
			}
		}

		private ServerControlElement  CreateEmbeddedControl(string ID, LanguageElement[] selectedNodes)
		{
			ServerControlElement serverControl = new ServerControlElement();
      // With the default prefix this yields "asp:UpdatePanel" with runat="server"; an empty prefix
      // gives a bare tag name and no runat attribute.
      serverControl.Name = CodeRush.StrUtil.IsNullOrEmpty(TagPrefix) ? TagName : TagPrefix + ":" + TagName;
			// The id is set only when a name is given; callers pass the unique id from
			// AspHelper.GetUniqueID.
			if (!CodeRush.StrUtil.IsNullOrEmpty(ID))
				serverControl.AddAttribute("id", ID);
      if (!CodeRush.StrUtil.IsNullOrEmpty(TagPrefix))
        serverControl.AddAttribute("runat", "server");

			return serverControl;
		}

    private ServerControlElement CreateScriptManager()
    {
      ServerControlElement scriptManager = new ServerControlElement();
      scriptManager.Name = STR_AspScriptManager;
      scriptManager.AddAttribute("id", STR_ScriptManagerId);
      scriptManager.AddAttribute("runat", "server");
      // Written as a self-closing tag, since the ScriptManager has no content.
      scriptManager.IsEmptyTag = true;
      return scriptManager;
    }

    protected virtual void ConfigureEmbeddedControl(LanguageElement[] selectedNodes, HtmlElement serverControl, AspElementBuilder builder)
    {
      // Wrapped content goes into a ContentTemplate child rather than directly into the panel.
      HtmlElement template = builder.AddHtmlElement(serverControl, "ContentTemplate", false, true);
      AddChildren(template, selectedNodes);
    }

    /// <summary>
    /// Builds standalone ScriptManager markup without the trailing line terminator, for insertion
    /// at a separate point in the page.
    /// </summary>
    private string GetScriptManagerCode()
    {
      ElementBuilder sb = ElementBuilderFactory.CreateElementBuilder(ParserLanguageID.Html);
			ServerControlElement scriptManager = CreateScriptManager();
			sb.AddNode(null, scriptManager);

			string text = sb.GenerateCode();
      text = CodeRush.StrUtil.RemoveLastLineTerminator(text);

      return text;
    }

    private string GetEmbeddedText(LanguageElement nodeToEmbed, string newName, LanguageElement fileNode, int indent)
		{
      return GetEmbeddedText(new LanguageElement[] {nodeToEmbed}, newName, fileNode, indent);
		}

    private string GetEmbeddedText(LanguageElement[] nodesToEmbed, string newName, LanguageElement fileNode, int indent)
    {
      return GetEmbeddedText(nodesToEmbed, newName, fileNode, false, indent);
    }

    /// <summary>
    /// Only the preview variant prepends a ScriptManager, and only when the file lacks one; the
    /// real edit inserts it separately through GetScriptManagerCodeChanges. Text is generated in
    /// the active language at the given indent and its final line terminator is dropped so it fits
    /// in place of the replaced range.
    /// </summary>
    private string GetEmbeddedText(LanguageElement[] nodesToEmbed, string newName, LanguageElement fileNode, bool forPreview, int indent)
		{
			AspElementBuilder sb = ElementBuilderFactory.CreateElementBuilder(ParserLanguageID.Html) as AspElementBuilder;

      if (!AspHelper.HasScriptManager(fileNode) && forPreview)
      {
        ServerControlElement scriptManager = CreateScriptManager();
        sb.AddNode(null, scriptManager);
      }
			
      ServerControlElement serverControl = CreateEmbeddedControl(newName, nodesToEmbed);
      sb.AddNode(null, serverControl);

      ConfigureEmbeddedControl(nodesToEmbed, serverControl, sb);

			string language = CodeRush.Language.Active;
			string text = sb.GenerateCode(language, indent);

      text = CodeRush.StrUtil.RemoveLastLineTerminator(text); // Remove EOL

			return text;
		}

    /// <summary>
    /// Builds the preview with the ScriptManager included and no indent. For example, a 12-line
    /// result exceeds MAX_PREVIEW_LINES, so the panel is rebuilt around a placeholder comment
    /// naming the selection or active element and tooMuchText is set, which makes PreparePreview
    /// skip the strikethrough.
    /// </summary>
    private string GetPreviewText(LanguageElement[] nodesToEmbed, string newName, bool selectionExists, out bool tooMuchText)
    {
      tooMuchText = false;
      string result = GetEmbeddedText(nodesToEmbed, newName, nodesToEmbed[0].FileNode, true, 0);
      int lineCount = CodeRush.StrUtil.CountLines(result);

      if (lineCount > MAX_PREVIEW_LINES)
      {
        tooMuchText = true;
        Comment comment = (ElementBuilderFactory.CreateElementBuilder(ParserLanguageID.Html)as AspElementBuilder).AddHtmlComment(selectionExists ? AspStrings.SelectionGoesHere : AspStrings.ActiveElementGoesHere);
        return GetEmbeddedText(comment, newName, nodesToEmbed[0].FileNode, 0);
      }

      return result;
    }
    #endregion

    #region Modifying code
    /// <summary>
    /// Matches the element's own name or its parent's name against "asp:UpdatePanel" ignoring case,
    /// so an element that is itself a panel or sits directly inside one is not wrapped again;
    /// deeper ancestors are not checked.
    /// </summary>
    private bool IsSurroundedByUpdatePanel(LanguageElement firstElement)
    {
      if (firstElement == null)
        return false;
      
      string name = TagPrefix + ":" + TagName;

      if (string.Compare(firstElement.Name, name, true) == 0)
        return true;

      if (firstElement.Parent != null && string.Compare(firstElement.Parent.Name, name, true) == 0)
        return true;

      return false;
    }

    /// <summary>
    /// Chooses the range to replace: the logical selection range when a selection with nodes
    /// exists, otherwise the active element's logical range. The range's start offset becomes the
    /// indent for generated lines, and Trim then strips the first line's indent and any trailing
    /// whitespace, because the text already starts at that offset. A null document, view or source
    /// file leaves an empty range and expansion.
    /// </summary>
    private void GetUpdatePanelCodeChanges(TextDocument document, LanguageElement active, LanguageElement[] selectedNodes, string newName, out SourceRange range, out string newExpansion)
    {
      range = SourceRange.Empty;
      newExpansion = string.Empty;

      if (document == null)
        return;

      TextView view = document.LastActiveView;
      SourceFile file = document.FileNode as SourceFile;

      if (view == null || file == null)
        return;

      if (view.Selection.Exists && selectedNodes.Length > 0)
      {
        range = view.Selection.LogicalRange; // Selection.LogicalRange works fine

        newExpansion = GetEmbeddedText(selectedNodes, newName, file, range.Start.Offset);
      }
      else
      {

        range = active.Range.LogicalRange;
        newExpansion = GetEmbeddedText(active, newName, file, range.Start.Offset);
      }

      newExpansion = newExpansion.Trim();
    }

    /// <summary>
    /// Prefers the start of the form element's inner range, then the end of a Control directive;
    /// with neither, an empty point is returned.
    /// </summary>
    private SourcePoint GetScriptManagerInsPoint(SourceFile file)
    {
      SourcePoint result = SourcePoint.Empty;

      if (file == null)
        return result;

      HtmlElement formElement = AspHelper.GetFormElement(file);

      if (formElement != null)
        return formElement.InnerRange.Start;

      ControlDirective controlDirective = AspHelper.GetControlDirective(file);

      if (controlDirective != null)
        return controlDirective.Range.End;

      return result;
    }

    /// <summary>
    /// Produces nothing when the file already has a ScriptManager. Otherwise the markup is prefixed
    /// with a CRLF and the leading whitespace of the line at the insertion point, so it lands on a
    /// new line indented like that line.
    /// </summary>
    private void GetScriptManagerCodeChanges(TextDocument document, SourceFile file, out SourcePoint point, out string newExpansion)
    {
      point = SourcePoint.Empty;
      newExpansion = string.Empty;

      if (file == null || AspHelper.HasScriptManager(file))
        return;

      point = GetScriptManagerInsPoint(file);
      newExpansion = AspHelper.HasScriptManager(file) ? string.Empty : GetScriptManagerCode();
      newExpansion = CodeRush.StrUtil.RemoveLastLineTerminator(newExpansion);

      if (!CodeRush.StrUtil.IsNullOrEmpty(newExpansion))
      {
        string lineText = document.GetLine(point.Line);
        string leadingWhiteSpace = CodeRush.StrUtil.GetLeadingWhiteSpace(lineText);
        newExpansion = "\r\n" + leadingWhiteSpace + newExpansion;
      }
    }

    /// <summary>
    /// Reparses so the newly inserted panel can be found by id. When hasForm is true and a form
    /// exists, the whole form is formatted, which also covers the inserted ScriptManager; otherwise
    /// only the panel is formatted. A missing file or panel means nothing is formatted.
    /// </summary>
    private void FormatDocument(TextDocument document, bool hasForm, string name)
    {
      document.ParseIfTextChanged();

      SourceFile file = document.FileNode as SourceFile;

      if (file == null)
        return;

      HtmlElement control = AspHelper.FindByID(file, name);

      if (control == null)
        return;

      if (!hasForm)
      {
        document.Format(control.Range, true);
        return;
      }

      HtmlElement formElement = AspHelper.GetFormElement(file);

      if (formElement != null)
      {
        document.Format(formElement.Range, true);
        return;
      }

      document.Format(control.Range, true);
    }

    /// <summary>
    /// Reparses and selects the value of the new panel's id attribute so it can be renamed right
    /// away.
    /// </summary>
    private void SelectElement(TextDocument document, TextView view, string name)
    {
      document.ParseIfTextChanged();

      SourceFile file = document.FileNode as SourceFile;

      if (file == null)
        return;

      HtmlElement control = AspHelper.FindByID(file, name);

      if (control == null)
        return;

      SourceRange range = control.Attributes["id"].ValueRange;
      view.Selection.Set(range);
    }

    /// <summary>
    /// Both changes are computed before any text is applied, so the points and ranges they hold
    /// still refer to the unchanged document.
    /// </summary>
    private void ChangeCurrentFile(ApplyRefactoringEventArgs ea, bool format)
    {
      SourceFile file = ea.TextDocument.FileNode as SourceFile;
      TextDocument document = ea.TextDocument;
      TextView view = ea.TextView;

      // The unique id is derived from TagName and is used again after the edit to find the panel
      // for formatting and selection.
      string newName = AspHelper.GetUniqueID(file, TagName);

      string scriptManagerExpansion = string.Empty;
      SourcePoint scriptManagerPoint = SourcePoint.Empty;
      GetScriptManagerCodeChanges(document, file, out scriptManagerPoint, out scriptManagerExpansion);

      string updatePanelExpansion = string.Empty;
      SourceRange range = SourceRange.Empty;
      GetUpdatePanelCodeChanges(document, ea.Element, ea.SelectedNodes, newName, out range, out updatePanelExpansion);

      // Nothing is changed when no range or panel text could be built, even if a ScriptManager was
      // pending.
      if (updatePanelExpansion == string.Empty || range.IsEmpty)
        return;

      FileChangeCollection fcc = new FileChangeCollection();
      // When no separate insertion point exists but ScriptManager text was produced, that text is
      // placed directly before the panel in the same replacement; when there is no ScriptManager
      // text the concatenation only adds an empty string.
      if (scriptManagerPoint.IsEmpty || scriptManagerExpansion == string.Empty)
        fcc.Add(new FileChange(file.FilePath, range, scriptManagerExpansion + updatePanelExpansion));
      else
      {
        fcc.Add(new FileChange(file.FilePath, new SourceRange(scriptManagerPoint, scriptManagerPoint), scriptManagerExpansion));
        fcc.Add(new FileChange(file.FilePath, range, updatePanelExpansion));
      }

      CodeRush.File.ApplyChanges(fcc, false);

      // FormatDocument's hasForm flag is true only when a ScriptManager insertion point was found,
      // which is never the case when the file already had one.
      if (format)
        FormatDocument(document, !scriptManagerPoint.IsEmpty, newName);

      SelectElement(document, view, newName);
    }

    #region App.Config changes
    /// <summary>
    /// A node with no children counts as empty, so a childless configuration or system.web element
    /// stops the config edits.
    /// </summary>
    private static bool NodeIsNullOrEmpty(XmlNode node)
    {
      return node == null || node.ChildNodes.Count == 0;
    }

    /// <summary>
    /// Searches direct children only, by exact case-sensitive name, and returns the first match or
    /// null.
    /// </summary>
    private static XmlNode FindChildByName(XmlNode root, string name)
    {
      if (NodeIsNullOrEmpty(root))
        return null;
      for (int index = 0; index < root.ChildNodes.Count; index++)
      {
        if (root.ChildNodes[index].Name == name)
          return root.ChildNodes[index];
      }
      return null;
    }

    /// <summary>
    /// Adds a pages/controls/add entry registering tag prefix "asp" for System.Web.UI in the Ajax
    /// assembly, creating pages and controls when missing; returns false without changes when the
    /// page or web.config already registers Ajax controls or when configuration or system.web is
    /// absent or empty.
    /// </summary>
    private bool AddAssemblyReferenceIfNecessry(SourceFile file, XmlDocument doc)
    {
      if (HasAspNetAjaxAssemblyReference(file))
        return false;

      XmlNode configurationNode = FindChildByName(doc, "configuration");
      if (NodeIsNullOrEmpty(configurationNode))
        return false;

      XmlNode systemWeb = FindChildByName(configurationNode, "system.web");
      if (NodeIsNullOrEmpty(systemWeb))
        return false;

      XmlNode pagesNode = FindChildByName(systemWeb, "pages");
      if (pagesNode == null)
      {
        pagesNode = doc.CreateNode(XmlNodeType.Element, "pages", string.Empty);
        systemWeb.AppendChild(pagesNode);
      }

      XmlNode controlsNode = FindChildByName(pagesNode, "controls");
      if (controlsNode == null)
      {
        controlsNode = doc.CreateNode(XmlNodeType.Element, "controls", string.Empty);
        pagesNode.AppendChild(controlsNode);
      }

      XmlNode addNode = doc.CreateNode(XmlNodeType.Element, "add", string.Empty);
      controlsNode.AppendChild(addNode);

      XmlAttribute attr = doc.CreateNode(XmlNodeType.Attribute, "tagPrefix", string.Empty) as XmlAttribute;
      attr.Value = STR_TagPrefix;
      addNode.Attributes.Append(attr);

      attr = doc.CreateNode(XmlNodeType.Attribute, "namespace", string.Empty) as XmlAttribute;
      attr.Value = "System.Web.UI";
      addNode.Attributes.Append(attr);

      attr = doc.CreateNode(XmlNodeType.Attribute, "assembly", string.Empty) as XmlAttribute;
      attr.Value = CodeRush.Source.GetAjaxAssemblyName();
      addNode.Attributes.Append(attr);

      return true;
    }

		/// <summary>
		/// Adds an httpHandlers/add entry mapping GET and HEAD requests for ScriptResource.axd to
		/// ScriptResourceHandler in the Ajax assembly, creating httpHandlers when missing; skipped
		/// when web.config already contains the Ajax section.
		/// </summary>
		private bool AddScriptResourceIfNecessery(XmlDocument doc)
		{
			if (WebConfigHelper.ConfigContainsAjaxSection())
				return false;

			XmlNode configurationNode = FindChildByName(doc, "configuration");
			if (NodeIsNullOrEmpty(configurationNode))
				return false;

			XmlNode systemWeb = FindChildByName(configurationNode, "system.web");
			if (NodeIsNullOrEmpty(systemWeb))
				return false;

			XmlNode handlersNode = FindChildByName(systemWeb, "httpHandlers");
			if (handlersNode == null)
			{
				handlersNode = doc.CreateNode(XmlNodeType.Element, "httpHandlers", string.Empty);
				systemWeb.AppendChild(handlersNode);
			}

			XmlNode addNode = doc.CreateNode(XmlNodeType.Element, "add", string.Empty);
			handlersNode.AppendChild(addNode);

			XmlAttribute attr = doc.CreateNode(XmlNodeType.Attribute, "verb", string.Empty) as XmlAttribute;
			attr.Value = "GET,HEAD";
			addNode.Attributes.Append(attr);

			attr = doc.CreateNode(XmlNodeType.Attribute, "path", string.Empty) as XmlAttribute;
			attr.Value = "ScriptResource.axd";
			addNode.Attributes.Append(attr);

			attr = doc.CreateNode(XmlNodeType.Attribute, "type", string.Empty) as XmlAttribute;
			attr.Value = "System.Web.Handlers.ScriptResourceHandler, " + CodeRush.Source.GetAjaxAssemblyName();
			addNode.Attributes.Append(attr);
      
      attr = doc.CreateNode(XmlNodeType.Attribute, "validate", string.Empty) as XmlAttribute;
			attr.Value = "false";
			addNode.Attributes.Append(attr);

			return true;
		}

    /// <summary>
    /// Both additions are made to the in-memory config document; only when at least one was made is
    /// the document written back, and a buffer that cannot be opened gives false.
    /// </summary>
    private bool ChangeConfig(LanguageElement active)
    {
      if (active == null)
        return false;

      SourceFile file = active.FileNode;

      if (file == null)
        return false;
      
      string path = WebConfigHelper.GetConfigPath(false);

			XmlDocument doc = WebConfigHelper.GetConfigDocument(false);

      bool assemblyRefAdded = AddAssemblyReferenceIfNecessry(file, doc);
			bool scriptResourceAdded = AddScriptResourceIfNecessery(doc);

      bool result = assemblyRefAdded || scriptResourceAdded;

      if (result)
      {
        ITextBuffer iTextBuffer = CodeRush.TextBuffers.Open(path);
        if (iTextBuffer == null)
          return false;

        StringBuilder sb = new StringBuilder();
        StringWriter sw = new StringWriter(sb);
        XmlTextWriter xw = new XmlTextWriter(sw);

        try
        {
          xw.Formatting = System.Xml.Formatting.Indented;
          doc.WriteTo(xw);

          string text = sb.ToString();

          iTextBuffer.SetText(1, 1, iTextBuffer.LineCount, iTextBuffer.GetLineLength(iTextBuffer.LineCount) + 1, text);
        }
        finally
        {
          sw.Close();
          xw.Close();
        }
      }

			return result;
    }
    #endregion
    #endregion

    #region Refactoring methods
    /// <summary>
    /// Elements whose project is not a ProjectElement count as non-MVC.
    /// </summary>
    private bool IsMvcProject(LanguageElement element)
    {
      ProjectElement project = element.Project as ProjectElement;
      if (project == null)
        return false;

      return project.IsMvcProject;
    }

    private void embedDivRefactoringProvider_Apply(object sender, ApplyRefactoringEventArgs ea)
    {
      // Groups the web.config and page edits into one multi-file compound action named after the
      // refactoring; it is closed in finally even if an edit throws.
      ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(embedUpdatePanelRefactoringProvider.DisplayName, true);
      try
      {
        // Formatting of the page is skipped whenever web.config was rewritten.
        bool isConfigChanged = ChangeConfig(ea.Element);
				ChangeCurrentFile(ea, !isConfigChanged);
      }
      finally
      {
        compoundAction.Close();
      }
    }

		/// <summary>
		/// Leaves the refactoring unavailable on any early return: no element, an MVC project, Ajax
		/// not installed, an element that is not an HtmlElement, or one already inside a
		/// non-content server control with the asp prefix.
		/// </summary>
		private void embedDivRefactoringProvider_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			if (ea.Element == null)
				return;

      if (IsMvcProject(ea.Element))
        return;

      if (!CodeRush.Source.IsAjaxInstalled) // if Ajax is not installed, don't let this refactoring run
				return;

			bool available = false;

			if (ea.Element is HtmlElement)
			{
				HtmlElement parentControl = ea.Element as HtmlElement;

				ServerControlElement parentSeverControl = parentControl.GetParent(LanguageElementType.ServerControlElement) as ServerControlElement;
				if (parentSeverControl != null && !AspHelper.IsAspContentControl(parentSeverControl) && string.Compare(parentSeverControl.TagPrefix, STR_TagPrefix, true) == 0)
					return;

				HtmlElement body = AspHelper.GetBodyElement(ea.Element.FileNode);

				// Only elements inside the body, a user control or a content placeholder qualify.
				if (parentControl.IsParentedBy(body) || AspHelper.IsInUserControl(parentControl) || AspHelper.IsInContentPlaceHolder(parentControl))
				{
					if (ea.TextView.Selection.Exists && ea.SelectedNodes.Length != 0)
					{
						LanguageElement firstElement = ea.SelectedNodes[0];
						LanguageElement lastElement = ea.SelectedNodes[ea.SelectedNodes.Length - 1];

            if (AspHelper.IsSelectionOfHtmlElementSiblings(firstElement, lastElement, ea.TextView.Selection, ea.SelectedNodes))
            {
              // A first node whose range contains the last means a single element is selected; its
              // whole range is struck through unless it already is, or sits directly in, an
              // UpdatePanel.
              if (firstElement.Range.Contains(lastElement.Range))
              {
                if (IsSurroundedByUpdatePanel(firstElement))
                  return;

                _StrikeThroughRange = firstElement.Range;
              }
              else
              {
                // Otherwise the strikethrough runs from the first selected node to the last
                // selected node.
                LanguageElement nextElement = firstElement.NextSibling;

                while (nextElement.NextSibling != null)
                  nextElement = nextElement.NextSibling;

                if (nextElement != null)
                  _StrikeThroughRange = new SourceRange(firstElement.Range.Start, lastElement.Range.End);
              }

              available = true;
            }
					}
					else
					{
            // Without a selection the active element itself is wrapped and struck through, unless
            // it already is, or sits directly in, an UpdatePanel.
            if (IsSurroundedByUpdatePanel(parentControl))
              return;

						_StrikeThroughRange = parentControl.Range;
						available = true;
					}
				}
			}

			if (available)
			{
				ea.HintText = ea.TextView.Selection.Exists ? DescriptionSelection : DescriptionActiveElement;
				ea.Availability = RefactoringAvailability.Available;
			}
		}
    
    /// <summary>
    /// Limits the provider to ASP languages as reported by AspHelper.IsAspLanguage.
    /// </summary>
    private void embedDivRefactoringProvider_LanguageSupported(LanguageSupportedEventArgs ea)
    {
      ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
    }

		/// <summary>
		/// Shows the generated panel at the selection start or at the active element's start, then
		/// strikes through the range stored by CheckAvailability unless the preview was shortened
		/// to a placeholder.
		/// </summary>
		private void embedUpdatePanelRefactoringProvider_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
      string uniqueID = AspHelper.GetUniqueID(ea.Element.FileNode, TagName);
			string previewText;
      bool tooMuchText;

			if (ea.TextView.Selection.Exists)
			{
        previewText = GetPreviewText(ea.SelectedNodes, uniqueID, true, out tooMuchText);
				ea.AddCodePreview(ea.TextView.Selection.LogicalRange.Start, previewText);
			}
			else
			{
        previewText = GetPreviewText(new LanguageElement[] {ea.Element}, uniqueID, false, out tooMuchText);
				ea.AddCodePreview(ea.Element.Range.LogicalRange.Start, previewText);
			}

      if (tooMuchText)
        return; // Cannot show preview for an embedded text, because of the preview size limitation

			ea.AddStrikethrough(_StrikeThroughRange);
		}
    #endregion
  }
}
