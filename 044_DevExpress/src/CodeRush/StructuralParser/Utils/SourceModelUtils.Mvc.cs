using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The ASP.NET MVC conventions over the source model: a controller is a class named
	/// &lt;Name&gt;Controller, its actions are its public instance methods, and the view of an
	/// action is Views/&lt;Name&gt;/&lt;Action&gt; (or Views/Shared/&lt;Action&gt;) beside the
	/// project, as a Razor or ASPX page. A view names its model (@model, or the Page directive's
	/// generic base class) and its layout (Layout = "..." in its code or in a _ViewStart file); a
	/// layout renders the sections (@section Name { }) its views define.
	/// </summary>
	public static partial class SourceModelUtils
	{
		const string STR_Controller = "Controller";
		const string STR_Views = "Views";
		const string STR_Shared = "Shared";
		const string STR_ViewStart = "_ViewStart";
		const string STR_Layout = "Layout";
		static readonly string[] _ViewExtensions = { ".cshtml", ".vbhtml", ".aspx", ".ascx" };
		static readonly string[] _SectionMentions = { "RenderSection", "IsSectionDefined" };
		static readonly string[] _EditorTemplateCalls = { "EditorFor", "EditorForModel", "Editor" };

		/// <summary>The extensions of the pages a view or template can be.</summary>
		public static List<string> AspPageExtensions
		{
			get { return new List<string> { ".cshtml", ".vbhtml", ".aspx", ".ascx", ".master" }; }
		}

		#region Controllers and actions
		static bool IsControllerName(string name)
		{
			return !string.IsNullOrEmpty(name) && name.Length > STR_Controller.Length && name.EndsWith(STR_Controller, StringComparison.Ordinal);
		}
		static string GetControllerName(ITypeElement controller)
		{
			return controller.Name.Substring(0, controller.Name.Length - STR_Controller.Length);
		}
		static bool IsAction(IMethodElement method)
		{
			return method != null && !method.IsStatic && !method.IsConstructor && method.Visibility == MemberVisibility.Public
				&& method.ParentType != null && IsControllerName(method.ParentType.Name);
		}
		/// <summary>The action whose body (or declaration) holds the element, or null.</summary>
		static IMethodElement GetEnclosingAction(IElement element)
		{
			for (IElement current = element; current != null; current = current.Parent)
			{
				IMethodElement method = current as IMethodElement;
				if (method != null)
					return IsAction(method) ? method : null;
			}
			return null;
		}
		static string GetProjectFolder(IElement element)
		{
			IProjectElement project = element == null ? null : element.Project as IProjectElement;
			if (project == null || string.IsNullOrEmpty(project.FilePath))
				return null;
			return Path.GetDirectoryName(project.FilePath);
		}
		static string FindView(string folder, string name)
		{
			foreach (string extension in _ViewExtensions)
			{
				string path = Path.Combine(folder, name + extension);
				if (File.Exists(path))
					return path;
			}
			return null;
		}
		/// <summary>
		/// The view file of the action the element is in: Views/&lt;Controller&gt;/&lt;Action&gt;,
		/// else Views/Shared/&lt;Action&gt;, as a page that exists; empty when there is none.
		/// </summary>
		public static string GetMvcActionViewFilename(IElement element)
		{
			IMethodElement action = GetEnclosingAction(element);
			string projectFolder = GetProjectFolder(action);
			if (action == null || projectFolder == null)
				return string.Empty;
			string views = Path.Combine(projectFolder, STR_Views);
			return FindView(Path.Combine(views, GetControllerName(action.ParentType)), action.Name)
				?? FindView(Path.Combine(views, STR_Shared), action.Name)
				?? string.Empty;
		}
		/// <summary>The controllers of the element's project with this name (without the Controller suffix).</summary>
		static List<ITypeElement> FindControllers(IElement element, string controllerName)
		{
			List<ITypeElement> result = new List<ITypeElement>();
			ProjectElement project = element == null ? null : element.Project as ProjectElement;
			if (project == null || string.IsNullOrEmpty(controllerName))
				return result;
			foreach (TypeDeclaration type in project.AllTypes)
				if (type.Name == controllerName + STR_Controller)
					result.Add(type);
			return result;
		}
		/// <summary>
		/// The controller and action named where the element is: by the string arguments of an MVC
		/// call the element is in (ActionLink("text", "Action", "Controller"), Action, RenderAction,
		/// RedirectToAction, BeginForm, ...), else, when asked, by the view file the element is in
		/// (Views/&lt;Controller&gt;/&lt;Action&gt;).
		/// </summary>
		static void GetControllerAndAction(IElement element, bool fromViewFile, out string controllerName, out string actionName)
		{
			controllerName = null;
			actionName = null;
			LanguageElement call = GetParentMethodCall(element as LanguageElement, SourcePoint.Empty);
			IHasArguments arguments = call as IHasArguments;
			if (arguments != null && IsActionUsingName(call.Name))
			{
				List<string> strings = new List<string>();
				foreach (Expression argument in arguments.Arguments)
				{
					PrimitiveExpression primitive = argument as PrimitiveExpression;
					if (primitive != null && primitive.PrimitiveType == PrimitiveType.String)
						strings.Add(primitive.PrimitiveValue as string);
				}
				// ActionLink's first string is its text.
				int first = call.Name == "ActionLink" && strings.Count > 1 ? 1 : 0;
				if (strings.Count > first)
					actionName = strings[first];
				if (strings.Count > first + 1)
					controllerName = strings[first + 1];
			}
			string path = GetFilePath(element);
			if (string.IsNullOrEmpty(path))
				return;
			string folder = Path.GetFileName(Path.GetDirectoryName(path));
			if (controllerName == null && actionName != null)
			{
				// In a controller's code the call names an action of that controller; in a view, of its folder's.
				ITypeElement type = null;
				for (IElement current = element; current != null && type == null; current = current.Parent)
					type = current as ITypeElement;
				controllerName = type != null && IsControllerName(type.Name) ? GetControllerName(type) : folder;
			}
			if (actionName == null && fromViewFile && IsViewPath(path))
			{
				actionName = Path.GetFileNameWithoutExtension(path);
				controllerName = folder;
			}
		}
		static bool IsActionUsingName(string name)
		{
			return name == "ActionLink" || name == "Action" || name == "RenderAction" || name == "RedirectToAction"
				|| name == "BeginForm" || name == "RouteLink" || name == "ActionLinkTo";
		}
		/// <summary>
		/// The action the element names (through an MVC call's arguments, or the view file it is in
		/// when fromViewFile): the first public method of that name of the named controller.
		/// </summary>
		public static IMethodElement GetMvcControllerAction(IElement element, bool fromViewFile)
		{
			string controllerName, actionName;
			GetControllerAndAction(element, fromViewFile, out controllerName, out actionName);
			if (string.IsNullOrEmpty(actionName))
				return null;
			foreach (ITypeElement controller in FindControllers(element, controllerName))
				foreach (IElement member in controller.Members)
				{
					IMethodElement method = member as IMethodElement;
					if (method != null && method.Name == actionName && IsAction(method))
						return method;
				}
			return null;
		}
		/// <summary>The controller the element names (see GetMvcControllerAction), or null.</summary>
		public static IElement GetMvcController(IElement element, bool fromViewFile)
		{
			string controllerName, actionName;
			GetControllerAndAction(element, fromViewFile, out controllerName, out actionName);
			List<ITypeElement> controllers = FindControllers(element, controllerName);
			return controllers.Count > 0 ? controllers[0] : null;
		}
		#endregion

		#region Views
		static bool IsViewPath(string path)
		{
			for (string folder = Path.GetDirectoryName(path); !string.IsNullOrEmpty(folder); folder = Path.GetDirectoryName(folder))
				if (string.Equals(Path.GetFileName(folder), STR_Views, StringComparison.OrdinalIgnoreCase))
					return true;
			return false;
		}
		/// <summary>A Razor or ASPX page under a Views folder.</summary>
		public static bool IsViewOrLayout(SourceFile file)
		{
			if (file == null || !(IsRazorFile(file) || IsAspxFile(file)))
				return false;
			return IsViewPath(file.FilePath ?? file.Name);
		}
		/// <summary>
		/// Splits the path of a view: its extension, its folder, the Views folder it is under, the
		/// name of its own folder, and whether that is the Shared folder.
		/// </summary>
		public static void PrepareMvcDocumentPath(string documentPath, out string docExtension, out string viewsFolder, out string commonFolder, out string matchingFolder, out bool sharedFolder)
		{
			docExtension = Path.GetExtension(documentPath);
			viewsFolder = Path.GetDirectoryName(documentPath);
			matchingFolder = Path.GetFileName(viewsFolder);
			commonFolder = string.Empty;
			sharedFolder = false;
			for (string folder = viewsFolder; !string.IsNullOrEmpty(folder); folder = Path.GetDirectoryName(folder))
			{
				string name = Path.GetFileName(folder);
				if (string.Equals(name, STR_Shared, StringComparison.OrdinalIgnoreCase))
					sharedFolder = true;
				if (string.Equals(name, STR_Views, StringComparison.OrdinalIgnoreCase))
				{
					commonFolder = folder;
					return;
				}
			}
			sharedFolder = false;
		}
		/// <summary>The model type a page names: @model T (ModelType in VB), or T of the Page directive's Inherits="...ViewPage&lt;T&gt;".</summary>
		public static string GetModel(SourceFile file)
		{
			if (file == null)
				return string.Empty;
			for (int i = 0; i < file.NodeCount; i++)
			{
				RazorModelDirective model = file.Nodes[i] as RazorModelDirective;
				if (model != null)
					return model.Model;
				AspDirective directive = file.Nodes[i] as AspDirective;
				if (directive == null)
					continue;
				string inherits = directive.GetAttributeValue("Inherits");
				int open = string.IsNullOrEmpty(inherits) ? -1 : inherits.IndexOf('<');
				int close = open < 0 ? -1 : inherits.LastIndexOf('>');
				if (close > open)
					return inherits.Substring(open + 1, close - open - 1).Trim();
			}
			return string.Empty;
		}
		/// <summary>The method call (statement or expression) the element is in, or null.</summary>
		public static LanguageElement GetParentMethodCall(LanguageElement element, SourcePoint caret)
		{
			if (element != null && !caret.IsEmpty)
				element = element.GetChildAt(caret) ?? element;
			for (LanguageElement current = element; current != null; current = current.Parent)
				if (current is MethodCall || current is MethodCallExpression)
					return current;
			return null;
		}
		/// <summary>A call that shows an editor template: EditorFor, EditorForModel or Editor.</summary>
		public static bool IsEditorForModel(LanguageElement call)
		{
			return (call is MethodCall || call is MethodCallExpression) && Array.IndexOf(_EditorTemplateCalls, call.Name) >= 0;
		}
		/// <summary>
		/// The code element at the caret when the element is a page's code embedding (the code its
		/// server block holds); else the element itself.
		/// </summary>
		public static LanguageElement GetCodeElementFromEmbeddingCaret(LanguageElement element, SourcePoint caret)
		{
			if (element == null || caret.IsEmpty)
				return element;
			if (!(element is IAspCodeEmbedding) && element.ElementType != LanguageElementType.EmbeddedCaret)
				return element;
			return element.GetChildAt(caret) ?? element;
		}
		#endregion

		#region Layouts and sections
		/// <summary>The string assigned to Layout in the code of the page, or null.</summary>
		static string GetLayoutAssignment(LanguageElement scope)
		{
			if (scope == null)
				return null;
			for (int i = 0; i < scope.NodeCount; i++)
			{
				LanguageElement node = scope.Nodes[i] as LanguageElement;
				Assignment assignment = node as Assignment;
				if (assignment != null && assignment.LeftSide != null && assignment.LeftSide.Name == STR_Layout)
				{
					PrimitiveExpression value = assignment.Expression as PrimitiveExpression;
					if (value != null && value.PrimitiveType == PrimitiveType.String)
						return value.PrimitiveValue as string;
				}
				string found = GetLayoutAssignment(node);
				if (found != null)
					return found;
			}
			return null;
		}
		static SourceFile FindProjectFile(SourceFile file, string path)
		{
			ProjectElement project = file.Project as ProjectElement;
			if (project == null || !File.Exists(path))
				return null;
			return project.FindDiskFile(Path.GetFullPath(path));
		}
		static string ResolvePagePath(SourceFile file, string path)
		{
			path = path.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar);
			if (path.StartsWith("~"))
			{
				string projectFolder = GetProjectFolder(file);
				return projectFolder == null ? null : Path.Combine(projectFolder, path.TrimStart('~', Path.DirectorySeparatorChar));
			}
			return Path.Combine(Path.GetDirectoryName(file.FilePath), path);
		}
		/// <summary>
		/// The layout of a page: the one its own code assigns to Layout, else the one the nearest
		/// _ViewStart page (in its folder or above, up to the project's) assigns; null when none is
		/// in the project.
		/// </summary>
		public static SourceFile GetLayoutPageFileNode(SourceFile file)
		{
			if (file == null || string.IsNullOrEmpty(file.FilePath))
				return null;
			string layout = GetLayoutAssignment(file);
			SourceFile assigner = file;
			string projectFolder = GetProjectFolder(file);
			for (string folder = Path.GetDirectoryName(file.FilePath); layout == null && !string.IsNullOrEmpty(folder); folder = Path.GetDirectoryName(folder))
			{
				SourceFile viewStart = FindProjectFile(file, Path.Combine(folder, STR_ViewStart + Path.GetExtension(file.FilePath)));
				if (viewStart != null)
				{
					layout = GetLayoutAssignment(viewStart);
					assigner = viewStart;
				}
				if (projectFolder == null || string.Equals(folder, projectFolder, StringComparison.OrdinalIgnoreCase))
					break;
			}
			if (string.IsNullOrEmpty(layout))
				return null;
			string path = ResolvePagePath(assigner, layout);
			return path == null ? null : FindProjectFile(file, path);
		}
		/// <summary>The section a code text mentions: the first string argument of RenderSection or IsSectionDefined.</summary>
		static string GetMentionedSection(string code)
		{
			if (string.IsNullOrEmpty(code))
				return null;
			foreach (string mention in _SectionMentions)
			{
				int index = code.IndexOf(mention + "(", StringComparison.Ordinal);
				if (index < 0)
					continue;
				int open = code.IndexOf('"', index);
				int close = open < 0 ? -1 : code.IndexOf('"', open + 1);
				if (close > open)
					return code.Substring(open + 1, close - open - 1);
			}
			return null;
		}
		/// <summary>The first element of the layout that renders (or tests) the section of that name.</summary>
		public static void FindSectionMention(SourceFile layoutPage, string sectionName, ref IElement sectionMention)
		{
			if (layoutPage == null || string.IsNullOrEmpty(sectionName))
				return;
			for (LanguageElement node = layoutPage.FirstChild; node != null; node = node.NextNode)
				if (node is IAspCodeEmbedding && !(node is RazorSection) && GetMentionedSection(node.Name) == sectionName)
				{
					sectionMention = node;
					return;
				}
		}
		/// <summary>The definition of the section of that name at the top level of the page, or null.</summary>
		public static RazorSection GetSectionDeclaration(SourceFile file, string sectionName)
		{
			if (file == null)
				return null;
			for (int i = 0; i < file.NodeCount; i++)
			{
				RazorSection section = file.Nodes[i] as RazorSection;
				if (section != null && section.Name == sectionName)
					return section;
			}
			return null;
		}
		/// <summary>
		/// The section at the caret: the section definition the caret is on, or the section a layout's
		/// RenderSection or IsSectionDefined at the caret names; the element is the definition or the
		/// mention. Null when the caret is on neither.
		/// </summary>
		public static string GetRazorSectionNameFromCaret(SourcePoint caret, SourceFile file, out LanguageElement element)
		{
			element = null;
			if (file == null || caret.IsEmpty)
				return null;
			for (LanguageElement node = file.FirstChild; node != null; node = node.NextNode)
			{
				if (!(node is IAspCodeEmbedding) || !node.Range.Contains(caret))
					continue;
				string name = node is RazorSection ? node.Name : GetMentionedSection(node.Name);
				if (!string.IsNullOrEmpty(name))
				{
					element = node;
					return name;
				}
			}
			return null;
		}
		#endregion
	}
}
