namespace Refactor_Resources
{
using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.CodeRush.PlugInCore;

partial class ExtractStringToResourcePlugIn
{
	private const string STR_ResourceManager = "ResourceManager";
	private const string STR_ResourceManagerName = "resources";

	private DevExpress.Refactor.Core.RefactoringProvider rpExtractString;
	private DevExpress.Refactor.Core.RefactoringProvider rpExtractStringRA;
	private IContainer components = null;

	ExtractToResourceType _ExtractToResourceType;
	System.WeakReference _ProjectItemRef;
	ResourceInfo _ResourceInfo;
	ExtractStringToResourceOptions _Options;

	public ExtractStringToResourcePlugIn()
	{
		InitializeComponent();
		LoadUserInterfaceText();
	}
	
	#region LoadUserInterfaceText
	public void LoadUserInterfaceText()
	{
		this.rpExtractString.DisplayName = DevExpress.Refactor.Core.UI.ExtractStringToResource.Name;
		this.rpExtractString.Description = DevExpress.Refactor.Core.UI.ExtractStringToResource.Description;
		this.rpExtractString.ActionHintText = DevExpress.Refactor.Core.UI.ExtractStringToResource.ActionHintText;
		
		this.rpExtractStringRA.DisplayName = DevExpress.Refactor.Core.UI.ExtractStringToResourceReplaceAll.Name;
		this.rpExtractStringRA.Description = DevExpress.Refactor.Core.UI.ExtractStringToResourceReplaceAll.Description;
		this.rpExtractStringRA.ActionHintText = DevExpress.Refactor.Core.UI.ExtractStringToResourceReplaceAll.ActionHintText;
	}
	#endregion
	public override void InitializePlugIn()
	{
		base.InitializePlugIn();
	}
		
	public override void FinalizePlugIn()
	{
		base.FinalizePlugIn();
	}

