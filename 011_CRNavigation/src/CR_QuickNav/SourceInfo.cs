/*
 * Takes a snapshot of CodeRush's active file, namespace, type, project, method or property and
 * solution when an instance is created. It then tells whether an ElementWrapper lies in the same
 * file, type, namespace, project or solution by comparing the wrapper's strings with the snapshot,
 * ignoring case. Each such check returns false when the wrapper or the matching snapshot value is
 * null. It also tells whether an element sits directly in a JavaScript file, remembering the
 * answer for the last file checked.
 */
using System;
using System.IO;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Menus;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace CR_QuickNav {
	public class SourceInfo {
		SourceFile _ActiveFile;
		INamespaceElement _ActiveNamespace;
		ITypeElement _ActiveType;
		ProjectElement _ActiveProject;
		SolutionElement _ActiveSolution;
		Member _ActiveMethodOrProperty;
		ISourceFile _LastFile;
		bool _LastIsJavaScriptFileResult;

		public SourceFile ActiveFile { get { return _ActiveFile; } }
		public INamespaceElement ActiveNamespace { get { return _ActiveNamespace; } }
		public ProjectElement ActiveProject { get { return _ActiveProject; } }
		public SolutionElement ActiveSolution { get { return _ActiveSolution; } }
		public Member ActiveMethodOrProperty { get { return _ActiveMethodOrProperty; } }

		/// <summary>
		/// The solution is captured in every case; with init false all other snapshot values stay
		/// null, so LocatedInActiveSolution is the only check that can return true.
		/// </summary>
		private SourceInfo(bool init)
		{
			if (init)
			{
				_ActiveFile = CodeRush.Source.ActiveFileNode as SourceFile;
				_ActiveNamespace = GetActiveNamespace();
				_ActiveType = CodeRush.Source.ActiveType as ITypeElement;
				_ActiveProject = CodeRush.Source.ActiveProject;
				_ActiveMethodOrProperty = CodeRush.Source.ActiveMethodOrProperty as Member;
			}

			_ActiveSolution = CodeRush.Source.ActiveSolution;
		}

		/// <summary>
		/// Prefers the project's own namespace element found by the active namespace's full name,
		/// and falls back to the active namespace when the project has none.
		/// </summary>
		INamespaceElement GetActiveNamespace()
		{
			INamespaceElement activeNamespace = CodeRush.Source.ActiveNamespace;
			if (activeNamespace == null)
				return null;
			ProjectElement project = (ProjectElement)activeNamespace.Project;
			if (project == null)
				return activeNamespace;
			IElement namespaceFromProject = project.FindElementByFullName(activeNamespace.FullName);
			INamespaceElement namespaceFromNamespaces = namespaceFromProject as INamespaceElement;
			if (namespaceFromNamespaces != null)
				activeNamespace = namespaceFromNamespaces;
			return activeNamespace;
		}

		static bool CheckExtension(SourceFile file, string testExt)
		{
			if ((file == null) || (file.Name == null))
				return false;

			// Path.GetExtension includes the dot, so the test value takes the form ".js"; the
			// comparison ignores case, so "App.JS" matches.
			string ext = System.IO.Path.GetExtension(file.Name);
			if ((ext == null) || (ext.Length == 0))
				return false;

			if (String.Compare(ext, testExt, true) == 0)
				return true;

			return false;
		}

		public static SourceInfo CreateInstance(bool init = true)
		{
			return new SourceInfo(init);
		}

		/// <summary>
		/// _ActiveType and the JavaScript cache are not reset, so LocatedInActiveType can still
		/// return true after Clear.
		/// </summary>
		public void Clear()
		{
			_ActiveFile = null;
			_ActiveNamespace = null;
			_ActiveProject = null;
			_ActiveSolution = null;
			_ActiveMethodOrProperty = null;
		}

		public bool LocatedInActiveFile(ElementWrapper wrapper)
		{
			if (wrapper == null)
				return false;
			if (_ActiveFile == null)
				return false;
			return String.Compare(wrapper.Path, _ActiveFile.FilePath, true) == 0;
		}

		public bool LocatedInActiveType(ElementWrapper wrapper)
		{
			if (wrapper == null)
				return false;
			if (_ActiveType == null)
				return false;
			return String.Compare(wrapper.ParentTypeFullName, _ActiveType.FullName, true) == 0;
		}

		public bool LocatedInActiveNamespace(ElementWrapper wrapper)
		{
			if (wrapper == null)
				return false;
			if (_ActiveNamespace == null)
				return false;
			// This matches on the namespace's Name, whereas the type check uses FullName.
			return String.Compare(wrapper.ParentNamespace, _ActiveNamespace.Name, true) == 0;
		}

		public bool LocatedInActiveProject(ElementWrapper wrapper)
		{
			if (wrapper == null)
				return false;
			if (_ActiveProject == null)
				return false;
			return String.Compare(wrapper.ProjectName, _ActiveProject.Name, true) == 0;
		}

		public bool LocatedInActiveSolution(ElementWrapper wrapper)
		{
			if (wrapper == null)
				return false;
			if (_ActiveSolution == null)
				return false;
			return String.Compare(wrapper.SolutionName, _ActiveSolution.Name, true) == 0;
		}

		public bool LocatedInRootOfJavaScript(IElement element)
		{
			if (element == null)
				return false;
			SourceFile file = element.Parent as SourceFile;
			if (file == null)
				return false;
			// The cache hits by reference on the last file seen, so repeated calls for elements of
			// one file check the extension only once.
			if ((_LastFile != null) && (_LastFile == file))
				return _LastIsJavaScriptFileResult;
			_LastFile = file;
			_LastIsJavaScriptFileResult = IsJavaScriptFile(file);
			return _LastIsJavaScriptFileResult;
		}

		public static bool IsJavaScriptFile(SourceFile file)
		{
			return CheckExtension(file, ".js");
		}
	}
}
