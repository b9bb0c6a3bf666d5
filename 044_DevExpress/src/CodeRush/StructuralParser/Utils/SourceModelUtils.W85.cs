using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The MVC conventions 106's MVC searcher asks: controllers, the calls that name actions, layouts and their pages.</summary>
	public static partial class SourceModelUtils
	{
		static readonly string[] _ActionFirstCalls = { "Action", "RenderAction", "RedirectToAction", "BeginForm" };
		const string STR_ActionName = "actionName";

		/// <summary>A class named ...Controller that derives from an MVC controller base class.</summary>
		public static bool IsMvcControllerClass(IClassElement clazz)
		{
			return clazz != null && IsControllerName(clazz.Name) && DerivesFromController(clazz, new HashSet<ITypeElement>());
		}
		/// <summary>The controller the element names (by an MVC call's arguments), or null.</summary>
		public static ITypeElement GetMvcController(IElement element)
		{
			return GetMvcController(element, false) as ITypeElement;
		}
		/// <summary>
		/// The index of the action name among the arguments of an MVC call of that name: 1 for ActionLink("text", "Action",
		/// "Controller"), 0 for Action, RenderAction, RedirectToAction and BeginForm ("Action", "Controller"); -1 for any other.
		/// </summary>
		public static int GetActionArgumentIndex(string methodName)
		{
			if (methodName == "ActionLink")
				return 1;
			return Array.IndexOf(_ActionFirstCalls, methodName) >= 0 ? 0 : -1;
		}
		/// <summary>
		/// The controller a call names no controller for: the folder of the view it is in (Views/&lt;Controller&gt;/...,
		/// none for Views/Shared), else the controller class it is in (without the Controller suffix); empty for neither.
		/// </summary>
		public static string GetControllerNameFromPath(IElement element)
		{
			string path = GetFilePath(element);
			if (!string.IsNullOrEmpty(path) && IsViewPath(path))
			{
				string folder = Path.GetFileName(Path.GetDirectoryName(path));
				return string.Equals(folder, STR_Shared, StringComparison.OrdinalIgnoreCase) || string.Equals(folder, STR_Views, StringComparison.OrdinalIgnoreCase) ? string.Empty : folder;
			}
			for (IElement current = element; current != null; current = current.Parent)
			{
				ITypeElement type = current as ITypeElement;
				if (type != null)
					return IsControllerName(type.Name) ? GetControllerName(type) : string.Empty;
			}
			return string.Empty;
		}
		/// <summary>
		/// The methods of the element's solution that name an action by a string: the MVC helpers (see
		/// GetActionArgumentIndex) declared with an actionName parameter, in the types of every project.
		/// </summary>
		public static IElementCollection GetMvcActionUsingMethods(IElement element)
		{
			IElementCollection result = new IElementCollection();
			if (element == null)
				return result;
			List<ProjectElement> projects = new List<ProjectElement>();
			SolutionElement solution = element.Solution as SolutionElement;
			if (solution != null)
				foreach (ProjectElement project in solution.AllProjects)
					projects.Add(project);
			else if (element.Project is ProjectElement)
				projects.Add((ProjectElement)element.Project);
			foreach (ProjectElement project in projects)
				foreach (ITypeElement type in project.AllTypes)
					foreach (IElement member in type.Members)
					{
						IMethodElement method = member as IMethodElement;
						if (method != null && GetActionArgumentIndex(method.Name) >= 0 && HasParameter(method, STR_ActionName))
							result.Add(method);
					}
			return result;
		}
		static bool HasParameter(IMethodElement method, string name)
		{
			if (method.Parameters == null)
				return false;
			for (int i = 0; i < method.Parameters.Count; i++)
				if (method.Parameters[i] != null && string.Equals(method.Parameters[i].Name, name, StringComparison.OrdinalIgnoreCase))
					return true;
			return false;
		}
		/// <summary>The page's own path and those of its layouts, each the layout of the one before (see GetLayoutPageFileNode).</summary>
		public static List<string> GetLayoutPaths(SourceFile file)
		{
			List<string> result = new List<string>();
			for (SourceFile current = file; current != null && !string.IsNullOrEmpty(current.FilePath); current = GetLayoutPageFileNode(current))
			{
				if (result.Contains(current.FilePath))
					break;
				result.Add(current.FilePath);
			}
			return result;
		}
		/// <summary>
		/// The Razor pages of the project that are one of the layouts, or whose layouts include one of them: the pages that
		/// define or render the sections those layouts share.
		/// </summary>
		public static List<string> GetRelatedPages(List<string> layoutPaths, ProjectElement project)
		{
			List<string> result = new List<string>();
			if (layoutPaths == null || layoutPaths.Count == 0 || project == null)
				return result;
			foreach (object node in project.AllFiles)
			{
				SourceFile file = node as SourceFile;
				if (file == null || string.IsNullOrEmpty(file.FilePath) || !IsRazorFile(file) || result.Contains(file.FilePath))
					continue;
				foreach (string path in GetLayoutPaths(file))
					if (layoutPaths.Contains(path))
					{
						result.Add(file.FilePath);
						break;
					}
			}
			return result;
		}
	}
}