	private void InitializeComponent()
	{
		this.components = new Container();
		ComponentResourceManager resources = new ComponentResourceManager(typeof(ExtractStringToResourcePlugIn));
		this.rpExtractString = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
		this.rpExtractStringRA = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
		((ISupportInitialize)(this.rpExtractString)).BeginInit();
		((ISupportInitialize)(this.rpExtractStringRA)).BeginInit();
		((ISupportInitialize)(this)).BeginInit();
        //
        // rpExtractString
        //
        this.rpExtractString.ActionHintText = "$Extract String";
        this.rpExtractString.AutoActivate = true;
        this.rpExtractString.AutoUndo = false;
        this.rpExtractString.CodeIssueMessage = null;
        this.rpExtractString.Description = "$Extracts the string at the caret into a resource file.";
        this.rpExtractString.NeedsSelection = false;
        this.rpExtractString.ProviderName = "Extract String to Resource";
        this.rpExtractString.Register = true;
        this.rpExtractString.SupportsAsyncMode = false;
        this.rpExtractString.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpExtractString_LanguageSupported);
        this.rpExtractString.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExtractString_Apply);
        this.rpExtractString.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExtractString_CheckAvailability);
        this.rpExtractString.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpExtractString_PreparePreview);
        //
        // rpExtractStringRA
        //
        this.rpExtractStringRA.ActionHintText = "$Extract String";
        this.rpExtractStringRA.AutoActivate = true;
        this.rpExtractStringRA.AutoUndo = false;
        this.rpExtractStringRA.CodeIssueMessage = null;
        this.rpExtractStringRA.Description = "$Extracts the string at the caret into a resource file.";
        this.rpExtractStringRA.NeedsSelection = false;
        this.rpExtractStringRA.ProviderName = "Extract String to Resource (replace all)";
        this.rpExtractStringRA.Register = true;
        this.rpExtractStringRA.SupportsAsyncMode = false;
        this.rpExtractStringRA.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpExtractString_LanguageSupported);
        this.rpExtractStringRA.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExtractStringRA_Apply);
        this.rpExtractStringRA.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExtractStringRA_CheckAvailability);
        this.rpExtractStringRA.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpExtractStringRA_PreparePreview);

		base.OptionsChanged += new OptionsChangedEventHandler(ExtractStringToResourcePlugIn_OptionsChanged);

		((ISupportInitialize)(this.rpExtractString)).EndInit();
		((ISupportInitialize)(this.rpExtractStringRA)).EndInit();
		((ISupportInitialize)(this)).EndInit();
    }
    private bool IsValidParent(LanguageElement active)
    {
		if (active == null)
			return false;
					
		if (active.Parent is Const)
			return false;

		if (active.GetParent(LanguageElementType.Attribute) != null)
			return false;

		if (active.GetParent(LanguageElementType.AttributeSection) != null)
			return false;

		return true;
    }
	private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea, ExtractToResourceType extractType)
	{
		PrimitiveExpression activeString = GetActiveStringExpression(ea.Element);
		if (activeString == null)
			return RefactoringAvailability.None;
												
		if (activeString.PrimitiveType != PrimitiveType.String)
			return RefactoringAvailability.None;
											
		if (activeString.Name == "\"\"")
			return RefactoringAvailability.None;
												
		if (activeString.Parent is Case)
			return RefactoringAvailability.None;
												
		TextViewSelection selection = ea.TextView.Selection;
		
		if (selection == null)
			return RefactoringAvailability.None;

		// Disallow extraction only if some text is selected but does not
		// match selected range.
		if (  (selection.Exists) && (selection.LogicalRange != activeString.Range)  )
			return RefactoringAvailability.None;

		if (CodeRush.Language.IsCPlusPlus)
			return RefactoringAvailability.None;

		if (IsValidParent(activeString) == false)
			return RefactoringAvailability.None;

		if (extractType == ExtractToResourceType.AllInstances)
		{
			// Are there more than 1 instance of that string literal?
			LanguageElement scope = activeString.GetParentMethodOrAccessor();
			ArrayList list = CodeRush.Refactoring.FindAllPrimitiveExpressions(scope, activeString.Name);
			if ((list == null) || (list.Count <= 1))
				return RefactoringAvailability.None;
		}

		MenuHelper.SetupDisplayName(ea, Options);
		return RefactoringAvailability.Available;
	}
	SourceFile GetFileFromProject(string filePath)
	{
		ProjectElement project = CodeRush.Source.ActiveProject;
		if (project == null)
			return null;

		foreach(SourceFile file in project.AllFiles)
		{
			if (file.Name == filePath)
				return file;
		}

		return null;
	}
	PrimitiveExpression GetActiveStringExpression(LanguageElement element)
	{
		if (element == null)
			return null;
			
		return element as PrimitiveExpression;
	}
	string GetExistingResourceManagerName(LanguageElement scope, PrimitiveExpression active)
	{
		if ((scope == null) || (active == null))
			return string.Empty;
					
		string resRootName = GetResourceRootName();
		string resManAssembly = GetResourceExecutingAssembly();

		return GetExistingResourceManagerNameFromNodes(scope.Nodes, resRootName, resManAssembly);
	}
	string GetExistingResourceManagerNameFromNodes(NodeList nodes, string resRootName, string resManAssembly)
	{
		if ((nodes == null) || (nodes.Count == 0) || (CodeRush.StrUtil.IsNullOrEmpty(resRootName)) || (CodeRush.StrUtil.IsNullOrEmpty(resManAssembly)))
			return string.Empty;

		for (int i = 0; i < nodes.Count; i++)
		{
			LanguageElement node = (LanguageElement) nodes[i];
			if (node is InitializedVariable)
			{
				if (IsValidResourceManagerVariable((InitializedVariable)node, resRootName, resManAssembly))
					return node.Name;
			}

			string result = GetExistingResourceManagerNameFromNodes(node.Nodes, resRootName, resManAssembly);
			if (!CodeRush.StrUtil.IsNullOrEmpty(result))
				return result;
		}

		return string.Empty;
	}
	string GetResourceDescription(string resName)
	{
		if (Options.GenerateComment)
			return string.Format("{0} description", resName);

		return null; // will set no comment
	}
	string GetResourceExecutingAssembly()
	{
		string assemblyElement = "Assembly";
		if (CodeRush.Language.IsBasic)
			assemblyElement = "[Assembly]";

		return string.Format("{0}{1}GetExecutingAssembly()", assemblyElement, CodeRush.Language.TypeAccessOperator);
	}
	string GetResourceGetStringCall(EnvDTE.ProjectItem resItem, PrimitiveExpression active, TextDocument document, string resManager, string resName, bool useSimpleResourceCall)
	{
		document.Activate();
		resName = DevExpress.ZenmeRix.Constants.TextCommands.MultiLink(resName);

        string operatorString = document.LanguageExtension.TypeAccessOperator;

        if (EnvDTEHelper.IsWebSite)
        {
            string resClassName = System.IO.Path.GetFileNameWithoutExtension(this.ResourceInfo.ResourceFilePath);
            return String.Format("Resources{0}{1}{0}{2}", operatorString, resClassName, resName);
        }

		if (!useSimpleResourceCall)
			return string.Format("{0}{2}GetString(\"{1}\")", resManager, resName, operatorString);

		string resNamespace = GetResourceNamespace(resItem, active, document.FileNodeWithoutParse);  
		string resClassNameX = System.IO.Path.GetFileNameWithoutExtension(this.ResourceInfo.ResourceFilePath);

		if (!CodeRush.StrUtil.IsNullOrEmpty(resNamespace))
			return string.Format("{0}{1}{2}{1}{3}", resNamespace, operatorString, resClassNameX, resName);
		else
			return string.Format("{0}{1}{2}", resClassNameX, operatorString, resName);
	}
	string GetResourceManagerVarCode(PrimitiveExpression active, string resManagerName)
	{
		if ((active == null) || (CodeRush.StrUtil.IsNullOrEmpty(resManagerName)))
			return string.Empty;

		ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
		ObjectCreationExpression objectCreation = GetResourceManagerVarExpression(builder);
		InitializedVariable resManagerVar = builder.BuildInitializedVariable(STR_ResourceManager, resManagerName, objectCreation);

		return CodeRush.Language.GenerateElement(resManagerVar);
	}
	ObjectCreationExpression GetResourceManagerVarExpression(ElementBuilder elementBuilder)
	{
		ExpressionCollection args = GetResourceManagerVarExpressionArguments();
		ObjectCreationExpression result = elementBuilder.BuildObjectCreationExpression(STR_ResourceManager, args);

		return result;
	}
	ExpressionCollection GetResourceManagerVarExpressionArguments()
	{
		ExpressionCollection args = new ExpressionCollection();
            string resRootName = GetResourceRootName();
            string resExecAssembly = GetResourceExecutingAssembly();

		args.Add(new SnippetExpression("\"" + resRootName + "\""));
		args.Add(new SnippetExpression(resExecAssembly));

		return args;
	}

	string GetResourceManagerVarName(PrimitiveExpression active, bool useSimpleResourceCall, out bool useExistringManager)
	{
		useExistringManager = false;
		if ((useSimpleResourceCall) || (EnvDTEHelper.IsWebSite))
			return string.Empty;

		if (active == null)
			return string.Empty;

		// Do caller already have an instance of ResourceManager variable?
		LanguageElement scope = active.GetParentMethodOrAccessor();
		string resManName = GetExistingResourceManagerName(scope, active);
		if (resManName != string.Empty)
		{
			useExistringManager = true;
			return resManName;
		}

		string resName = CodeRush.Strings.Get("FormatLocalName", STR_ResourceManagerName);
		return NameCollision.GetUniqueName(scope, LanguageElementType.InitializedVariable, resName, false);
	}
	SourcePoint GetResourceManagerVarPoint(PrimitiveExpression active)
	{
		if (active == null)
			return SourcePoint.Empty;

		// Get Caller's beginning
		LanguageElement scope = active.GetParentMethodOrAccessor();
		if (scope != null)
		{
			if (scope.NodeCount > 0)
			{
				LanguageElement node = (LanguageElement) scope.Nodes[0];
				return node.Range.Start;
			}
		}

		// Find statement which contains string literal.
		LanguageElement statement = active.GetParentStatementOrVariable();
		if (statement == null)
			return SourcePoint.Empty;

		// Climb up the chain of statements until we find one that stars at the start of the line.
		LanguageElement actualStatement = statement;

		while (statement.CompletesPrevious)
		{
			actualStatement = statement.PreviousCodeSibling;
			statement = actualStatement;
		}
		if (statement.Parent is ParentingStatement)
		{
			// check for WHILE(...) {} and IF(...){} statements
			ParentingStatement parentingStatement = (ParentingStatement)statement.Parent;
			if (parentingStatement.HasBlock == false)
				return parentingStatement.Range.Start;
		}

		// We found a statement that starts at the start of the line.
		// Resource manager variable will be inserted at the start of that statement.
		return actualStatement.Range.Start;
	}
	string GetResourceNamespaceFromDesigner(out bool hasResType)
    {
		hasResType = false;
		string result = string.Empty;
			
		string resClassName = System.IO.Path.GetFileNameWithoutExtension(this.ResourceInfo.ResourceFilePath);
		if (string.IsNullOrEmpty(resClassName))
			return result;

            string resFileDir = System.IO.Path.GetDirectoryName(this.ResourceInfo.ResourceFilePath);

            string designerFileName = resClassName + ".Designer";
		SourceFile designerFile = null;

		// Find .Designer.cs
		ProjectElement project = CodeRush.Source.ActiveProject;
		if (project != null)
		{
			foreach(SourceFile file in project.AllFiles)
			{
                    if (System.IO.Path.GetFileName(file.Name).StartsWith(designerFileName))
                    {
                        if (resFileDir == System.IO.Path.GetDirectoryName(file.Name))
                        {
					designerFile = file;
					break;
				}
			}
		}
            }

		// find namespace
		TypeDeclaration rootType = GetResType(resClassName, designerFile);
		if (rootType != null)
		{  
			Namespace ns = rootType.GetParentNamespace();
			if (ns != null)
				result = ns.Name;

			hasResType = true;
		}

		return result;
	}
	TypeDeclaration GetResType(string resName, SourceFile designerFile)
	{
		if (string.IsNullOrEmpty(resName) || (designerFile == null))
			return null;

		foreach (TypeDeclaration type in designerFile.AllTypes)
		{
			if (type.Name == resName)
				return type;
		}

		return null;
	}
	  
	string GetResourceNamespace(EnvDTE.ProjectItem resItem, PrimitiveExpression active, LanguageElement fileNode)
	{
		// If someone creates resource manually which doesn't have 'custom tool' property, we'll get
		// null if we'll use ResourceItem. So, pass calling code project item and try to infer
		// resource namespace from the calling code!
		string result = GetDefaultNamespace(active);
		if (resItem == null)
			return result;
 			
		try
		{
			if (!SourceModelUtils.IsRazorFile(fileNode as ISourceFile) && resItem.Document != null && System.IO.Path.GetDirectoryName(resItem.Document.FullName).EndsWith("Properties"))
			{
				return result;
			}
		}
		catch (Exception ex)
		{
			Log.SendException(ex);
		}

		EnvDTE.Project activeProject = EnvDTEHelper.GetActiveEnvDTEProject();
		if (activeProject != null)
		{			
            if (EnvDTEUtils.IsWebProject(activeProject) || EnvDTEUtils.IsWebAppProject(activeProject) || EnvDTEHelper.HasWebResourcesFolder() || EnvDTEHelper.IsWebSite)
			{
				result = "Resources";
				return result;
			}				
		}

		// If file's 'namespace' property is set we'll want to use it.
		try
		{
			EnvDTE.Property prop = resItem.Properties.Item("CustomToolNamespace");
			if (prop != null)
				result = prop.Value.ToString();
		}
		catch (Exception ex)
		{
			Log.SendException(ex);
		}

		bool hasResType = false;
		if (CodeRush.StrUtil.IsNullOrEmpty(result))
			result = GetResourceNamespaceFromDesigner(out hasResType);

		if (CodeRush.StrUtil.IsNullOrEmpty(result) && !hasResType)
			result = "Properties";
				
		return result;
	}
	string GetDefaultNamespace(PrimitiveExpression active)
	{
		if (active == null)
			return "Properties";

		Namespace ns = active.GetParentNamespace();
		if (ns == null)
			return "Properties";

		ProjectElement project = active.Project as ProjectElement;
		if ((project == null) || (string.IsNullOrEmpty(project.DefaultNamespace)))
			return "Properties";
			
		if (ns.FullName.StartsWith(project.DefaultNamespace))
			return "Properties";
			
		// the default namespace differs from current caller's namespace
		return string.Format("{0}{1}{2}", project.DefaultNamespace, CodeRush.Language.TypeAccessOperator, "Properties");
	}
	string GetResourceRootName()
	{
		string resClassName = System.IO.Path.GetFileNameWithoutExtension("Resources.resx");		
		ProjectElement project = CodeRush.Source.ActiveProject;
		if (project == null)
			return resClassName;			

		string projectName = project.Name;
		string projectDir = System.IO.Path.GetDirectoryName(project.FilePath);

		if (this.ResourceInfo.ResourceFilePath != null)
		{
			resClassName = this.ResourceInfo.ResourceFilePath.Replace(projectDir + System.IO.Path.DirectorySeparatorChar, string.Empty);

			string resExt = System.IO.Path.GetExtension(this.ResourceInfo.ResourceFilePath);
			resClassName = resClassName.Substring(0, resClassName.Length - resExt.Length);

			resClassName = resClassName.Replace(System.IO.Path.DirectorySeparatorChar, '.');
		}

		return string.Format("{0}.{1}", projectName, resClassName);
	}
	string GetResourceValue(PrimitiveExpression activeString)
	{
		string result = string.Empty;
		if (activeString == null)
			return result;

		object activeStringPrimValue = activeString.PrimitiveValue;
			
		if (activeStringPrimValue == null)
			return result;

		result = activeStringPrimValue.ToString();

		if (activeString.IsVerbatimStringLiteral)
		{
			result = result.Replace("\"\"", "\"");
		}
		else
		{
			result = result.Replace("\\r", "\r");
			result = result.Replace("\\n", "\n");
			result = result.Replace("\\\"", "\"");

			if (CodeRush.Language.IsBasic)
				result = result.Replace("\"\"", "\"");
		}

		return result;
	}
	void InsertGetResourceStringCall(EnvDTE.ProjectItem resItem, TextDocument document, PrimitiveExpression active, string resName, string resManagerName, bool useSimpleResourceCall, FileSourceRangeCollection linkRanges)
	{
		if ((document == null) || (active == null) || (CodeRush.StrUtil.IsNullOrEmpty(resName)))
			return;

		string getStringCall = GetResourceGetStringCall(resItem, active, document, resManagerName, resName, useSimpleResourceCall);

		if (_ExtractToResourceType == ExtractToResourceType.SingleInstance)
		{
			SourceRange extractedStringRange = active.Range;
			document.Activate();
			document.DeleteText(extractedStringRange);

			FileChange fileChange = new FileChange(document.FileNodeWithoutParse.Name, extractedStringRange.Start, getStringCall);
			FileChangeCollection fileChanges = new FileChangeCollection();
			fileChanges.Add(fileChange);

			FileSourceRangeCollection fileChangeRanges = CodeRush.File.ChangeFile(document.FileNodeWithoutParse.Name, fileChanges);
			linkRanges.AddRange(fileChangeRanges);
		}
		else
		{
			ReplaceAllInstancesToGetResourceCall(document, active, getStringCall, linkRanges);
		}
	}
	void InsertResourceManagerVar(TextDocument document, PrimitiveExpression active, SourcePoint varPoint, string resManagerName, bool useSimpleResourceCall, bool useExistingManager)
	{
		if (useSimpleResourceCall)
			return;

		if (useExistingManager)
			return;

		if ((document == null) || (active == null) || (CodeRush.StrUtil.IsNullOrEmpty(resManagerName)))
			return;

		// Insert ResourceManager code
		document.Activate();
		string initializerCode = GetResourceManagerVarCode(active, resManagerName);
		SourceRange varRange = document.InsertText(varPoint, initializerCode);
		document.Format(new SourceRange(varRange.Start, varRange.End.OffsetPoint(1, 1)));
	}
	bool IsValidResourceManagerVariable(InitializedVariable var, string resRootName, string resManAssembly)
	{
		if ((var == null) || (CodeRush.StrUtil.IsNullOrEmpty(resRootName)) || (CodeRush.StrUtil.IsNullOrEmpty(resManAssembly)))
			return false;

		if (var.MemberType != STR_ResourceManager)
			return false;

		ObjectCreationExpression objectCreation = var.Expression as ObjectCreationExpression;
		if (objectCreation == null)
			return false;

		ExpressionCollection arguments = objectCreation.Arguments;
		if ((arguments == null) || (arguments.Count != 2))
			return false;

        if (((string)arguments[0].ToString()).IndexOf(resRootName) >= 0 && (string)arguments[1].ToString() == resManAssembly)
			return true;

		return false;
	}
	bool ShouldUseSimpleResourceCall()
	{
		string designerCSFilePath = EnvDTEHelper.GetDesignerFilePath(this.ResourceInfo.ResourceFilePath);

		SourceFile designerSourceFile = GetFileFromProject(designerCSFilePath);
		if (designerSourceFile == null)
			return false;

		if (CodeRush.VSSettings.VersionGreaterThan(VisualStudioVersion.VS2005) == false)
			return false;

		string resClassName = System.IO.Path.GetFileNameWithoutExtension(this.ResourceInfo.ResourceFilePath);
		TypeDeclaration resType = GetResType(resClassName, designerSourceFile);
		if (resType == null)
			return false;

		return resType.FindChildByName(STR_ResourceManager) != null;
	}
	void ReplaceAllInstancesToGetResourceCall(TextDocument document, PrimitiveExpression active, string getStringCall, FileSourceRangeCollection linkRanges)
	{
		if ((document == null) || (active == null) || (CodeRush.StrUtil.IsNullOrEmpty(getStringCall)))
			return;

		LanguageElement scope = active.GetParentMethodOrAccessor();

		ArrayList matches = CodeRush.Refactoring.FindAllPrimitiveExpressions(scope, active.Name);
		if (matches == null)
			return;

		document.Activate();
		
		for (int i = matches.Count - 1; i >= 0; i--) 
		{
			SourceRange range = ((LanguageElement)matches[i]).Range;
			document.DeleteText(range);

			FileChange fileChange = new FileChange(document.FileNodeWithoutParse.Name, range.Start, getStringCall);
			FileChangeCollection fileChanges = new FileChangeCollection();
			fileChanges.Add(fileChange);

			FileSourceRangeCollection fileChangeRanges = CodeRush.File.ApplyChanges(fileChanges, false, true);
			linkRanges.AddRange(fileChangeRanges);
		}

		return;
	}
	ResourceInfo ResourceInfo
	{
		get
		{
			if (_ResourceInfo == null)
				_ResourceInfo = new ResourceInfo();

			return _ResourceInfo;
		}
	}
	void DeclareNamespaceReferences(bool useSimpleResourceCall)
	{
		if (useSimpleResourceCall)
			return;

		string opString = CodeRush.Language.TypeAccessOperator;
		CodeRush.Source.DeclareNamespaceReference("System" + opString + "Resources");
		CodeRush.Source.DeclareNamespaceReference("System" + opString + "Reflection");
	}
	private void ModifyCallingCode(EnvDTE.ProjectItem resItem, TextDocument document, PrimitiveExpression active, string resName, FileSourceRangeCollection linkRanges)
	{
		if ((resItem == null) || (document == null) || (active == null) || (CodeRush.StrUtil.IsNullOrEmpty(resName)))
			return;

		bool useSimpleResourceCall = this.ShouldUseSimpleResourceCall();
		SourcePoint resourceManagerVarPoint = GetResourceManagerVarPoint(active);

		bool useExistingManager;
		string resourceManagerVarName = GetResourceManagerVarName(active, useSimpleResourceCall, out useExistingManager);
		InsertGetResourceStringCall(resItem, document, active, resName, resourceManagerVarName, useSimpleResourceCall, linkRanges);
		InsertResourceManagerVar(document, active, resourceManagerVarPoint, resourceManagerVarName, useSimpleResourceCall, useExistingManager);
			  
		DeclareNamespaceReferences(useSimpleResourceCall);
	}
		EnvDTE.ProjectItem ExtractString(TextDocument document, PrimitiveExpression active, string filePath, FileSourceRangeCollection linkRanges, out string resName)
		{		
 		ProjectElement project = CodeRush.Source.Active.Project as ProjectElement;
			EnvDTE.ProjectItem resProject = EnvDTEHelper.GetResourceProjectItem(this.ResourceInfo, null, filePath);

			// Save the current code. If we have active designer form, there is this pesky
			// race condition: if form's property is changed after we get'em and save'em, 
			// our strings are squashed by the designer when it flushs its dirty predecate.
			string resDocumentFilePath = EnvDTEHelper.GetResourceProjectItemFilePath(resProject);
			DevExpress.CodeRush.Core.Document resDoc = DevExpress.CodeRush.Core.CodeRush.Documents[resDocumentFilePath];
			if (resDoc != null)
				resDoc.Save();

            resName = string.Empty;

            SourceFile resSourceFile = EnvDTEHelper.GetResourceSourceFile(this.ResourceInfo);
            if (resSourceFile == null)
            {
				Log.SendErrorWithStackTrace("Can't find resource file.");
                return null;
            }

			// Add new entry into XML and save document
			System.Xml.XmlDocument resXmlDoc = ResXHelper.LoadResourceXmlDocument(this.ResourceInfo.ResourceFilePath);
			if (resXmlDoc == null)
			{
				Log.SendErrorWithStackTrace("Can't obtain XmlDocument for resource file.");
				return null;
			}
			resName = ResXHelper.GetResourceName(resXmlDoc, active);
			string linkedResName = DevExpress.ZenmeRix.Constants.TextCommands.MultiLink(resName);
			string resValue = GetResourceValue(active);
			string resComment = GetResourceDescription(linkedResName);

			// add new resource string
			FileSourceRangeCollection resStringRanges = ResXHelper.AddStringResource(resProject, resSourceFile, resXmlDoc, linkedResName, resValue, resComment);
			linkRanges.AddRange(resStringRanges);
			if (EnvDTEHelper.IsWebSite)
			{
                if (resDoc != null)
                    resDoc.Close(EnvDTE.vsSaveChanges.vsSaveChangesYes);
			}
			else
			{
				EnvDTEHelper.RunCustomTool(resProject);
			}
						
			// repair caller code
			ModifyCallingCode(resProject, document, active, resName, linkRanges);

			// !!!! File parse status changes here. Don't reference any old cached values. !!!

			// Save 
			_ProjectItemRef = new System.WeakReference(resProject);

            EnvDTEHelper.RunCustomTool(resProject);

			// The file that was just modified is the resource designer. 
			// Make sure everyone knows about it.
            SourceFile designerFile = project.FindDiskFile(EnvDTEHelper.GetDesignerFilePath(this.ResourceInfo.ResourceFilePath));
            if (designerFile != null)
                designerFile.Invalidate(); 

			return resProject;
		}
		void ExtractStringToResource(TextDocument document, PrimitiveExpression active, string filePath)
		{
			string resName = string.Empty;

            FileSourceRangeCollection linkRanges = new FileSourceRangeCollection();
			EnvDTE.ProjectItem projItem = ExtractString(document, active, filePath, linkRanges, out resName);
			SetUpLinkedIdentifiers(projItem, linkRanges, resName);
		}
	void SetUpLinkedIdentifiers(EnvDTE.ProjectItem resProjectItem, FileSourceRangeCollection linkRanges, string resName)
	{
		if ((resProjectItem == null) || (linkRanges == null) || (string.IsNullOrEmpty(resName)))
			return;

		// get values for designer section
		FileSourceRangeCollection designerLinkRanges = SetLIDsInDesigner(resName);
		linkRanges.AddRange(designerLinkRanges);

		// set LIDs
        ResXHelper.SetupLinkedIdentifiers(linkRanges);
        ResXHelper.SelectActiveLinkedIdentifier();
	}
	FileSourceRangeCollection SetLIDsInDesigner(string resName)
	{
		// Find position for 'GetString()' LID

		// NOTE: at this point document file has been saved and loaded as DOM.
		CodeRush.Source.ParseIfTextChanged(); // need up-to-date DOM and cursor position. 
		LanguageElement activeElement = CodeRush.Source.Active;
        FileSourceRangeCollection result = new FileSourceRangeCollection();
        if (ShouldUseSimpleResourceCall() == false)
        {
		// resource manager var initializer expression argument.
            IElement resNameStringExpression = ResXHelper.GetResNameExpression(activeElement, resName);
			if (resNameStringExpression == null)
				return result;

            FileSourceRange resNameStringRange = ResXHelper.GetFileSourceRange(resNameStringExpression, true);
            result.Add(resNameStringRange);
        }
        else
        {
		// resource property getter and resource prop name
            IPropertyElement resProp = ResXHelper.GetResProperty(activeElement);
			if (resProp == null)
				return result;

            IElement resStringExpression = ResXHelper.GetResNameExpression(resProp, resName);
			if (resStringExpression == null)
				return result;

            FileSourceRange resPropRange = ResXHelper.GetFileSourceRange(resProp);
            FileSourceRange resNameStringRange = ResXHelper.GetFileSourceRange(resStringExpression, true);

			if ((resNameStringRange == null) || (resPropRange == null))
				return result;

            result.Add(resPropRange);
            result.Add(resNameStringRange);
        }

        return result;
    } 
	void ApplyRefactoring(TextDocument document, LanguageElement active, string filePath)
	{
		if (document == null)
		{
			Log.SendErrorWithStackTrace("Active TextDocument is null.");
			return;
		}

		// Get literal expression object from the model
		PrimitiveExpression activeString = GetActiveStringExpression(active);
		if (activeString == null)
		{
			Log.SendErrorWithStackTrace("Active string expression is null.");
			return;
		}

		ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpExtractString.DisplayName, true);
        IMultiLidContainerGroup lidGroup = CodeRush.LinkedIdentifiers.OpenMultiLidContainerGroup();
        try
		{
            ExtractStringToResource(document, activeString, filePath);

        }
		finally
		{
            lidGroup.Close();
			compoundAction.Close();

			_ResourceInfo = null; // clear cache
		}
	}

	private void rpExtractString_LanguageSupported(LanguageSupportedEventArgs ea)
	{
		string language = ea.LanguageID;

		ea.Handled = (language != "JavaScript") && (language != "C/C++") && (language != "JScript");
	}

	private void rpExtractString_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
	{
		ea.Availability = GetAvailability(ea, ExtractToResourceType.SingleInstance);
	}

	private void rpExtractStringRA_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
	{
		ea.Availability = GetAvailability(ea, ExtractToResourceType.AllInstances);
	}

	private void rpExtractString_Apply(object sender, ApplyContentEventArgs ea)
	{
		_ExtractToResourceType = ExtractToResourceType.SingleInstance;
		string targetResFilePath = MenuHelper.GetTargetResourceFilePath(ea.SelectedSubMenuItem);
		ApplyRefactoring(ea.TextDocument, ea.Element, targetResFilePath);
	}

	private void rpExtractStringRA_Apply(object sender, ApplyContentEventArgs ea)
	{
		_ExtractToResourceType = ExtractToResourceType.AllInstances;
		string targetResFilePath = MenuHelper.GetTargetResourceFilePath(ea.SelectedSubMenuItem);
		ApplyRefactoring(ea.TextDocument, ea.Element, targetResFilePath);
	}
	void PreparePreview(PrepareContentPreviewEventArgs ea, ExtractToResourceType extractType)
	{
		PrimitiveExpression activeString = GetActiveStringExpression(ea.Element);
		if (activeString == null)
			return;

		SourceRangeCollection ranges = new SourceRangeCollection();
		if (extractType == ExtractToResourceType.AllInstances)
		{
			LanguageElement scope = ea.MethodOrPropertyAccessor;
			ArrayList primitives = CodeRush.Refactoring.FindAllPrimitiveExpressions(scope, activeString.Name);
			if (primitives == null)
				return;

			for (int i = primitives.Count - 1; i >= 0; i--) 
			{
				LanguageElement node = (LanguageElement) primitives[i];
				ranges.Add(node.Range.Clone());
			}
		}
		else
		{
			ranges.Add(activeString.Range.Clone());
		}
 
		foreach (SourceRange range in ranges) 
		{
			ea.AddInsertSymbol(range.Top);
			ea.AddStrikethrough(range);
		}
	}

	private void rpExtractString_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
	{
		PreparePreview(ea, ExtractToResourceType.SingleInstance);
	}

	private void rpExtractStringRA_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
	{
		PreparePreview(ea, ExtractToResourceType.AllInstances);
	}

	private void ExtractStringToResourcePlugIn_OptionsChanged(OptionsChangedEventArgs ea)
	{
		if (ea.OptionsPages.Contains(typeof(OptExtractStringToResource)))
			LoadOptions();
	}
	private ExtractStringToResourceOptions Options
	{
		get
		{
			if (_Options == null)
				LoadOptions();

			return _Options;
		}
	}
	void LoadOptions()
	{
		_Options = OptExtractStringToResource.LoadOptions();
	}
}
}
