/*
 * Static helpers that drive the IDE automation model for tests. They create, open and close
 * solutions and projects, and find projects, items, documents and references by name or path. They
 * also add, rename, remove and open files and references. Most per-project operations start from
 * FindEnvDTEProject and quietly do nothing when the project is missing or its Object is not a
 * VSLangProj.VSProject. SetUpSolution and TearDownSolution bracket the running test: the first
 * opens the solution that TestUtils prepares for the test method, and the second closes everything
 * and has TestUtils clean up.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.IO;
using EnvDTE;
using VSLangProj;

namespace DevExpress.CodeRush.Core {
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class SolutionHelper {
		/// <summary>
		/// The private constructor keeps the class from being instantiated; every member is static.
		/// </summary>
		private SolutionHelper() {
		}
		/// <summary>
		/// Walks the item tree depth-first. A physical file is opened in the editor only if
		/// CodeRush has a parser for its extension; any other kind of item is descended into
		/// through its own ProjectItems. The null check ends the recursion for items without
		/// children.
		/// </summary>
		static void OpenAllProjectItems(ProjectItems items) {
			if (items == null)
				return;
			foreach (ProjectItem item in items) {
				if (item.Kind == EnvDTE.Constants.vsProjectItemKindPhysicalFile) {
					// The path is used first for its extension and then to activate the file.
					string fileName = item.get_FileNames(0);
					string ext = Path.GetExtension(fileName);
					if (CodeRush.Language.GetParserFromFileExt(ext) == null)
						continue;
					CodeRush.File.Activate(fileName);
				}
				else
					OpenAllProjectItems(item.ProjectItems);
			}
		}
		/// <summary>
		/// True only when the test's method carries a TestSolutionAttribute; a null test counts as
		/// not using one.
		/// </summary>
		public static bool UsesTestSolution(TestInfo test) {
			if (test == null)
				return false;
			TestSolutionAttribute attr = GetTestSolutionAttribute(test);
			return attr != null;
		}
		/// <summary>
		/// Reads only attributes declared on the method itself (inherit is false) and returns the
		/// first one found. It returns null when the test, its method or the attribute is missing.
		/// </summary>
		public static TestSolutionAttribute GetTestSolutionAttribute(TestInfo test) {
			if (test == null)
				return null;
			System.Reflection.MethodInfo mi = test.Method;
			if (mi == null)
				return null;
			object[] attrs = mi.GetCustomAttributes(typeof(TestSolutionAttribute), false);
			if (attrs.Length == 0)
				return null;
			return (TestSolutionAttribute) attrs[0];
		}

		/// <summary>
		/// Keeps, in their original order, the names that begin with path. For names {"A.X.cs",
		/// "B.Y.cs"} and path "A.", the result holds only "A.X.cs". A null array yields an empty
		/// collection, never null.
		/// </summary>
		public static StringCollection FilterResourceNames(string[] names, string path) {
			StringCollection result = new StringCollection();
			if (names == null)
				return result;
			for (int i = 0; i < names.Length; i++) {
				if (names[i].StartsWith(path))
					result.Add(names[i]);
			}
			return result;
		}
		/// <summary>
		/// Asserts that a solution is open, then returns the first project whose Name equals name
		/// exactly, or null.
		/// </summary>
		public static EnvDTE.Project GetProjectByName(string name) {
			Solution aSolution = CodeRush.Solution.Active;
			Assert.IsTrue(aSolution.IsOpen);
			foreach (EnvDTE.Project project in aSolution.Projects) {
				if (project.Name == name) 
					return project;
			}
			return null;
		}
		/// <summary>
		/// Linear search over all documents CodeRush knows; the first document with an exactly
		/// equal Name wins, and null means none matched.
		/// </summary>
		public static Document GetDocumentByName(string name) {
			ReadOnlyDocumentCollection docs = CodeRush.Documents.AllDocuments;
			foreach (Document doc in docs) {
				if (doc.Name == name) 
					return doc;
			}
			return null;
		}
		/// <summary>
		/// Chains GetDocumentByName with two casts. It returns null when no document has the name,
		/// when the document is not a TextDocument, or when its FileNode is not a SourceFile.
		/// </summary>
		public static DevExpress.CodeRush.StructuralParser.SourceFile GetFileNode(string name) {
			Document document = GetDocumentByName(name);
			if (document == null)
				return null;
			TextDocument tDoc = document as TextDocument;
			if (tDoc == null)
				return null;
			return tDoc.FileNode as DevExpress.CodeRush.StructuralParser.SourceFile;
		}
		/// <summary>
		/// Returns the text before the first dot, but only when the path holds at least two dots.
		/// "Proj.Folder.File.cs" gives "Proj", while "File.cs" gives an empty string because it has
		/// no second dot.
		/// </summary>
		public static string GetProjectName(string fullPath) {
			if (fullPath == String.Empty)
				return String.Empty;
			int first = fullPath.IndexOf(".");
			if (first < 0)
				return String.Empty;
			int second = fullPath.IndexOf(".", first + 1);
			if (second < 0)
				return String.Empty;
			return fullPath.Substring(0, first);
		}
		/// <summary>
		/// Returns the last two dot-separated segments. For "Proj.Folder.File.cs" the last dot
		/// precedes "cs" and the search before it finds the dot before "File", so the result is
		/// "File.cs". Fewer than two dots give an empty string.
		/// </summary>
		public static string GetFileName(string fullPath) {
			if (fullPath == String.Empty)
				return String.Empty;
			int first = fullPath.LastIndexOf(".");
			if (first < 0)
				return String.Empty;
			int second = fullPath.LastIndexOf(".", first - 1);
			if (second < 0)
				return String.Empty;
			return fullPath.Substring(second + 1);
		}
		/// <summary>
		/// Starts from an empty directory: any existing folder at solutionPath is deleted with its
		/// contents and recreated. An open solution is closed without saving, and an existing file
		/// at the target path is removed before Create writes the new solution there.
		/// </summary>
		public static void NewSolution(string solutionPath, string name) {
			if (Directory.Exists(solutionPath))
				Directory.Delete(solutionPath, true);
			Directory.CreateDirectory(solutionPath);
			Solution aSolution = CodeRush.ApplicationObject.Solution;
			if (aSolution.IsOpen)
				aSolution.Close(false);
			string path = Path.Combine(solutionPath, name);
			if (File.Exists(path))
				File.Delete(path);
			aSolution.Create(solutionPath, name);
		}
		/// <summary>
		/// Needs an open solution. It adds a project built from the PlugInProject.csproj template
		/// in the install path's Wizards\Templates.CSharp folder and returns the new project.
		/// </summary>
		public static EnvDTE.Project NewProject(string path, string name) {
			Solution aSolution = CodeRush.ApplicationObject.Solution;
			Assert.IsTrue(aSolution.IsOpen);
			string installPath = System.IO.Path.Combine(CodeRush.Options.Paths.InstallPath, "Wizards\\Templates.CSharp");
			EnvDTE.Project p = aSolution.AddFromTemplate(Path.Combine(installPath, "PlugInProject.csproj"), path, name, false);
			return p;
		}
		/// <summary>
		/// Same exact-name search as GetProjectByName, but it walks the enumerator by hand and does
		/// not assert that a solution is open; the helpers below all use this one.
		/// </summary>
		public static EnvDTE.Project FindEnvDTEProject(string name) {
			Projects projects = CodeRush.Solution.Active.Projects;
			System.Collections.IEnumerator enumerator = projects.GetEnumerator();
			while (enumerator.MoveNext()) {
				EnvDTE.Project project = (EnvDTE.Project)enumerator.Current;
				if (project.Name == name) 
					return project;
			}
			return null;
		}
		/// <summary>
		/// Compares each item's first file name with path using exact, case-sensitive equality. It
		/// looks only at the project's direct items, not inside nested ones. Null or empty input
		/// returns null.
		/// </summary>
		public static ProjectItem FindProjectItem(EnvDTE.Project project, string path) {
			if (project == null || path == null || path == String.Empty)
				return null;
			foreach (ProjectItem item in project.ProjectItems) {
				if (item.get_FileNames(0) == path)
					return item;
			}
			return null;
		}
		/// <summary>
		/// Like FindProjectItem, but compares item names, again only among the project's direct
		/// items.
		/// </summary>
		public static ProjectItem FindProjectItemByName(EnvDTE.Project project, string name) {
			if (project == null || name == null || name == String.Empty)
				return null;
			foreach (ProjectItem item in project.ProjectItems) {
				if (item.Name == name)
					return item;
			}
			return null;
		}
		/// <summary>
		/// Entries of the References collection that are not Reference objects are skipped; the
		/// first reference whose Path equals path is returned.
		/// </summary>
		public static Reference FindReference(VSLangProj.VSProject project, string path) {
			System.Collections.IEnumerator enumerator = project.References.GetEnumerator();
			while (enumerator.MoveNext()) {
				Reference reference = enumerator.Current as Reference;
				if (reference != null)
					if (reference.Path == path)
						return reference;
			}
			return null;
		}
		/// <summary>
		/// A project that cannot be found is silently left alone.
		/// </summary>
		public static void RenameProject(string oldProjectName, string newProjectName) {
			EnvDTE.Project project = SolutionHelper.FindEnvDTEProject(oldProjectName);
			if (project == null)
				return;
			project.Name = newProjectName;
		}
		/// <summary>
		/// Does nothing when the project is missing, is not a VSLangProj.VSProject, or has no
		/// direct item whose file path equals path.
		/// </summary>
		public static void RenameFileInProject(string projectName, string path, string newName) {
			EnvDTE.Project project = SolutionHelper.FindEnvDTEProject(projectName);
			if (project == null)
				return;
#pragma warning disable 0168
			if (!(project.Object is VSLangProj.VSProject))
				return;
#pragma warning restore
			ProjectItem item = SolutionHelper.FindProjectItem(project, path);
			if (item != null)
				item.Name = newName;
		}
		/// <summary>
		/// A failed cast is treated like a non-VSLangProj.VSProject project, and nothing is added.
		/// </summary>
		public static void AddProjectReference(string projectName, string path) {
			EnvDTE.Project project = SolutionHelper.FindEnvDTEProject(projectName);
			if (project == null)
				return;
			VSLangProj.VSProject vsProject;
			try {
				vsProject = (VSLangProj.VSProject) project.Object;
			}
			catch {
				vsProject = null;
			}
			if (vsProject == null)
				return;
			vsProject.References.Add(path);
		}
		/// <summary>
		/// Adds the file at path to the project's top-level items; a missing or non-VSLangProj
		/// project is skipped.
		/// </summary>
		public static void AddFileToProject(string projectName, string path) {
			EnvDTE.Project project = SolutionHelper.FindEnvDTEProject(projectName);
			if (project == null)
				return;
#pragma warning disable 0168
			if (!(project.Object is VSLangProj.VSProject))
				return;
#pragma warning restore
			project.ProjectItems.AddFromFile(path);
		}
		/// <summary>
		/// Removes the matching direct item from the project when one is found.
		/// </summary>
		public static void RemoveFileFromProject(string projectName, string path) {
			EnvDTE.Project project = SolutionHelper.FindEnvDTEProject(projectName);
			if (project == null) {
				return;
			}
#pragma warning disable 0168
			if (!(project.Object is VSLangProj.VSProject))
				return;
#pragma warning restore
			ProjectItem item = SolutionHelper.FindProjectItem(project, path);
			if (item != null)
				item.Remove();
		}
		/// <summary>
		/// Resolves the reference by its Path through FindReference before removing it. A missing
		/// project, a failed cast or an unmatched path leaves the project unchanged.
		/// </summary>
		public static void RemoveProjectReference(string projectName, string path) {
			EnvDTE.Project project = SolutionHelper.FindEnvDTEProject(projectName);
			if (project == null)
				return;
			VSLangProj.VSProject vsProject;
			try {
				vsProject = (VSLangProj.VSProject) project.Object;
			}
			catch {
				vsProject = null;
			}
			if (vsProject == null)
				return;
			Reference reference = SolutionHelper.FindReference(vsProject, path);
			if (reference != null)
				reference.Remove();
		}
		/// <summary>
		/// The item lookup only confirms that path belongs to the project; the editor is then
		/// activated with the given path itself.
		/// </summary>
		public static void OpenProjectItem(string projectName, string path) {
			EnvDTE.Project project = SolutionHelper.FindEnvDTEProject(projectName);
			if (project == null)
				return;
#pragma warning disable 0168
			if (!(project.Object is VSLangProj.VSProject))
				return;
#pragma warning restore
			ProjectItem item = SolutionHelper.FindProjectItem(project, path);
			if (item != null)
				CodeRush.File.Activate(path);
		}
		/// <summary>
		/// Finds the item by name and opens its first file path, which differs from the name that
		/// was passed in.
		/// </summary>
		public static void OpenProjectItemByName(string projectName, string name) {
			EnvDTE.Project project = SolutionHelper.FindEnvDTEProject(projectName);
			if (project == null)
				return;
#pragma warning disable 0168
			if (!(project.Object is VSLangProj.VSProject))
				return;
#pragma warning restore
			ProjectItem item = SolutionHelper.FindProjectItemByName(project, name);
			if (item == null)
				return;
			string path = item.get_FileNames(0);
			if (path != null)
				CodeRush.File.Activate(path);
		}
		/// <summary>
		/// Opens every parsable file of the named project, recursing through its items;
		/// GetProjectByName asserts that a solution is open.
		/// </summary>
		public static void OpenAllProjectItems(string name) {
			EnvDTE.Project project = SolutionHelper.GetProjectByName(name);
			OpenAllProjectItems(project.ProjectItems);
		}
		/// <summary>
		/// Closes the solution without saving before deleting its folder recursively, undoing what
		/// NewSolution created.
		/// </summary>
		public static void CloseSolution(string solutionPath) {
			CodeRush.ApplicationObject.Solution.Close(false);
			if (Directory.Exists(solutionPath))
				Directory.Delete(solutionPath, true);
		}
		/// <summary>
		/// Removes the project from the active solution when it is found.
		/// </summary>
		public static void CloseProject(string name) {
			EnvDTE.Project project = SolutionHelper.FindEnvDTEProject(name);
			if (project == null)
				return;
			CodeRush.Solution.Active.Remove(project);
		}
		/// <summary>
		/// Closes the item's open document without saving changes.
		/// </summary>
		public static void CloseProjectItem(string projectName, string path) {
			EnvDTE.Project project = SolutionHelper.FindEnvDTEProject(projectName);
			if (project == null)
				return;
#pragma warning disable 0168
			if (!(project.Object is VSLangProj.VSProject))
				return;
#pragma warning restore
			ProjectItem item = SolutionHelper.FindProjectItem(project, path);
			if (item != null)
				item.Document.Close(EnvDTE.vsSaveChanges.vsSaveChangesNo);
		}
		/// <summary>
		/// Asks TestUtils to prepare the solution for the running test's method and opens the
		/// returned path. A null or empty path means there is nothing to open, and null is
		/// returned. FireSolutionOpened is raised right after Open, before the parsed
		/// ActiveSolution is returned.
		/// </summary>
		public static DevExpress.CodeRush.StructuralParser.SolutionElement SetUpSolution() {
			TestInfo test = CodeRush.Test.RunningTest;
			string path = TestUtils.PrepareTestSolution(test.Method);
			if (path == null || path.Length == 0)
				return null;
			CodeRush.ApplicationObject.Solution.Open(path);
			SolutionHelper.FireSolutionOpened();
			return CodeRush.Source.ActiveSolution;
		}
		/// <summary>
		/// Counterpart to SetUpSolution. It closes the active document and the solution without
		/// saving, then hands the running test's method to TestUtils.CleanUpTestSolution once the
		/// solution is closed.
		/// </summary>
		public static void TearDownSolution() {
			TestInfo test = CodeRush.Test.RunningTest;
			if (CodeRush.Documents.Active != null)
				CodeRush.Documents.Active.Close(EnvDTE.vsSaveChanges.vsSaveChangesNo);
			CodeRush.ApplicationObject.Solution.Close(false);
			TestUtils.CleanUpTestSolution(test.Method);
		}
		/// <summary>
		/// Raises the solution-opened event through EventNexus; SetUpSolution calls it after
		/// opening a test solution.
		/// </summary>
		public static void FireSolutionOpened() {
			EventNexus.FireSolutionOpened();
		}
	}
}
