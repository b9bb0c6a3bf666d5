/*
 * Serves the user guide's content pages and two commands. Named content providers turn page
 * requests into HTML. Most pages are built directly from the environment's actions, text commands,
 * context providers and string providers. A class page is built by reflection instead: the type is
 * resolved by name, first through Type.GetType and then in a fixed table of install-folder
 * assemblies and namespaces. Its public properties, events and methods are paired with XML-doc
 * summaries through readers keyed by assembly code base. The resulting Tag tree is turned into
 * HTML by an XSL file. Settings, read at construction and on every options change, decide whether
 * hidden and inherited members appear, and every log level raised on entry is lowered again in a
 * finally block.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using System.Text;
using System.Collections;
using System.Collections.Specialized;
using System.Xml;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;
using DevExpress.CodeRush.Extensions;
using System.Xml.XPath;
using EnvDTE;
using System.Web;
using DevExpress.CodeRush.Menus;
using System.Xml.Xsl;
using DevExpress.CodeRush.Diagnostics.General;
using Action = DevExpress.CodeRush.Core.Action;

namespace BriteLio
{
	/// <summary>
	/// Both constructors call InitializeComponent and then Initialize, so every action and content
	/// provider is wired, and the settings flags and doc readers exist, before any page is
	/// requested.
	/// </summary>
	public class UserGuidePlugIn : StandardPlugIn
	{
		/// <summary>
		/// Name of the root element of a class page's Tag tree, which is the tree handed to the
		/// stylesheet.
		/// </summary>
		const string STR_Classdoc = "classdoc";
		/// <summary>
		/// Used both as the element name of the class node and as the request parameter key that
		/// holds the class name (see cntClassDoc_GetContent).
		/// </summary>
		const string STR_Class = "class";
		/// <summary>
		/// Header image names passed to Html.GetTitleTable by the matching detail pages.
		/// </summary>
		const string STR_ActionImg = "HdrImg_Action.gif";
		const string STR_ContextProviderImg = "HdrImg_ContextProvider.gif";
		const string STR_StringProviderImg = "HdrImg_StringProvider.gif";
		const string STR_TextCommandImg = "HdrImg_TextCommand.gif";
		/// <summary>
		/// Separator image appended at the end of the command and context provider pages.
		/// </summary>
		const string STR_GradientLineImg = "LightBlueGradientLine.gif";

		public UserGuidePlugIn()
		{
			InitializeComponent();
			Initialize();
		}
		/// <summary>
		/// Designer constructor: adds this component to the container, then runs the same
		/// initialization as the default constructor.
		/// </summary>
		public UserGuidePlugIn(System.ComponentModel.IContainer container) {
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);
			InitializeComponent();
			Initialize();
		}
		/// <summary>
		/// Builds the assembly search table, copies settings into the show flags, and creates an
		/// empty doc reader collection. The flags must be set here because BuildOptionsXml and the
		/// member builders read the fields, not the Settings object.
		/// </summary>
		private void Initialize()
		{
			InitializeKnownAssemblies();

			//Init settings
			LoadTutorialSettings();

			_DocReaders = new XmlDocReaderCollection();
		}

		/// <summary>
		/// Maps each assembly file name, relative to the install path, to namespace prefixes tried
		/// for short class names. A name such as "Action" is first tried as given in an assembly,
		/// and only then as "DevExpress.CodeRush.Core.Action",
		/// "DevExpress.CodeRush.Core.BubbleHints.Action" and so on.
		/// </summary>
		private void InitializeKnownAssemblies()
		{
			_SearchAssemblies = new Hashtable();

			StringCollection namespaces = null;

			//CodeRush.Core.dll
			namespaces = new StringCollection();
			namespaces.Add("DevExpress.CodeRush.Core");
			namespaces.Add("DevExpress.CodeRush.Core.BubbleHints");
			namespaces.Add("DevExpress.CodeRush.Core.BubbleHints.Design");
			namespaces.Add("DevExpress.CodeRush.Core.Design");
			namespaces.Add("DevExpress.CodeRush.Core.Interop");
			namespaces.Add("DevExpress.CodeRush.Core.Interop.OLE");
			namespaces.Add("DevExpress.CodeRush.Core.Interop.VSIP");
			namespaces.Add("DevExpress.CodeRush.Core.Interop.VSIP.Helpers");
			// Hashtable.Add throws on a duplicate key, so each assembly file name can appear only
			// once in the table.
			_SearchAssemblies.Add("DevExpress.CodeRush.Core.dll", namespaces);

			//CodeRush.PlugInCore.dll
			namespaces = new StringCollection();
			namespaces.Add("DevExpress.CodeRush.PlugInCore");
			namespaces.Add("DevExpress.CodeRush.PlugInCore.Design");
			_SearchAssemblies.Add("DevExpress.CodeRush.PlugInCore.dll", namespaces);

			//ZenmeRix.Parser.dll
			namespaces = new StringCollection();
			namespaces.Add("DevExpress.CodeRush.StructuralParser");
			_SearchAssemblies.Add("DevExpress.ZenmeRix.Parser.dll", namespaces);

			//CodeRush.Extensions.dll
			namespaces = new StringCollection();
			namespaces.Add("DevExpress.CodeRush.Extensions");
			_SearchAssemblies.Add("DevExpress.CodeRush.Extensions.dll", namespaces);
		}

		/// <summary>
		/// Each component is created, then set up between BeginInit and EndInit while its
		/// properties and handlers are assigned. Each content provider registers under its
		/// ContentName, and its GetContent handler fills ea.Result with the HTML for that content.
		/// </summary>
		private void InitializeComponent() {
			this.actShowUserGuide = new DevExpress.CodeRush.Core.Action();
			this.testContentProvider = new DevExpress.CodeRush.Extensions.TutorialContentProvider();
			this.actRefreshTutorial = new DevExpress.CodeRush.Core.Action();
			this.cntClassDoc = new DevExpress.CodeRush.Extensions.TutorialContentProvider();
			this.cntAllCodeRushCommands = new DevExpress.CodeRush.Extensions.TutorialContentProvider();
			this.cntCommandDoc = new DevExpress.CodeRush.Extensions.TutorialContentProvider();
			this.cntTextCommandDoc = new DevExpress.CodeRush.Extensions.TutorialContentProvider();
			this.cntAllTextCommands = new DevExpress.CodeRush.Extensions.TutorialContentProvider();
			this.cntAllContexts = new DevExpress.CodeRush.Extensions.TutorialContentProvider();
			this.cntAllStringProviders = new DevExpress.CodeRush.Extensions.TutorialContentProvider();
			this.cntContextProviderDoc = new DevExpress.CodeRush.Extensions.TutorialContentProvider();
			this.cntStringProviderDoc = new DevExpress.CodeRush.Extensions.TutorialContentProvider();
			((System.ComponentModel.ISupportInitialize)(this.actShowUserGuide)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.testContentProvider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefreshTutorial)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cntClassDoc)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cntAllCodeRushCommands)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cntCommandDoc)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cntTextCommandDoc)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cntAllTextCommands)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cntAllContexts)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cntAllStringProviders)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cntContextProviderDoc)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cntStringProviderDoc)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// actShowUserGuide
			// 
			this.actShowUserGuide.ActionName = "ShowUserGuide";
			this.actShowUserGuide.ButtonText = "User &Guide...";
			this.actShowUserGuide.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.HelpMenuPopup;
			this.actShowUserGuide.Description = "Displays the CodeRush User Guide";
			this.actShowUserGuide.ImageBackColor = System.Drawing.Color.Empty;
			this.actShowUserGuide.ImageIndex = 397;
			Parameter actShowUserGuidePagePath = new Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			actShowUserGuidePagePath.DefaultValue = "";
			actShowUserGuidePagePath.Description = "The path to the page to show after the user guide is opened.\r\nThe path could be" +
				" interpreted in two ways: as a path to *.htm file or as a path in the User Guid" +
				"e tree structure.";
			actShowUserGuidePagePath.Name = "PagePath";
			actShowUserGuidePagePath.Optional = true;
			this.actShowUserGuide.Parameters.Add(actShowUserGuidePagePath);
			this.actShowUserGuide.Position = 3;
			this.actShowUserGuide.ToolbarItem.ButtonIsPressed = false;
			this.actShowUserGuide.ToolbarItem.Image = null;
			this.actShowUserGuide.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdShowTutorial_Execute);
			// 
			// testContentProvider
			// 
			this.testContentProvider.ContentName = "test";
			this.testContentProvider.Description = "";
			this.testContentProvider.Register = true;
			this.testContentProvider.GetContent += new DevExpress.CodeRush.Extensions.TutorialContentEventHandler(this.testContentProvider_GetContent);
			// 
			// actRefreshTutorial
			// 
			this.actRefreshTutorial.ActionName = "ReloadUserGuidePage";
			this.actRefreshTutorial.ButtonText = "Reload User Guide Page";
			this.actRefreshTutorial.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actRefreshTutorial.Description = "Reloads the active page in the User Guide.";
			this.actRefreshTutorial.ImageBackColor = System.Drawing.Color.Empty;
			this.actRefreshTutorial.ToolbarItem.ButtonIsPressed = false;
			this.actRefreshTutorial.ToolbarItem.Image = null;
			this.actRefreshTutorial.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdReloadTutorial_Execute);
			// 
			// cntClassDoc
			// 
			this.cntClassDoc.ContentName = "ClassDoc";
			this.cntClassDoc.Description = "";
			this.cntClassDoc.Register = true;
			this.cntClassDoc.GetContent += new DevExpress.CodeRush.Extensions.TutorialContentEventHandler(this.cntClassDoc_GetContent);
			// 
			// cntAllCodeRushCommands
			// 
			this.cntAllCodeRushCommands.ContentName = "AllCodeRushCommands";
			this.cntAllCodeRushCommands.Description = "";
			this.cntAllCodeRushCommands.Register = true;
			this.cntAllCodeRushCommands.GetContent += new DevExpress.CodeRush.Extensions.TutorialContentEventHandler(this.cntAllCodeRushCommands_GetContent);
			// 
			// cntCommandDoc
			// 
			this.cntCommandDoc.ContentName = "CommandDoc";
			this.cntCommandDoc.Description = "";
			this.cntCommandDoc.Register = true;
			this.cntCommandDoc.GetContent += new DevExpress.CodeRush.Extensions.TutorialContentEventHandler(this.cntCommandDoc_GetContent);
			// 
			// cntTextCommandDoc
			// 
			this.cntTextCommandDoc.ContentName = "TextCommandDoc";
			this.cntTextCommandDoc.Description = "";
			this.cntTextCommandDoc.Register = true;
			this.cntTextCommandDoc.GetContent += new DevExpress.CodeRush.Extensions.TutorialContentEventHandler(this.cntTextCommandDoc_GetContent);
			// 
			// cntAllTextCommands
			// 
			this.cntAllTextCommands.ContentName = "AllTextCommands";
			this.cntAllTextCommands.Description = "";
			this.cntAllTextCommands.Register = true;
			this.cntAllTextCommands.GetContent += new DevExpress.CodeRush.Extensions.TutorialContentEventHandler(this.cntAllTextCommands_GetContent);
			// 
			// cntAllContexts
			// 
			this.cntAllContexts.ContentName = "AllContexts";
			this.cntAllContexts.Description = "";
			this.cntAllContexts.Register = true;
			this.cntAllContexts.GetContent += new DevExpress.CodeRush.Extensions.TutorialContentEventHandler(this.cntAllContexts_GetContent);
			// 
			// cntAllStringProviders
			// 
			this.cntAllStringProviders.ContentName = "AllStringProviders";
			this.cntAllStringProviders.Description = "";
			this.cntAllStringProviders.Register = true;
			this.cntAllStringProviders.GetContent += new DevExpress.CodeRush.Extensions.TutorialContentEventHandler(this.cntAllStringProviders_GetContent);
			// 
			// cntContextProviderDoc
			// 
			this.cntContextProviderDoc.ContentName = "ContextProviderDoc";
			this.cntContextProviderDoc.Description = "";
			this.cntContextProviderDoc.Register = true;
			this.cntContextProviderDoc.GetContent += new DevExpress.CodeRush.Extensions.TutorialContentEventHandler(this.cntContextProviderDoc_GetContent);
			// 
			// cntStringProviderDoc
			// 
			this.cntStringProviderDoc.ContentName = "StringProviderDoc";
			this.cntStringProviderDoc.Description = "";
			this.cntStringProviderDoc.Register = true;
			this.cntStringProviderDoc.GetContent += new DevExpress.CodeRush.Extensions.TutorialContentEventHandler(this.cntStringProviderDoc_GetContent);
			// 
			// Events
			// 
			this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.UserGuidePlugIn_OptionsChanged);
			((System.ComponentModel.ISupportInitialize)(this.actShowUserGuide)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.testContentProvider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefreshTutorial)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cntClassDoc)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cntAllCodeRushCommands)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cntCommandDoc)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cntTextCommandDoc)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cntAllTextCommands)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cntAllContexts)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cntAllStringProviders)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cntContextProviderDoc)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cntStringProviderDoc)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}

		/// <summary>
		/// Resolves a class name to a Type, or null. Platform assemblies are tried before the
		/// install-folder assemblies, so a name found in both resolves to the platform type. Any
		/// exception is logged and becomes null, which callers treat the same as a class that was
		/// not found.
		/// </summary>
		System.Type RetrieveType(string aClassName)
		{
			LogIncreaseLevel("RetrieveType");

			try
			{
				LogMessage("Trying to get type for {0}", aClassName);

				Type type = null;

				//Search in system assemblies
				type = SearchTypeInSystemAssemblies(aClassName);

				if (type == null)
				{
					LogMessage("Type for {0} was not found in system assemblies, trying CodeRush assemblies.", aClassName);

					//Search in CodeRush assemblies
					type = SearchTypeInKnownAssemblies(aClassName);
					if(Settings.LogMessages && type == null)
					{
						LogMessage("Type for {0} was not found in CodeRush assemblies.", aClassName);
					}
				}

				if(type != null && Settings.LogMessages)
				{
					LogMessage("Type {0} was found in {1}.", type.FullName, type.AssemblyQualifiedName);
				}

				return type;
			}
			catch(Exception e)
			{
				Log.SendException(e);
				return null;
			}
			finally
			{
				LogDecreaseLevel();
			}
		}

		/// <summary>
		/// Type.GetType with throwOnError false and ignoreCase true returns null instead of
		/// throwing. An assembly-unqualified name is searched only in the calling assembly and the
		/// core library, so the second try appends ", System" to name the System assembly;
		/// "System.Uri", for example, is missed by the first call and found by the second.
		/// </summary>
		private Type SearchTypeInSystemAssemblies(string aClassName)
		{
			Type type = null;

			//Search in system assemblies
			type = Type.GetType(aClassName, false, true);
			if (type == null)
			{
				type = Type.GetType(aClassName + ", System", false, true);
			}
			return type;
		}

		/// <summary>
		/// Each assembly is loaded if needed and asked first for the name exactly as given, then
		/// for each namespace + "." + name; every lookup ignores case. Assemblies that fail to load
		/// are skipped. Hashtable key order is not defined, so when several assemblies could match,
		/// which one is tried first is not fixed. Returns null when nothing matches.
		/// </summary>
		private Type SearchTypeInKnownAssemblies(string aClassName)
		{
			Type type = null;

			foreach (string assemblyName in _SearchAssemblies.Keys)
			{
				Assembly assembly = LoadKnownAssemblyIfNeeded(assemblyName);
				if (assembly == null)
					continue;

				// Check if type was passed fully qualified
				type = assembly.GetType(aClassName, false, true);
				if (type != null)
					return type;

				StringCollection namespaces = (StringCollection)_SearchAssemblies[assemblyName];
				foreach (string ns in namespaces)
				{
					string className = ns + "." + aClassName;
					type = assembly.GetType(className, false, true);
					if (type != null)
					{
						LogMessage("Type {0} was found inside {1} namespace.", type.FullName, ns);
						return type;
					}
				}
			}
			return type;
		}

		/// <summary>
		/// Two names match only if both are present and their full display names (name, version,
		/// culture, public key token) are equal, so a different version of the same file does not
		/// count as already loaded.
		/// </summary>
		bool AssemblyNamesMatch(AssemblyName firstName, AssemblyName secondName)
		{
			if (firstName == null || secondName == null)
				return false;

			//compare fully assembly display name
			if (firstName.FullName != secondName.FullName)
				return false;

			return true;
		}

		/// <summary>
		/// Throws if the file is missing; LoadKnownAssemblyIfNeeded catches that. Reads the file's
		/// AssemblyName without loading the file, then returns the first assembly already loaded in
		/// this AppDomain whose display name matches, or null.
		/// </summary>
		Assembly FindLoadedAssembly(string assemblyFile)
		{
			if (!File.Exists(assemblyFile))
				throw new Exception(string.Format("Assembly file {0} does not exists!", assemblyFile));

			AssemblyName assemblyName = AssemblyName.GetAssemblyName(assemblyFile);
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			if (assemblies == null || assemblies.Length == 0)
				return null;

			for (int i = 0; i < assemblies.Length; i++)
			{
				AssemblyName currentAssemblyName = assemblies[i].GetName();
				if (AssemblyNamesMatch(currentAssemblyName, assemblyName))
					return assemblies[i];
			}

			return null;
		}


		/// <summary>
		/// Builds the full path from the install folder and reuses a loaded copy when one matches,
		/// so LoadFrom runs only for assemblies not yet in the AppDomain. Any failure, including a
		/// missing file or empty name, yields null, and a thrown exception is logged.
		/// </summary>
		Assembly LoadKnownAssemblyIfNeeded(string assemblyName)
		{
			Assembly assembly = null;

			try
			{
				if (assemblyName == null || assemblyName.Length == 0)
					return null;

				string assemblyFile = Path.Combine(CodeRush.Options.Paths.InstallPath, assemblyName);
				assembly = FindLoadedAssembly(assemblyFile);

				if (assembly == null)
				{
					LogMessage("Assembly {0} was not found among loaded assemblies, trying to load it.", assemblyFile);
					assembly = Assembly.LoadFrom(assemblyFile);
				}
				else
				{
					LogMessage("Assembly {0} was already loaded.", assembly.FullName);
				}
			}
			catch (Exception e)
			{
				Log.SendException(e);
			}

			return assembly;
		}

		/// <summary>
		/// The storage object is disposed as soon as the settings are read. The section-link and
		/// member-link flags are always false here; only the inherited and hidden flags follow the
		/// saved settings.
		/// </summary>
		void LoadTutorialSettings()
		{
			using (DecoupledStorage storage = OptUserGuide.Storage)
			{
				Settings.LoadFrom(storage);
			}
			_ShowSectionLinks = false;
			_ShowMemberLinks = false;
			_ShowInheritedMembers = Settings.ShowInheritedMembers;
			_ShowHiddenMembers = Settings.ShowHiddenMembers;
		}

		#region Event Handlers
		/// <summary>
		/// Re-reading the settings makes pages built afterwards use the new flags; this handler
		/// does not rebuild pages already shown.
		/// </summary>
		void UserGuidePlugIn_OptionsChanged(OptionsChangedEventArgs ea)
		{
			LoadTutorialSettings();
			UserGuideLogHelper.ReloadSettings();
		}
		#endregion

		/// <summary>
		/// Readers are looked up by an assembly's CodeBase. With no reader for that assembly the
		/// result is null, and the member builders then emit an empty doc element.
		/// </summary>
		private XmlDocItem GetDocItem(string name, string assembly)
		{
			XmlDocReader reader = _DocReaders[assembly];
			if (reader != null)
			{
				return reader[name];
			}
			return null;
		}

		/// <summary>
		/// Builds one parameter element. lastParam is "true" only for the parameter at
		/// indexOfLastParam, so for a method (a, b, c) only c, at position 2, is marked. FullName
		/// is null for a generic parameter type, so the short Name is used instead.
		/// </summary>
		private Tag GetParameterXMLTag(ParameterInfo parameterInfo, int indexOfLastParam, Tag aDocItem)
		{
			string lastParam = "";
			if (parameterInfo.Position == indexOfLastParam)
			{
				lastParam = "true";
			}
			else
			{
				lastParam = "false";
			}
			string paramTypeName = GetTypeName(parameterInfo.ParameterType.FullName != null ? parameterInfo.ParameterType.FullName : parameterInfo.ParameterType.Name);

			// The doc element is always added; it stays empty when the XML docs hold no entry for
			// this parameter.
			Tag docTag = new Tag("doc");
			if (aDocItem != null)
				docTag.InnerTags.Add(aDocItem);

			Tag parameter = new Tag("parameter");
			parameter.Attributes["name"] = parameterInfo.Name;
			parameter.Attributes["image"] = GetParameterImageName(parameterInfo);
			parameter.Attributes["type"] = GetSimpleTypeName(paramTypeName);
			parameter.Attributes["link"] = TypeToLink(parameterInfo.ParameterType);
			parameter.Attributes["dispatch"] = GetParameterDispatchString(parameterInfo);
			parameter.Attributes["lastParam"] = lastParam;
			parameter.InnerTags.Add(docTag);

			return parameter;
		}

		/// <summary>
		/// Doc parameter tags are matched to reflected parameters by position, not by name. If the
		/// docs list fewer parameters than the method has, the remaining ones get an empty doc
		/// element. A method without parameters yields an empty parameters element.
		/// </summary>
		private Tag GetParametersXMLTag(MethodInfo methodInfo, XmlDocItem xmlDocItem)
		{
			Tag parameters = new Tag("parameters");

			ParameterInfo[] parameterInfos = methodInfo.GetParameters();
			if (parameterInfos != null)
			{
				int indexOfLastParam = parameterInfos.Length - 1;

				foreach (ParameterInfo parameterInfo in parameterInfos)
				{
					Tag aTag;
					if (xmlDocItem != null && xmlDocItem.Parameters.Count > parameterInfo.Position)
					{
						aTag = xmlDocItem.Parameters[parameterInfo.Position];
					}
					else
						aTag = null;

					Tag parameter;
					parameter = GetParameterXMLTag(parameterInfo, indexOfLastParam, aTag);
					parameters.InnerTags.Add(parameter);
				}
			}
			return parameters;
		}

		/// <summary>
		/// An event's arguments are those of its delegate's Invoke method, so that method is found
		/// and documented like any other method, with its doc key built as in BuildMethodsXml; for
		/// System.EventHandler the key is
		/// "M:System.EventHandler.Invoke(System.Object,System.EventArgs)". Returns null when there
		/// is no handler type or no Invoke method.
		/// </summary>
		private Tag GetEventParamXMLTag(EventInfo aEventInfo)
		{
			if (aEventInfo.EventHandlerType == null)
				return null;

			MemberInfo[] handlerMembers;
			handlerMembers = aEventInfo.EventHandlerType.FindMembers(MemberTypes.Method,
				BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance,
				Type.FilterName, "*");

			if(handlerMembers == null || handlerMembers.Length == 0)
				return null;

			for (int i = 0; i < handlerMembers.Length; i++)
			{
				if ((handlerMembers[i].MemberType == MemberTypes.Method) &&
					(handlerMembers[i] is MethodInfo) && (handlerMembers[i].Name == "Invoke"))
				{
					MethodInfo methodInfo = (MethodInfo)handlerMembers[i];

					string docName = string.Format("M:{0}.{1}{2}", aEventInfo.EventHandlerType.FullName, methodInfo.Name, GetParameters(methodInfo));
					XmlDocItem docItem = GetDocItem(docName, methodInfo.DeclaringType.Assembly.CodeBase);
					return GetParametersXMLTag(methodInfo, docItem);
				}
			}
			return null;
		}

		/// <summary>
		/// A C# out parameter is marked Out but not In and gets ParamOut.gif. One marked both In
		/// and Out, or a by-ref type without Out (a C# ref parameter), gets ParamRef.gif. Every
		/// other parameter gets Param.gif.
		/// </summary>
		string GetParameterImageName(ParameterInfo parameterInfo)
		{
			if (parameterInfo.IsOut)
			{
				if (parameterInfo.IsIn)
					return "ParamRef.gif";
				else
					return "ParamOut.gif";
			}
			else if (parameterInfo.ParameterType.IsByRef)
				return "ParamRef.gif";
			else
				return "Param.gif";
		}


		/// <summary>
		/// Builds the parenthesized parameter list used in XML-doc member keys. A method without
		/// parameters gets an empty string rather than "()", which matches the doc key form
		/// "M:Type.Method" for parameterless members.
		/// </summary>
		string GetParameters(MethodInfo methodInfo)
		{
			string parameters = "";
			ParameterInfo[] parameterInfos = methodInfo.GetParameters();
			if (parameterInfos != null)
			{
				foreach (ParameterInfo parameterInfo in parameterInfos)
				{
					if (parameters == "")
					{
						// Each type is written in XML-doc form. A method such as Foo(int, string)
						// becomes "(System.Int32,System.String)".
						parameters = "(" + GetDocTypeName(parameterInfo.ParameterType);
					}
					else
					{
						parameters += "," + GetDocTypeName(parameterInfo.ParameterType);
					}
				}
				if (parameters != "")
					parameters = parameters + ")";
			}
			return parameters;
		}

		/// <summary>
		/// Writes a type the way XML-doc member keys spell it. A by-ref type adds "@" and a pointer
		/// adds "*". An array adds brackets, listing a "0:" lower bound for each dimension once the
		/// rank is above one, so int[,] becomes "System.Int32[0:,0:]". A generic parameter becomes
		/// "`" plus its position for a type parameter or "``" for a method parameter, so T in
		/// Foo&lt;T&gt;(T) is "``0".
		/// </summary>
		private string GetDocTypeName(Type aType)
		{
			if (aType.IsByRef)
				return GetDocTypeName(aType.GetElementType()) + "@";
			if (aType.IsPointer)
				return GetDocTypeName(aType.GetElementType()) + "*";
			if (aType.IsArray)
			{
				string dims = aType.GetArrayRank() == 1 ? "" : "0:";
				for (int i = 1; i < aType.GetArrayRank(); i++)
					dims += ",0:";
				return GetDocTypeName(aType.GetElementType()) + "[" + dims + "]";
			}
			if (aType.IsGenericParameter)
				return (aType.DeclaringMethod != null ? "``" : "`") + aType.GenericParameterPosition;
			// Nested types are joined to their declaring type with a dot, not with the '+' that
			// reflection's FullName uses.
			string name = aType.IsNested ? GetDocTypeName(aType.DeclaringType) + "." + aType.Name
				: (string.IsNullOrEmpty(aType.Namespace) ? aType.Name : aType.Namespace + "." + aType.Name);
			// For a constructed generic such as List<string>, the arity suffix of
			// "System.Collections.Generic.List`1" is replaced by the argument list, giving
			// "System.Collections.Generic.List{System.String}". The tick must come after the last
			// dot, so a tick that belongs to an outer type is not used. GetGenericArguments also
			// returns the enclosing types' arguments, so only the last count of them belong to
			// this type.
			int tick = name.LastIndexOf('`');
			if (aType.IsGenericType && !aType.IsGenericTypeDefinition && tick > name.LastIndexOf('.'))
			{
				Type[] args = aType.GetGenericArguments();
				int count = int.Parse(name.Substring(tick + 1));
				string argList = "";
				for (int i = args.Length - count; i < args.Length; i++)
					argList += (argList == "" ? "" : ",") + GetDocTypeName(args[i]);
				name = name.Substring(0, tick) + "{" + argList + "}";
			}
			return name;
		}

		/// <summary>
		/// Returns the C# keyword shown before a parameter: "out " for Out without In, and "ref "
		/// for In with Out or for a by-ref type without Out. Every other case returns an empty
		/// string.
		/// </summary>
		string GetParameterDispatchString(ParameterInfo parameterInfo)
		{
			if (parameterInfo.IsOut)
			{
				if (parameterInfo.IsIn)
					return "ref ";
				else
					return "out ";
			}
			else if (parameterInfo.ParameterType.IsByRef)
				return "ref ";
			else if (parameterInfo.IsIn)
				return "";
			else if (parameterInfo.IsRetval)
			{
				return "";
			}
			else if (parameterInfo.IsLcid)
			{
				return "";
			}
			else
				if (parameterInfo.IsOptional)
				return "";
			return "";
		}

		private string GetTypeName(string type)
		{
			// "System.String&" shows for ref parameter - strip off the trailing "&"
			if (type.EndsWith("&"))
				return type.Substring(0, type.Length - 1);
			else
				return type;
		}

		/// <summary>
		/// A name of exactly "Void" maps straight to the keyword. Other names go through the
		/// language service's simple-name mapping. If the mapped name contains '+', only the part
		/// after the last one is kept, so a result of "Outer+Inner" becomes "Inner".
		/// </summary>
		string GetSimpleTypeName(string typeName)
		{
			if (typeName == "Void")
				return "void";
			string result = CodeRush.Language.GetSimpleTypeName(typeName);
			int index = result.LastIndexOf("+");
			if (index >= 0)
				result = result.Substring(index + 1);
			return result;
		}

		/// <summary>
		/// Order matters here: enums, primitives and structs are not classes, and IsPrimitive is
		/// tested before IsValueType. As a result, int gets BaseType.gif while a user-defined
		/// struct gets Struct.gif.
		/// </summary>
		string GetTypeImageName(System.Type aType)
		{
			if (aType.IsClass) return "Class.gif";
			if (aType.IsEnum) return "Enum.gif";
			if (aType.IsInterface) return "Interface.gif";
			if (aType.IsPrimitive) return "BaseType.gif";
			if (aType.IsValueType) return "Struct.gif";
			return "Class.gif";
		}

		string GetMethodImageName(MethodInfo aMethodInfo)
		{
			string result = "Method.gif";
			if (aMethodInfo.IsConstructor)
			{
				if (aMethodInfo.IsStatic)
					result = "StaticConstructor.gif";
				else
					result = "Constructor.gif";
			}
			else if (aMethodInfo.IsStatic)
				result = "StaticMethod.gif";
			return result;
		}

		/// <summary>
		/// Any method that is neither public nor private, for example an internal or protected
		/// internal one, is labelled "protected".
		/// </summary>
		string GetMethodAccess(MethodInfo aMethodInfo)
		{
			// Public, Private, Family, FamilyAndAssembly, FamilyOrAssembly
			// Assembly, Final, HideBySig, NewSlot, PinvokeImpl
			// RTSpecialName, SpecialName, VirtualabstractPublicPrivateProtected
			if (aMethodInfo.IsPublic)
				return "public";
			else if (aMethodInfo.IsPrivate)
				return "private";
			else
				return "protected";
		}

		/// <summary>
		/// The checks run in order, so a sealed override reports "sealed" and an abstract method
		/// reports "abstract", even though both are also virtual.
		/// </summary>
		string GetMethodModifier(MethodInfo aMethodInfo)
		{
			if (aMethodInfo.IsFinal)
				return "sealed";
			if (aMethodInfo.IsAbstract)
				return "abstract";
			if (aMethodInfo.IsVirtual)
			{
				// A method that is first declared virtual gets a new slot; an override reuses the
				// slot of the method it overrides.
				if ((aMethodInfo.Attributes & MethodAttributes.NewSlot) == 0)
					return "override";
				else
					return "virtual";
			}
			return "";
		}

		/// <summary>
		/// Returns the first matching attribute or null. The inherited flag asks reflection to
		/// search base declarations as well.
		/// </summary>
		System.Attribute GetCustomAttribute(MemberInfo memberInfo, Type attributeType, bool inherited)
		{
			object[] attrs = memberInfo.GetCustomAttributes(attributeType, inherited);
			if (attrs.Length != 0)
				return (Attribute)attrs[0];
			return null;
		}

		/// <summary>
		/// A member counts as inherited when its declaring type's full name differs from className.
		/// The comparison is exact and case-sensitive, so className has to be given in FullName
		/// form for the type's own members to count as its own.
		/// </summary>
		bool IsInherited(string className, MemberInfo memberInfo)
		{
			if (memberInfo.DeclaringType.FullName != className)
				return true;
			return false;
		}

		/// <summary>
		/// A member is hidden when it carries [Browsable(false)] or [EditorBrowsable(Never)], with
		/// inherited declarations searched as well.
		/// </summary>
		bool IsHidden(MemberInfo memberInfo)
		{
			BrowsableAttribute browsableAttr = GetCustomAttribute(memberInfo, typeof(BrowsableAttribute), true) as BrowsableAttribute;
			if ((browsableAttr != null) && (!browsableAttr.Browsable))
				return true;

			EditorBrowsableAttribute ebAttr = GetCustomAttribute(memberInfo, typeof(EditorBrowsableAttribute), true) as EditorBrowsableAttribute;
			if ((ebAttr != null) && (ebAttr.State == EditorBrowsableState.Never))
				return true;
			return false;
		}

		/// <summary>
		/// Lists public static and instance properties; Type.FilterName with "*" matches every
		/// name. Returns null when the type has no properties, or when the hidden and inherited
		/// flags filter out every one, so BuildClassXml then leaves the properties element out.
		/// </summary>
		Tag BuildPropertiesXml(string className, Type type)
		{
			MemberInfo[] members;
			members = type.FindMembers(MemberTypes.Property,
				BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance,
				Type.FilterName, "*");

			if (members.Length == 0)
				return null;

			Tag properties = new Tag("properties");
			int iProperties = 0;
			for (int i = 0; i < members.Length; i++)
			{
				PropertyInfo propertyInfo = (PropertyInfo)members[i];

				if (!_ShowHiddenMembers && IsHidden(propertyInfo))
					continue;

				if (!_ShowInheritedMembers && IsInherited(className, propertyInfo))
					continue;

				iProperties++;
				string declaredIn = string.Empty;
				// declaredIn stays empty for the class's own members and holds the declaring
				// type's full name for inherited ones. It feeds both the displayed name and the
				// link.
				if (propertyInfo.DeclaringType.FullName != className)
				{
					declaredIn = propertyInfo.DeclaringType.FullName;
				}
				Tag property = new Tag("property");

				properties.InnerTags.Add(property);

				bool isIndexed = false;
				// A property named Item is treated as the indexer and is shown as this[...] with
				// its index parameters.
				if (propertyInfo.Name == "Item")
				{
					isIndexed = true;
					property.Attributes["name"] = "this";
					property.Attributes["isIndexed"] = "true";
					property.Attributes["openParen"] = "[";
					property.Attributes["closeParen"] = "]";
				}
				else
				{
					property.Attributes["name"] = propertyInfo.Name;
					property.Attributes["isIndexer"] = "false";
				}

				string image = "Property.gif";
				if (isIndexed)
					image = "IndexedProperty.gif";
				// GetGetMethod returns only a public getter, so a property without a public getter
				// is always shown with an instance image.
				MethodInfo getMethod = propertyInfo.GetGetMethod();
				if ((getMethod != null) && getMethod.IsStatic)
				{
					if (isIndexed)
						image = "StaticIndexedProperty.gif";
					else
						image = "StaticProperty.gif";
				}

				// The doc key uses the declaring type, so an inherited property is looked up as a
				// member of the class that declares it. The reader is picked by the declaring
				// type's assembly.
				string docName = string.Format("P:{0}.{1}", propertyInfo.DeclaringType.FullName, propertyInfo.Name);
				XmlDocItem docItem = GetDocItem(docName, propertyInfo.DeclaringType.Assembly.CodeBase);

				Tag docTag = new Tag("doc");
				if (docItem != null)
				{
					// Only the summary part of the doc entry is shown for a property.
					docTag.InnerTags = docItem.Summary.InnerTags;
				}

				property.Attributes["image"] = image;
				property.Attributes["type"] = GetSimpleTypeName(propertyInfo.PropertyType.FullName);
				property.Attributes["link"] = TypeToLink(propertyInfo.PropertyType);
				property.Attributes["declaredIn"] = GetSimpleTypeName(declaredIn);
				property.Attributes["declaredInLink"] = declaredIn;
				property.InnerTags.Add(docTag);
				if (isIndexed)
				{
					// The indexer's index parameters are listed, and lastParam marks the final
					// one.
					ParameterInfo[] methodInfos = propertyInfo.GetIndexParameters();
					if (methodInfos.Length != 0)
					{
						Tag parameters = new Tag("parameters");
						string lastParam = "'false'";
						for (int j = 0; j < methodInfos.Length; j++)
						{
							if (j == methodInfos.Length - 1)
							{
								lastParam = "'true'";
							}
							ParameterInfo parameterInfo = methodInfos[j];
							Tag parameter = new Tag("parameter");
							parameter.Attributes["name"] = parameterInfo.Name;
							parameter.Attributes["type"] = GetSimpleTypeName(parameterInfo.ParameterType.FullName);
							parameter.Attributes["link"] = TypeToLink(parameterInfo.ParameterType);
							parameter.Attributes["lastParam"] = lastParam;
							parameters.InnerTags.Add(parameter);
						}
						property.InnerTags.Add(parameters);
					}
				}
				if (properties.HasInnerTags)
					properties.InnerTags.Sort();
			}

			if (iProperties > 0)
				return properties;
			else
				return null;
		}

		/// <summary>
		/// Applies the same hidden and inherited filtering as the properties builder. The static
		/// image is chosen from the add accessor, which is found even when it is not public. Each
		/// event element holds the delegate's parameters, when there are any, before its summary.
		/// </summary>
		public Tag BuildEventsXml(string aClassName, Type aType)
		{
			MemberInfo[] members;
			members = aType.FindMembers(MemberTypes.Event,
				BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance,
				Type.FilterName, "*");

			if (members.Length == 0)
				return null;

			Tag events = new Tag("events");
			int iMember = 0;
			for (int i = 0; i < members.Length; i++)
			{
				EventInfo eventInfo = (EventInfo)members[i];

				if (IsHidden(eventInfo) && !_ShowHiddenMembers)
					continue;

				if (IsInherited(aClassName, eventInfo) && !_ShowInheritedMembers)
					continue;

				iMember++;
				string declaredIn = "";
				if (eventInfo.DeclaringType.FullName != aClassName)
				{
					declaredIn = eventInfo.DeclaringType.FullName;
				}
				Tag evt = new Tag("event");

				events.InnerTags.Add(evt);
				string image = "Event.gif";

				MethodInfo methodInfo = eventInfo.GetAddMethod(true);
				if ((methodInfo != null) && methodInfo.IsStatic)
					image = "StaticEvent.gif";

				string docName = string.Format("E:{0}.{1}", eventInfo.DeclaringType.FullName, eventInfo.Name);
				XmlDocItem docItem = GetDocItem(docName, eventInfo.DeclaringType.Assembly.CodeBase);

				Tag docTag = new Tag("doc");
				if (docItem != null)
				{
					docTag.InnerTags = docItem.Summary.InnerTags;
				}

				evt.Attributes["name"] = eventInfo.Name;
				evt.Attributes["image"] = image;
				evt.Attributes["type"] = GetSimpleTypeName(eventInfo.EventHandlerType.FullName);
				evt.Attributes["link"] = TypeToLink(eventInfo.EventHandlerType);
				evt.Attributes["declaredIn"] = GetSimpleTypeName(declaredIn);
				evt.Attributes["declaredInLink"] = declaredIn;

				Tag parametersTag = GetEventParamXMLTag(eventInfo);
				if ((parametersTag != null) && (parametersTag.InnerTags.Count > 0))
				{
					evt.InnerTags.Add(parametersTag);
				}
				evt.InnerTags.Add(docTag);
				if (events.HasInnerTags)
					events.InnerTags.Sort();
			}
			if (iMember > 0)
				return events;
			else
				return null;
		}

		/// <summary>
		/// Property and event accessors appear as methods in reflection, so names starting with
		/// get_, set_, add_ or remove_ are dropped. Unlike the other builders, the methods element
		/// is always created, and null is still returned when no method passes the filters.
		/// </summary>
		private Tag BuildMethodsXml(string aClassName, Type aType)
		{
			// For all methods ...
			// Loop through all of the methods of the type and
			// grab their info, parameters, and xml documentation
			MemberInfo[] methodInfos;
			methodInfos = aType.FindMembers(MemberTypes.Method,
				BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance,
				Type.FilterName, "*");

			Tag methods = new Tag("methods");
			int iMethods = 0;
			for (int i = 0; i < methodInfos.Length; i++)
			{
				MethodInfo methodInfo = (MethodInfo)methodInfos[i];
				// Don't want property and event accessor methods
				if (methodInfo.Name.StartsWith("get_") || methodInfo.Name.StartsWith("set_") || methodInfo.Name.StartsWith("add_") || methodInfo.Name.StartsWith("remove_"))
					continue;

				if (IsHidden(methodInfo) && !_ShowHiddenMembers)
					continue;

				if (IsInherited(aClassName, methodInfo) && !_ShowInheritedMembers)
					continue;

				iMethods++;
				string declaredIn = "";
				if (methodInfo.DeclaringType.FullName != aClassName)
				{
					declaredIn = methodInfo.DeclaringType.FullName;
				}
				Tag method = new Tag("method");
				methods.InnerTags.Add(method);
				// The doc key combines the declaring type, the method name and the XML-doc
				// parameter list, for example
				// "M:System.String.Substring(System.Int32,System.Int32)". The same docItem
				// supplies both the summary and the per-parameter docs.
				string docName = string.Format("M:{0}.{1}{2}", methodInfo.DeclaringType.FullName, methodInfo.Name, GetParameters(methodInfo));
				XmlDocItem docItem = GetDocItem(docName, methodInfo.DeclaringType.Assembly.CodeBase);

				Tag docTag = new Tag("doc");
				if (docItem != null)
				{
					docTag.InnerTags = docItem.Summary.InnerTags;
				}

				Tag parametersTag = GetParametersXMLTag(methodInfo, docItem);
				if (parametersTag.InnerTags.Count > 0)
				{
					method.InnerTags.Add(parametersTag);
				}
				method.Attributes["name"] = methodInfo.Name;
				method.Attributes["image"] = GetMethodImageName(methodInfo);
				method.Attributes["access"] = GetMethodAccess(methodInfo);
				method.Attributes["modifier"] = GetMethodModifier(methodInfo);
				// FullName is null for a generic parameter return type such as T, so the short
				// Name is used then.
				method.Attributes["type"] = GetSimpleTypeName(methodInfo.ReturnType.FullName != null ? methodInfo.ReturnType.FullName : methodInfo.ReturnType.Name);
				method.Attributes["link"] = TypeToLink(methodInfo.ReturnType);
				method.Attributes["declaredIn"] = GetSimpleTypeName(declaredIn);
				method.Attributes["declaredInLink"] = declaredIn;
				method.InnerTags.Add(docTag);
				if (methods.HasInnerTags)
					methods.InnerTags.Sort();
			}
			if (iMethods > 0)
				return methods;
			else
				return null;
		}

		/// <summary>
		/// bool.ToString gives "True" or "False", so the stylesheet receives these capitalized
		/// strings.
		/// </summary>
		private Tag BuildOptionsXml()
		{
			Tag options = new Tag("options");
			Tag option = null;
			option = new Tag("option");
			option.Attributes["name"] = "ShowSectionLinks";
			option.Attributes["value"] = _ShowSectionLinks.ToString();
			options.InnerTags.Add(option);

			option = new Tag("option");
			option.Attributes["name"] = "ShowMemberLinks";
			option.Attributes["value"] = _ShowMemberLinks.ToString();
			options.InnerTags.Add(option);

			option = new Tag("option");
			option.Attributes["name"] = "ShowInheritedMembers";
			option.Attributes["value"] = _ShowInheritedMembers.ToString();
			options.InnerTags.Add(option);

			option = new Tag("option");
			option.Attributes["name"] = "ShowHiddenMembers";
			option.Attributes["value"] = _ShowHiddenMembers.ToString();
			options.InnerTags.Add(option);

			return options;
		}

		/// <summary>
		/// Returns null when the type cannot be found, and the caller then shows a not-found
		/// message. If an exception occurs after the class element is created, it is logged and the
		/// partly built element is still returned. For a FileLoadException, the file name and
		/// fusion log are added to the logged message.
		/// </summary>
		public Tag BuildClassXml(string aClassName)
		{
			LogIncreaseLevel("BuildClassXml");

			Tag result = null;
			try
			{
				// Get the Type object for the class
				LogMessage("Getting type {0}", aClassName);
				Type type = RetrieveType(aClassName);
				if (type == null)
				{
					// fail quietly - classes that are not found are probably from a designer
					return null;
				}

				LogMessage("Type {0} retrieved.", aClassName);
				// Attributes of the class
				// Get the superclass
				Type baseType = type.BaseType;
				string baseClassName = "";
				if (baseType != null)
					baseClassName = baseType.FullName;

				result = new Tag(STR_Class);
				result.Attributes["classname"] = type.Name;
				result.Attributes["namespace"] = type.Namespace;
				result.Attributes["classImage"] = GetTypeImageName(type);
				result.Attributes["type"] = GetSimpleTypeName(baseClassName);
				result.Attributes["link"] = baseClassName;

				// documentation "summary" tags
				LogMessage("Getting type {0} documentation.", aClassName);
				// The type's doc key is built from the requested name exactly as given, e.g.
				// "T:System.Uri".
				string docName = string.Format("T:{0}", aClassName);
				XmlDocItem docItem = GetDocItem(docName, type.Assembly.CodeBase);

				Tag docTag = new Tag("doc");
				if (docItem != null)
				{
					LogMessage("Type {0} documentation retrieved.", aClassName);
					docTag.InnerTags = docItem.Summary.InnerTags;
				}
				result.InnerTags.Add(docTag);

				LogMessage("Generating xml nodes for type {0} members.", aClassName);
				// Member groups are added in a fixed order: properties, then events, then methods.
				// A group that comes back null is left out.
				Tag memberTag = BuildPropertiesXml(aClassName, type);
				if (memberTag != null)
					result.InnerTags.Add(memberTag);

				memberTag = BuildEventsXml(aClassName, type);
				if (memberTag != null)
					result.InnerTags.Add(memberTag);

				memberTag = BuildMethodsXml(aClassName, type);
				if (memberTag != null)
					result.InnerTags.Add(memberTag);
				LogMessage("Xml nodes for type {0} members generated.", aClassName);
			}
			catch (Exception e)
			{
				StringBuilder sb = new StringBuilder("");
				sb.AppendFormat("Exception has been raised while trying to build {0} documentation.", aClassName);
				if (e is FileLoadException)
				{
					FileLoadException fe = (FileLoadException)e;
					sb.AppendFormat("FileName: {0} , FusionLog: {1}", fe.FileName, fe.FusionLog);
				}
				Log.SendException(sb.ToString(), e);
			}
			finally
			{
				LogDecreaseLevel();
			}
			return result;
		}

		/// <summary>
		/// Created on first use, so LoadTutorialSettings can fill it during construction.
		/// </summary>
		private UserGuideSettings Settings
		{
			get
			{
				if (_Settings == null)
				{
					_Settings = new UserGuideSettings();
				}
				return _Settings;
			}
		}

		/// <summary>
		/// Gives the link target for a type: its full name with any ref '&amp;' removed. Every
		/// array type links to "System.Array", so int[] links to the Array page.
		/// </summary>
		string TypeToLink(System.Type aType)
		{
			string result = GetTypeName(aType.FullName != null ? aType.FullName : aType.Name);
			if (aType.IsArray)
				result = "System.Array";
			return result;
		}

		string DocTextToXML(string docText)
		{
			// Double quotes become two single quotes rather than &quot;. The ampersand is replaced
			// before < and > so that the entities those two produce are not escaped a second time.
			docText = docText.Replace("\"", "''");
			docText = docText.Replace("&", "&amp;");
			docText = docText.Replace("<", "&lt;");
			docText = docText.Replace(">", "&gt;");
			// For example, a "b" <c> becomes a ''b'' &lt;c&gt;.
			return docText;
		}

		/// <summary>
		/// Fallback page for a conversion failure that is not an XmlException. The exception's full
		/// text, including its stack trace, goes into the page.
		/// </summary>
		string ExceptionAsHtml(Exception ae, string className)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("<html>");
			sb.Append("<head>");
			sb.Append("<meta http-equiv=\"Content-Language\" content=\"en-us\">");
			sb.Append("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=windows-1252\">");
			sb.Append("<meta name=\"GENERATOR\" content=\"Microsoft FrontPage 4.0\">");
			sb.Append("<meta name=\"ProgId\" content=\"FrontPage.Editor.Document\">");
			sb.Append("<title>Exception</title>");
			sb.Append("</head>");
			sb.Append("<body>");

			string lineBreak = "<br>";

			sb.Append("<h3><font color=\"#CC0000\">Exception Thrown While Parsing XML Documentation</font></h3>");
			sb.AppendFormat("<p>Class: <b>{0}</b>" + lineBreak, className);
			sb.AppendFormat("<p>Exception: <b>{0}</b>" + lineBreak, ae.ToString());

			sb.Append("</body>");
			sb.Append("</html>");

			return sb.ToString();
		}

		/// <summary>
		/// Page for an XmlException: shows the message, class, line and column, then the failing
		/// line of the generated XML with a red bar above it.
		/// </summary>
		string XmlExceptionAsHtml(Exception ae, string className, Tag aXmlContent, int lineNumber, int column)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("<html>");
			sb.Append("<head>");
			sb.Append("<meta http-equiv=\"Content-Language\" content=\"en-us\">");
			sb.Append("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=windows-1252\">");
			sb.Append("<meta name=\"GENERATOR\" content=\"Microsoft FrontPage 4.0\">");
			sb.Append("<meta name=\"ProgId\" content=\"FrontPage.Editor.Document\">");
			sb.Append("<title>Exception</title>");
			sb.Append("</head>");
			sb.Append("<body>");

			string lineBreak = "<br>";

			sb.Append("<h3><font color=\"#CC0000\">Exception Thrown While Parsing XML Documentation</font></h3>");
			sb.AppendFormat("<p>Exception: <b>{0}</b>" + lineBreak, ae.Message);
			sb.AppendFormat("<p>Class: <b>{0}</b>" + lineBreak, className);
			sb.AppendFormat("Line: <b>{0}</b>" + lineBreak, lineNumber);
			sb.AppendFormat("Column: <b>{0}</b>" + lineBreak, column);

			sb.Append("XML :</p>");

			string txt = "";
			string doc = aXmlContent.ToString();
			string[] lines = doc.Split(new char[] { '\r' }, lineNumber + 5);

			if ((lines.Length >= lineNumber) && (lineNumber > 0))
				txt = lines[lineNumber - 1];
			string pointeur = "";
			// The marker is indented by column - 1 spaces so that, inside the pre block, it sits
			// above the reported column; column 5 gives four spaces.
			if (column > 0)
				pointeur = new string(' ', column - 1);
			pointeur += "<font color=\"#CC0000\">|</font>";
			sb.Append("<pre>" + pointeur + "\n");
			sb.Append(HttpUtility.HtmlEncode(txt) + "</pre>");

			sb.Append("</body>");
			sb.Append("</html>");

			return sb.ToString();
		}

		/// <summary>
		/// Parses the generated XML with no resolver, so no external resources are fetched while
		/// loading. It then compiles the stylesheet text with default settings and no resolver, and
		/// writes the transform output to a string. Parse and transform errors propagate to
		/// ConvertToHtml.
		/// </summary>
		string XmlToHtml(string aXml, string aXsl)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(aXml);
			XslCompiledTransform transformer = new XslCompiledTransform();
			StringReader sr = new StringReader(aXsl);
			transformer.Load(new XPathDocument(sr), null, null);

			StringWriter sw = new StringWriter();
			transformer.Transform(doc, null, sw);

			return sw.ToString();
		}

		UserGuideWindow GetUserGuideWindow()
		{
			return GetUserGuideWindow(false);
		}
		/// <summary>
		/// When show is true, the tool window is shown before its control is fetched. The as-cast
		/// yields null if the control is not a UserGuideWindow.
		/// </summary>
		UserGuideWindow GetUserGuideWindow(bool show)
		{
			if (show)
				ShowUserGuide();
			return CodeRush.ToolWindows.GetPlugInControl(typeof(UserGuideWindow)) as UserGuideWindow;
		}

		EnvDTE.Window ShowUserGuide()
		{
			return CodeRush.ToolWindows.Show(typeof(UserGuideWindow));
		}

		/// <summary>
		/// Reloads only when the window already exists and is visible; it never opens the window.
		/// </summary>
		void ReloadPage()
		{
			UserGuideWindow userGuideWindow = GetUserGuideWindow();
			if ((userGuideWindow != null) && userGuideWindow.Visible)
			{
				userGuideWindow.ReloadPage();
			}
		}

		/// <summary>
		/// Opens the window if needed, then asks it to show the path, which may be an .htm file or
		/// a tree path, as the PagePath parameter describes.
		/// </summary>
		void ShowUserGuidePage(string path)
		{
			UserGuideWindow userGuideWindow = GetUserGuideWindow(true);
			if((userGuideWindow != null) && (userGuideWindow.Visible))
			{
				userGuideWindow.ShowPage(path);
			}
		}

		/// <summary>
		/// The options element is built before the class lookup but is used only if the class is
		/// found. The result is a classdoc root holding options first and the class second, which
		/// is the shape the stylesheet receives.
		/// </summary>
		Tag GenerateClassDocXml(string className)
		{
			LogIncreaseLevel("GenerateClassDocXml");
			try
			{
				LogMessage("Generating documetation for {0}", className);
				Tag class_doc = new Tag(STR_Classdoc);

				Tag optionsTag = BuildOptionsXml();
				Tag classTag = BuildClassXml(className);

				if (classTag == null)
					return null;

				class_doc.InnerTags.Add(optionsTag);
				class_doc.InnerTags.Add(classTag);

				return class_doc;
			}
			finally
			{
				LogDecreaseLevel();
			}
		}

		/// <summary>
		/// Conversion errors do not escape this method. An XmlException becomes a page pointing at
		/// the failing line of the generated XML. Any other exception becomes a generic error page,
		/// and both the generated XML and the exception are logged.
		/// </summary>
		string ConvertToHtml(string className, Tag classDoc, string xsl)
		{
			LogIncreaseLevel("ConvertToHtml");
			try
			{
				string result = string.Empty;
				try
				{
					string xml = classDoc.ToString();
					result = XmlToHtml(xml, xsl);
				}
				catch (XmlException xe)
				{
					result = XmlExceptionAsHtml(xe, className, classDoc, xe.LineNumber, xe.LinePosition);
				}
				catch (Exception eee)
				{
					result = ExceptionAsHtml(eee, className);
					Log.SendString("lClassDoc", classDoc.ToString());
					Log.SendException("Exception thrown in call to XmlToHtml: ", eee);
				}
				return result;
			}
			finally
			{
				LogDecreaseLevel();
			}
		}

		/// <summary>
		/// The stylesheet is read from disk for every class page, so edits to the file take effect
		/// on the next request. A missing or unreadable file throws out of this method, which
		/// restores only the log level.
		/// </summary>
		string GetXslTransform()
		{
			LogIncreaseLevel("GetXslTransform");
			try
			{
				string xsl;
				string xslFile = UserGuidePaths.XslTransformFilePath;
				using (StreamReader reader = new StreamReader(xslFile))
				{
					xsl = reader.ReadToEnd();
				}
				return xsl;
			}
			finally
			{
				LogDecreaseLevel();
			}
		}

		private void LogIncreaseLevel(string msg)
		{
			UserGuideLogHelper.LogIncreaseLevel(msg);
		}
		private void LogDecreaseLevel()
		{
			UserGuideLogHelper.LogDecreaseLevel();
		}
		private void LogMessage(string msg)
		{
			UserGuideLogHelper.LogMessage(msg);
		}
		private void LogMessage(string format, params object[] args)
		{
			UserGuideLogHelper.LogMessage(format, args);
		}
		private void LogException(string msg, Exception exception)
		{
			UserGuideLogHelper.LogException(msg, exception);
		}

		#region ShowUserGuide
		/// <summary>
		/// PagePath is optional and defaults to an empty string, so running the action without it
		/// simply opens the user guide.
		/// </summary>
		private void cmdShowTutorial_Execute(ExecuteEventArgs ea)
		{
			string path = ea.Action.Parameters["PagePath"].ValueAsStr;
			ShowUserGuidePage(path);
		}
		#endregion

		#region ReloadTutorial
		private void cmdReloadTutorial_Execute(ExecuteEventArgs ea)
		{
			ReloadPage();
		}
		#endregion

		#region Contents
		#region test provider
		/// <summary>
		/// Diagnostic provider: echoes every request parameter as a list item, then appends a
		/// number from 0 to 4 from a generator seeded with the current millisecond, so the output
		/// can differ between requests.
		/// </summary>
		private void testContentProvider_GetContent(object aSender, TutorialContentEventArgs ea)
		{
			StringBuilder sb = new StringBuilder("<ul>");
			for (int i = 0; i < ea.Params.Count; i++)
			{
				string key = ea.Params.GetKey(i);
				sb.AppendFormat("<li>{0} = {1}</li>", key, ea.Params[key]);
			}
			sb.Append("<li>Random number = " + new Random(DateTime.Now.Millisecond).Next(5).ToString());
			sb.Append("</ul>");
			ea.Result = sb.ToString();
		}
		#endregion

		#region class provider
		/// <summary>
		/// Class pages: reads the class name from the "class" parameter, builds the Tag tree, and
		/// transforms it with the stylesheet. A wait cursor is shown during the work, and the
		/// previous cursor is restored in finally even if reading the stylesheet throws.
		/// </summary>
		private void cntClassDoc_GetContent(object aSender, TutorialContentEventArgs ea)
		{
			Cursor prevCursor = Cursor.Current;
			LogIncreaseLevel("ClassDocGetContent");
			try
			{
				Cursor.Current = Cursors.WaitCursor;

				string aClassName = ea.Params[STR_Class];

				// inspect the class content
				// obtain the class attributes
				// obtain the method names and attributes

				Tag classDoc = GenerateClassDocXml(aClassName);
				if (classDoc == null)
				{
					ea.Result = string.Format("Reflection information for class \"{0}\" not found.", aClassName);
					return;
				}

				string xsl = GetXslTransform();
				ea.Result = ConvertToHtml(aClassName, classDoc, xsl);
			}
			finally
			{
				LogDecreaseLevel();
				Cursor.Current = prevCursor;
			}
		}
		#endregion

		#region allcodereushcommands provider
		/// <summary>
		/// Lists every action visible to users in a table of name, description and key binding;
		/// each name links to CommandDoc.htm for that action. The action collection is sorted in
		/// place before listing, and rowNumber is passed by ref so Html.Row can carry the row count
		/// across calls.
		/// </summary>
		private void cntAllCodeRushCommands_GetContent(object aSender, TutorialContentEventArgs ea)
		{
			Cursor prevCursor = Cursor.Current;
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				SharedStringBuilder sb = CodeRush.StrUtil.GetSharedStringBuilder();
				sb.Append(Html.TableStart());
				sb.Append(Html.HeaderRow("Action", "Description", "Shortcut"));
				int rowNumber = 0;
				ActionCollection actions = CodeRush.Actions;
				actions.Sort();
				foreach (Action action in actions)
				{
					if (!action.VisibleToUsers)
						continue;
					string description = Html.GetDescription(action.Description);
					string shortcut = Html.CommandLink(action.ActionName, "CommandDoc.htm", action.ActionName);
					string kc = UserGuideWindow.GetKeyCommandHtml(action.ActionName);
					sb.Append(Html.Row(ref rowNumber, Html.Bold(shortcut), description, kc));
				}
				sb.Append(Html.TableEnd());
				ea.Result = sb.ToString();
			}
			finally
			{
				Cursor.Current = prevCursor;
			}
		}
		#endregion

		#region commanddoc provider
		/// <summary>
		/// Detail page for the action named by the "command" parameter; an unknown name produces a
		/// short notice instead of an error. Menu placement is shown only when the action is
		/// registered in Visual Studio and has a non-empty parent menu.
		/// </summary>
		private void cntCommandDoc_GetContent(object aSender, TutorialContentEventArgs ea)
		{
			Cursor prevCursor = Cursor.Current;
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				SharedStringBuilder sb = CodeRush.StrUtil.GetSharedStringBuilder();
				string command = ea.Params["command"];
				Action action = CodeRush.Actions.Get(command);

				if (action == null)
				{
					sb.Append(Html.h3(command));
					sb.Append(Html.RedText("Command is not yet loaded in the environment"));
					ea.Result = sb.ToString();
					return;
				}

				sb.Append(Html.GetTitleTable(STR_ActionImg, action.ActionName));

				string description = Html.GetDescription(action.Description, action.GetType().Name);
				sb.Append(Html.p(description));

				if (!action.Enabled)
					sb.Append(Html.p("This shortcut is disabled."));

				sb.Append("Registered In CodeRush: " + Html.Bold(action.RegisterInCR.ToString()) + Html.br());
				sb.Append("Registered In Visual Studio: " + Html.Bold(action.RegisterInVS.ToString()) + Html.br());
				if ((action.RegisterInVS) && (action.ParentMenu != "") && (action.ParentMenu != null))
				{
					sb.Append("The following properties determine menu position in Visual Studio:" + Html.br());
					sb.Append("Parent Menu: " + Html.Bold(action.ParentMenu) + Html.br());
					sb.Append("Menu Position: " + Html.Bold(action.Position.ToString()) + Html.br());
					sb.Append("Caption: " + Html.Bold(action.ButtonText) + Html.br());
				}

				sb.Append(Html.ParameterTable(action.Parameters, "Action"));
				sb.Append(Html.br()); // for spacer
				sb.Append(Html.img(STR_GradientLineImg) + Html.br());
				ea.Result = sb.ToString();
			}
			finally
			{
				Cursor.Current = prevCursor;
			}
		}
		#endregion

		#region textcommanddoc provider
		/// <summary>
		/// Leaves ea.Result unset when no text command has the requested name. Otherwise the page
		/// shows a title, the description and a parameter table.
		/// </summary>
		private void cntTextCommandDoc_GetContent(object aSender, TutorialContentEventArgs ea)
		{
			string command = ea.Params["textcommand"];

			TextCommand textcommand = CodeRush.TextCommands[command];
			if (textcommand == null)
				return;

			SharedStringBuilder sb = CodeRush.StrUtil.GetSharedStringBuilder();
			string commandType = textcommand.GetType().Name;

			string description = Html.GetDescription(textcommand.Description, commandType);

			sb.Append(Html.GetTitleTable(STR_TextCommandImg, textcommand.CommandName));

			sb.Append(Html.p(description));

			sb.Append(Html.ParameterTable(textcommand.Parameters, commandType) + Html.br());
			ea.Result = sb.ToString();
		}
		#endregion

		#region alltextcommands provider
		/// <summary>
		/// Lists only visible text commands, each linking to TextCommandDoc.htm with its own name.
		/// </summary>
		private void cntAllTextCommands_GetContent(object aSender, TutorialContentEventArgs ea)
		{
			SharedStringBuilder sb = CodeRush.StrUtil.GetSharedStringBuilder();
			sb.Append(Html.TableStart());
			sb.Append(Html.HeaderRow("TextCommand", "Description"));
			int rowCount = 0;
			foreach (TextCommand textCommand in CodeRush.TextCommands.GetAll(true))
			{
				if (textCommand.Visible)
				{
					string description = Html.GetDescription(textCommand.Description);
					string commandLink = Html.CommandLink(textCommand.CommandName, "TextCommandDoc.htm", textCommand.CommandName);
					sb.Append(Html.Row(ref rowCount, Html.Bold(commandLink), description));
				}
			}
			sb.Append(Html.TableEnd());
			ea.Result = sb.ToString();
		}
		#endregion

		#region Helper methods
		/// <summary>
		/// Copies the non-null extensions into a new ProviderCollection. A null input gives null
		/// and an empty one gives an empty collection. The foreach casts each element to
		/// ProviderBase.
		/// </summary>
		ProviderCollection GetAllProviders(PlugInExtension[] array)
		{
			if (array == null)
				return null;

			ProviderCollection providers = new ProviderCollection();
			foreach (ProviderBase extension in array)
			{
				if (extension == null)
					continue;
				providers.Add(extension);
			}
			return providers;
		}

		/// <summary>
		/// Same as the array overload, but reads from a PlugInExtensionCollection.
		/// </summary>
		ProviderCollection GetAllProviders(PlugInExtensionCollection collection)
		{
			if (collection == null)
				return null;

			ProviderCollection providers = new ProviderCollection();
			foreach (ProviderBase extension in collection)
			{
				if (extension == null)
					continue;
				providers.Add(extension);
			}
			return providers;
		}
		#endregion

		/// <summary>
		/// Lists context providers sorted by name. Each link carries a DocTitle parameter taken
		/// from the last backslash-separated segment of the provider name, so "A\B\C" gives
		/// "(DocTitle=C)". If the provider list is null, the handler returns without setting
		/// ea.Result.
		/// </summary>
		private void cntAllContexts_GetContent(object aSender, TutorialContentEventArgs ea)
		{
			SharedStringBuilder sb = CodeRush.StrUtil.GetSharedStringBuilder();
			sb.Append(Html.TableStart());
			sb.Append(Html.HeaderRow("Context", "Description"));
			ProviderCollection providers = GetAllProviders(CodeRush.Context.Providers);
			if (providers == null)
				return;

			providers.Sort(ProviderCollection.SortByName);
			int count = 0;
			foreach (ContextProvider provider in providers)
			{
				string[] providerNameParts = provider.ProviderName.Split('\\');
				string param = "(DocTitle=" + providerNameParts[providerNameParts.Length - 1] + ")";
				string providerLink = Html.CommandLink(provider.ProviderName, param, "ContextProviderDoc.htm", provider.ProviderName);
				string description = Html.GetDescription(provider.Description);
				sb.Append(Html.Row(ref count, providerLink, description));
			}

			sb.Append(Html.TableEnd());
			ea.Result = sb.ToString();
		}
		/// <summary>
		/// Lists string providers sorted by name, each linking to StringProviderDoc.htm. A null
		/// provider list leaves ea.Result unset.
		/// </summary>
		private void cntAllStringProviders_GetContent(object aSender, TutorialContentEventArgs ea)
		{
			SharedStringBuilder sb = CodeRush.StrUtil.GetSharedStringBuilder();
			sb.Append(Html.TableStart());
			sb.Append(Html.HeaderRow("String", "Description"));
			ProviderCollection providers = GetAllProviders(CodeRush.Strings.Providers);
			if (providers == null)
				return;

			providers.Sort(ProviderCollection.SortByName);
			int count = 0;
			foreach (StringProvider provider in providers)
			{
				string providerLink = Html.CommandLink(provider.ProviderName, "StringProviderDoc.htm", provider.ProviderName);
				string description = Html.GetDescription(provider.Description);
				sb.Append(Html.Row(ref count, providerLink, description));
			}

			sb.Append(Html.TableEnd());
			ea.Result = sb.ToString();
		}

		/// <summary>
		/// Links may carry forward slashes, so they are turned into backslashes before the lookup:
		/// "A/B/C" becomes "A\B\C". The title then shows the last segment "C" and the category
		/// shows "A\B", both taken from the provider's own name. An unknown name leaves ea.Result
		/// unset.
		/// </summary>
		private void cntContextProviderDoc_GetContent(object aSender, TutorialContentEventArgs ea)
		{
			string providerName = ea.Params["contextprovider"];
			providerName = providerName.Replace("/", @"\");

			ContextProvider provider = (ContextProvider)CodeRush.Context.GetContextProvider(providerName);
			if (provider == null)
				return;

			SharedStringBuilder sb = CodeRush.StrUtil.GetSharedStringBuilder();
			string providerType = provider.GetType().Name;
			string description = Html.GetDescription(provider.Description, providerType);

			providerName = provider.ProviderName;
			string category = provider.ProviderName;

			providerName = providerName.Substring(providerName.LastIndexOf(@"\") + 1);
			// A provider name with no backslash has no category part, so the category is empty.
			int categoryEnd = category.LastIndexOf(@"\");
			category = categoryEnd >= 0 ? category.Substring(0, categoryEnd) : string.Empty;

			sb.Append(Html.GetTitleTable(STR_ContextProviderImg, providerName));
			sb.Append(Html.p(description));
			sb.Append(Html.p(Html.Bold("Category: " + category)));
			sb.Append(Html.ParameterTable(provider.Parameters, providerType) + Html.br());
			sb.Append(Html.img(STR_GradientLineImg) + Html.br());
			ea.Result = sb.ToString();
		}

		/// <summary>
		/// Linear search for the first provider whose name matches exactly, case included; returns
		/// null when none does. The foreach casts each entry to StringProvider.
		/// </summary>
		StringProvider FindStringProvider(StringProviderBase[] array, string name)
		{
			foreach (StringProvider provider in array)
				if (provider.ProviderName == name)
					return provider;
			return null;
		}

		/// <summary>
		/// Leaves ea.Result unset when no string provider has the requested name.
		/// </summary>
		private void cntStringProviderDoc_GetContent(object aSender, TutorialContentEventArgs ea)
		{
			string stringProvider = ea.Params["stringprovider"];
			StringProvider provider = FindStringProvider(CodeRush.Strings.Providers, stringProvider);
			if (provider == null)
				return;

			SharedStringBuilder sb = CodeRush.StrUtil.GetSharedStringBuilder();
			string providerType = provider.GetType().Name;
			string description = Html.GetDescription(provider.Description, providerType);

			sb.Append(Html.GetTitleTable(STR_StringProviderImg, provider.ProviderName));
			sb.Append(Html.p(description));

			sb.Append(Html.ParameterTable(provider.Parameters, providerType));
			ea.Result = sb.ToString();
		}

		#endregion

		#region Actions
		private Action actShowUserGuide;
		private Action actRefreshTutorial;
		#endregion

		#region Providers and Components
		private TutorialContentProvider testContentProvider;
		private TutorialContentProvider cntCommandDoc;
		private TutorialContentProvider cntClassDoc;
		private TutorialContentProvider cntStringProviderDoc;
		private TutorialContentProvider cntAllStringProviders;
		private TutorialContentProvider cntAllTextCommands;
		private TutorialContentProvider cntAllContexts;
		private TutorialContentProvider cntAllCodeRushCommands;
		private TutorialContentProvider cntTextCommandDoc;
		private TutorialContentProvider cntContextProviderDoc;
		/// <summary>
		/// Assembly file name, relative to the install path, mapped to the StringCollection of
		/// namespace prefixes tried for short class names.
		/// </summary>
		Hashtable _SearchAssemblies;
		/// <summary>
		/// Doc readers indexed by an assembly's CodeBase, used by GetDocItem.
		/// </summary>
		XmlDocReaderCollection _DocReaders;
		/// <summary>
		/// Flags written into the options element for the stylesheet; they are set only by
		/// LoadTutorialSettings.
		/// </summary>
		bool _ShowSectionLinks;
		bool _ShowMemberLinks;
		/// <summary>
		/// These two also filter members in the property, event and method builders.
		/// </summary>
		bool _ShowInheritedMembers;
		bool _ShowHiddenMembers;

		#endregion

		IContainer components = null;   // Required by designer

		UserGuideSettings _Settings;
	}
}
