/*
 * Static helpers over the Visual Studio automation model (EnvDTE). Kind checks compare a project's
 * or item's Kind with GUID strings through CheckKind, and IsValidProject means a kind that is not
 * on the exclusion list in IsInValidProjectKind. GetProjects walks the solution through three
 * GetProjectsRecursive overloads that alternate between project collections and item collections,
 * keeping valid projects and descending into everything else. The property readers locate EnvDTE
 * properties by name through GetProperty and turn lookup or conversion failures into null, empty
 * or false results, logging some of them.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;


namespace DevExpress.CodeRush.VisualStudio.Utils {
	public class EnvDTEUtils {
		/// <summary>
		/// Holds only a DTE assigned through the internal setter. The getter does not store the
		/// service lookup, so GlobalProvider is queried on every read until one is assigned.
		/// </summary>
		private static DTE applicationObject;
		public static DTE ApplicationObject {
			get {
				if (applicationObject != null)
					return applicationObject;
				return Microsoft.VisualStudio.Shell.ServiceProvider.GlobalProvider.GetService(typeof(DTE)) as DTE;
			}
			internal set { applicationObject = value; }
		}

		#region Constants

		const string STR_vsProjectItemKindMisc = "{66A2671F-8FB5-11D2-AA7E-00C04F688DDE}";
		const string STR_vsProjectItemKindPhysicalFile = "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}";
		const string STR_vsProjectItemKindPhysicalFolder = "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}";
		const string STR_vsProjectItemKindVirtualFolder = "{6BB5F8F0-4483-11D3-8BCF-00C04F8EC28C}";
		const string STR_vsProjectItemKindSubProject = "{EA6618E8-6E24-4528-94BE-6889FE16485C}";
		const string STR_vsProjectKindUnmodeled = "{67294A52-A4F0-11D2-AA88-00C04F688DDE}";
		const string STR_vsProjectKindMisc = "{66A2671D-8FB5-11D2-AA7E-00C04F688DDE}";
		const string STR_vsProjectKindSolutionItems = "{66A26722-8FB5-11D2-AA7E-00C04F688DDE}";
		const string STR_WebProjectKind = "{E24C65DC-7377-472b-9ABA-BC803B73C61A}";
		const string STR_WebAppProjectKind = "{349C5851-65DF-11DA-9384-00065B846F21}";
		public const string STR_CSharp = "CSharp";
		public const string STR_Basic = "Basic";
		const string STR_KindCPlusPlusProject = "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}";
		public const string STR_CPlusPlus = "C/C++";

		#endregion

		/// <summary>
		/// A null or empty value on either side is never a match; otherwise the comparison ignores
		/// case.
		/// </summary>
		static bool CheckKind(string kind, string expected) {
			if (string.IsNullOrEmpty(kind) || string.IsNullOrEmpty(expected))
				return false;
			return string.Compare(kind, expected, true) == 0;
		}
		static bool IsValidSubProject(ProjectItem project) {
			if (project == null)
				return false;
			if (project.SubProject == null)
				return false;
			return IsValidProject(project.SubProject);
		}
		/// <summary>
		/// EnvDTE collections are indexed from 1, hence the loop bounds. An item whose sub-project
		/// has a valid kind is kept, and an item with no children of its own is searched through
		/// its SubProject, which the Project overload below accepts as null. Any other item is
		/// searched through its children.
		/// </summary>
		static void GetProjectsRecursive(List<Project> result, EnvDTE.ProjectItems projects) {
			if (projects == null || projects.Count == 0)
				return;
			int count = projects.Count;
			for (int i = 1; i <= count; i++) {
				ProjectItem item = projects.Item(i);
				if (item == null)
					continue;
				if (IsValidSubProject(item))
					result.Add(item.SubProject);
				else if (item.ProjectItems == null || item.ProjectItems.Count == 0)
					GetProjectsRecursive(result, item.SubProject);
				else
					GetProjectsRecursive(result, item.ProjectItems);
			}
		}
		static void GetProjectsRecursive(List<Project> result, EnvDTE.Project project) {
			if (project == null)
				return;
			EnvDTE.ProjectItems projects = project.ProjectItems;
			GetProjectsRecursive(result, projects);
		}
		/// <summary>
		/// Top-level projects with a valid kind are kept without looking inside them. Others are
		/// searched through their items, so a valid project nested inside such containers is still
		/// found by alternating between these overloads.
		/// </summary>
		static void GetProjectsRecursive(List<Project> result, EnvDTE.Projects projects) {
			if (projects == null || projects.Count == 0)
				return;
			int count = projects.Count;
			for (int i = 1; i <= count; i++) {
				Project project = projects.Item(i);
				if (project == null)
					continue;
				if (IsValidProject(project))
					result.Add(project);
				else
					GetProjectsRecursive(result, project.ProjectItems);
			}
		}
		/// <summary>
		/// A null solution yields null, not an empty list, and GetProjects passes that through.
		/// </summary>
		static List<Project> GetProjectsRecursive(EnvDTE.Solution solution) {
			if (solution == null)
				return null;
			EnvDTE.Projects projects = solution.Projects;
			List<Project> result = new List<Project>();
			GetProjectsRecursive(result, projects);
			return result;
		}
		/// <summary>
		/// Ten kinds count as invalid, some named by the constants above and some written inline.
		/// Because CheckKind rejects null and empty, a null or empty kind matches none of them, so
		/// IsValidProject treats it as valid.
		/// </summary>
		static bool IsInValidProjectKind(string projectKind) {
			return CheckKind(projectKind, "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}")
				|| CheckKind(projectKind, STR_vsProjectKindUnmodeled)
				|| CheckKind(projectKind, "{96410B9F-3542-4A14-877F-BC7227B51D3B}")
				|| CheckKind(projectKind, STR_vsProjectItemKindMisc)
				|| CheckKind(projectKind, STR_vsProjectItemKindPhysicalFile)
				|| CheckKind(projectKind, STR_vsProjectItemKindPhysicalFolder)
				|| CheckKind(projectKind, STR_vsProjectKindSolutionItems)
				|| CheckKind(projectKind, STR_vsProjectItemKindVirtualFolder)
				|| CheckKind(projectKind, "{66A2671E-8FB5-11D2-AA7E-00C04F688DDE}")
				|| CheckKind(projectKind, "{66A26721-8FB5-11D2-AA7E-00C04F688DDE}");
		}
		/// <summary>
		/// Any exception from the name lookup is read as the property being absent.
		/// </summary>
		static Property GetPropertyByName(EnvDTE.Properties properties, string propertyName) {
			try {
				return properties.Item(propertyName);
			}
			catch(Exception) {
				return null;
			}
		}
		public static bool IsValidProject(string projectKind) {
			return !IsInValidProjectKind(projectKind);
		}
		public static bool IsValidProject(Project project) {
			if (project == null)
				return false;
			return IsValidProject(project.Kind);
		}
		public static bool IsUnmodeledProject(Project project) {
			if (project == null)
				return false;
			return IsUnmodeledProject(project.Kind);
		}
		public static bool IsUnmodeledProject(string kind) {
			if (kind == null || kind.Length == 0)
				return false;
			return CheckKind(kind, STR_vsProjectKindUnmodeled);
		}
		public static bool IsMiscProject(Project project) {
			if (project == null)
				return false;
			return IsMiscProject(project.Kind);
		}
		public static bool IsMiscProject(string kind) {
			if (kind == null || kind.Length == 0)
				return false;
			return CheckKind(kind, STR_vsProjectKindMisc);
		}
		public static bool IsSolutionItemProject(Project project) {
			if (project == null)
				return false;
			return IsSolutionItemProject(project.Kind);
		}
		public static bool IsSolutionItemProject(string kind) {
			if (kind == null || kind.Length == 0)
				return false;
			return CheckKind(kind, STR_vsProjectKindSolutionItems);
		}
		public static bool IsPhysicalFile(ProjectItem item) {
			if (item == null)
				return false;
			return CheckKind(item.Kind, STR_vsProjectItemKindPhysicalFile);
		}
		public static bool IsPhysicalFolder(ProjectItem item) {
			if (item == null)
				return false;
			return CheckKind(item.Kind, STR_vsProjectItemKindPhysicalFolder);
		}
		public static bool IsVirtualFolder(ProjectItem item) {
			if (item == null)
				return false;
			return CheckKind(item.Kind, STR_vsProjectItemKindVirtualFolder);
		}
		public static bool IsMiscItem(ProjectItem item) {
			if (item == null)
				return false;
			return CheckKind(item.Kind, STR_vsProjectItemKindMisc);
		}
		public static bool IsSubProject(ProjectItem item) {
			if (item == null)
				return false;
			// Either the unmodeled project kind or the sub-project item kind qualifies.
			return CheckKind(item.Kind, STR_vsProjectKindUnmodeled) || CheckKind(item.Kind, STR_vsProjectItemKindSubProject);
		}
		public static IEnumerable<Project> GetProjects(Solution solution) {
			return GetProjectsRecursive(solution);
		}
		public static bool IsWebProject(Project project) {
			if (project == null)
				return false;
			return CheckKind(project.Kind, STR_WebProjectKind);
		}
		public static bool IsWebAppProject(Project project) {
			if (project == null)
				return false;
			return CheckKind(project.Kind, STR_WebAppProjectKind);
		}
		/// <summary>
		/// The result depends on the case. It is empty for a null item, a non-dependent item or any
		/// exception, and null when there is no IsDependentFile property. Otherwise it is the
		/// FullPath of the item that owns this item's collection. A Value that is not a bool counts
		/// as false.
		/// </summary>
		public static string GetDependentUpon(ProjectItem projectItem) {
			if (projectItem == null)
				return string.Empty;
			try {
				Property isDependentFileProperty = GetProperty(projectItem.Properties, "IsDependentFile");
				if (isDependentFileProperty == null)
					return null;
				else if(!((isDependentFileProperty.Value is bool) ? (bool) isDependentFileProperty.Value : false))
					return string.Empty;
				// For an item directly under a project, the collection's parent is a Project, so
				// the cast gives null and the result is empty.
				ProjectItem parent = projectItem.Collection.Parent as ProjectItem;
				if (parent != null)
					return GetFullPathProperty(parent.Properties);
				else
					return string.Empty;
			} catch {
				return string.Empty;
			}
		}
		public static bool GetIsLinkProperty(ProjectItem projectItem) {
			if (projectItem == null)
				return false;
			try {
				Property isLinkProperty = GetProperty(projectItem.Properties, "IsLink");
				if (isLinkProperty == null)
					return false;
				// The cast throws when Value is not a bool; the catch logs that and returns false.
				return (bool) isLinkProperty.Value;
			}
			catch (Exception ex) {
				CodeRush.Platform.Diagnostics.Log.SendException(ex);
				return false;
			}
		}
		public static bool GetIsCustomToolOutputProperty(ProjectItem projectItem) {
			if (projectItem == null)
				return false;
			try {
				Property isCustomToolOutputProperty = GetProperty(projectItem.Properties, "IsCustomToolOutput");
				if (isCustomToolOutputProperty == null)
					return false;
				return (bool) isCustomToolOutputProperty.Value;
			}
			catch (Exception ex) {
				CodeRush.Platform.Diagnostics.Log.SendException(ex);
				return false;
			}
		}
		public static Property GetProperty(EnvDTE.Properties properties, string propertyName) {
			if (properties == null)
				return null;
			// The name lookup only gates the search: when it finds nothing, null is returned
			// without scanning.
			Property searchResult = GetPropertyByName(properties, propertyName);
			if(searchResult == null)
				return null;
			int count = properties.Count;
			// The scan returns the first property whose Name equals propertyName under a
			// case-sensitive string.Compare. If the lookup matched a name with different case, the
			// scan finds nothing and null is returned.
			for (int i = 1; i <= count; i++) {
				Property property = properties.Item(i);
				if (property == null)
					continue;
				string name = property.Name;
				if(string.IsNullOrEmpty(name))
					continue;
				if(string.Compare(name, propertyName) == 0)
					return property;
			}
			return null;
		}
		public static string GetFullPathProperty(EnvDTE.Properties properties) {
			try {
				Property fullPath = GetProperty(properties, "FullPath");
				if (fullPath == null)
					return string.Empty;
				// A Value that is not a string gives null here rather than an empty string.
				return fullPath.Value as string;
			}
			catch (Exception ex) {
				CodeRush.Platform.Diagnostics.Log.SendException(ex);
				return string.Empty;
			}
		}
		public static Project GetEnvDTEProject(IVsProject vsProject) {
			IVsHierarchy hierarchy = vsProject as IVsHierarchy;
			if (hierarchy == null)
				return null;
			object extensibilityObject;
			// The root item's VSHPROPID_ExtObject is the automation object; anything that is not
			// an EnvDTE Project gives null.
			hierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out extensibilityObject);
			return extensibilityObject as Project;
		}
		public static IEnumerable<Document> GetOpenedDocuments() {
			var docs = new List<Document>();
			var dte = EnvDTEUtils.ApplicationObject;
			if (dte == null || dte.Documents == null)
				return docs;
			foreach (Document doc in dte.Documents) {
				// A null document yields a null name here, so it is skipped before ActiveWindow is
				// read; documents without an active window are skipped too.
				if (string.IsNullOrEmpty(doc == null ? null : doc.FullName))
					continue;
				if (doc.ActiveWindow == null)
					continue;
				docs.Add(doc);
			}
			return docs;
		}
	}
}
