/*
 * Keeps a most-recently-used list of code elements for each project and stores it as XML in a
 * DecoupledStorage node named RecentElements. Load reads each ProjectGroup node whose project
 * exists in the active solution. ElementLocator turns each stored RecentElement (file path,
 * element type, name range, usage date) back into a live element by scanning that file's elements,
 * and it drops nodes that no longer resolve. RegisterElement moves a used element to the front of
 * its project's list, GetRecentElements walks the lists, and Save writes them out again.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Menus;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.CodeRush.UserControls;
using System.Linq;
using System.Collections;
using System.Globalization;
using XmlElement = System.Xml.XmlElement;
using XmlNode = System.Xml.XmlNode;

namespace CR_QuickNav {
	public class RecentItemsProcessor {
		private Dictionary<string, ProjectGroup> _Projects;
		/// <summary>
		/// Holds the root of the last loaded storage node; Save uses it to carry over groups for
		/// projects that were not loaded, and Clear leaves it in place.
		/// </summary>
		XmlElement _XmlRoot;

		class ElementLocator
		{
			private ElementLocator()
			{
			}

			private static TextRange ParseRange(string value)
			{
				TextRange emptyValue = TextRange.Empty;
				if (String.IsNullOrEmpty(value))
					return emptyValue;
				string[] numbers = value.Split(',');
				if ((numbers == null) || (numbers.Length != 4))
					return emptyValue;
				int startLine;
				if (!int.TryParse(numbers[0], out startLine))
					return emptyValue;
				int startOffset;
				if (!int.TryParse(numbers[1], out startOffset))
					return emptyValue;
				int endLine;
				if (!int.TryParse(numbers[2], out endLine))
					return emptyValue;
				int endOffset;
				if (!int.TryParse(numbers[3], out endOffset))
					return emptyValue;
				return new TextRange(startLine, startOffset, endLine, endOffset);
			}

			/// <summary>
			/// Caches one element enumerator per file path for the whole Load, so several recent
			/// elements in one file fetch it from the source model once. Keys compare
			/// case-sensitively, and a null result is not cached, so it is requested again for the
			/// next node.
			/// </summary>
			private static IEnumerable<IElement> GetFileEnumerator(Dictionary<string, IEnumerable<IElement>> fileEnums, ProjectElement project, string filePath)
			{
				if (string.IsNullOrEmpty(filePath))
					return null;
				IEnumerable<IElement> fileEnumerator;
				if (!fileEnums.TryGetValue(filePath, out fileEnumerator))
				{
					fileEnumerator = project.SourceModel.GetFileEnumerator(filePath);
					if (fileEnumerator != null)
						fileEnums.Add(filePath, fileEnumerator);
				}
				return fileEnumerator;
			}

			/// <summary>
			/// Matches when one of the element's source files has the given path, ignoring case,
			/// and the NameRanges entry at that same index equals the stored range; non-SourceFile
			/// entries and files without a path are skipped.
			/// </summary>
			private static bool ContainsLocation(IElement element, string filePath, TextRange range)
			{
				if (element.Files == null)
					return false;
				for (var i = 0; i < element.Files.Count; i++)
				{
					var file = element.Files[i] as SourceFile;
					if (file == null)
						continue;
					if (String.IsNullOrEmpty(file.FilePath))
						continue;
					if (String.Compare(file.FilePath, filePath, true) != 0)
						continue;
					if (element.NameRanges[i] == range)
						return true;
				}
				return false;
			}

			public static IElement LocateElement(ProjectElement project, Dictionary<string, IEnumerable<IElement>> fileEnums, XmlNode node, out DateTime usageDate)
			{
				// This is assigned first so the out value is set on every early return; a failed
				// TryParseExact below overwrites it, but the method then returns null.
				usageDate = DateTime.UtcNow;
				if ((project == null) || (node == null))
					return null;
				try
				{
					var filePath = node.Attributes["FilePath"];
					var elementType = node.Attributes["ElementType"];
					var elementName = node.Attributes["ElementName"];
					var range = node.Attributes["Range"];
					var usage = node.Attributes["UsageDate"];
					if ((filePath == null) || (elementType == null) || (range == null) || (usage == null))
						return null;

					if (!DateTime.TryParseExact(usage.Value, "G",
											CultureInfo.InvariantCulture,
											DateTimeStyles.None, out usageDate))
						return null;

					// An element type name that is not a LanguageElementType member makes
					// Enum.Parse throw, and the catch below turns that, like any other exception
					// here, into null.
					var sType = (LanguageElementType)Enum.Parse(typeof(LanguageElementType), elementType.Value);
					var nameRange = ParseRange(range.Value);
					if (nameRange.IsEmpty)
						return null;

					var fileEnumerator = GetFileEnumerator(fileEnums, project, filePath.Value);
					if (fileEnumerator == null)
						return null;

					// Returns the first element of the stored type whose name range in that file
					// equals the stored range; an element whose name has shifted position no
					// longer matches and is dropped.
					foreach (var element in fileEnumerator)
					{
						if (element == null)
							continue;

						if (element.ElementType != sType)
							continue;

						if (ContainsLocation(element, filePath.Value, nameRange))
							return element;
					}
				}
				catch
				{
					return null;
				}
				return null;
			}
		}

		class ProjectGroup
		{
			List<ElementWrapper> _RecentElements;
			/// <summary>
			/// RegisterElement trims before inserting, and only when the count already exceeds 300,
			/// so the list levels off at 301 entries.
			/// </summary>
			int _StoredElementsCount = 300;

			public ProjectGroup(string projectName)
			{
				_RecentElements = new List<ElementWrapper>();
				ProjectName = projectName;
			}

			void Read(ProjectElement project, XmlNode projectNode, Dictionary<string, IEnumerable<IElement>> fileEnums)
			{
				UpperCaseLettersCache cache = new UpperCaseLettersCache();

				// Child nodes are stored newest first; each RegisterElement inserts at the front,
				// so they are read from last to first to keep that order.
				for (int i = projectNode.ChildNodes.Count - 1; i >= 0; i--)
				{
					XmlNode node = projectNode.ChildNodes[i];
					DateTime usageDate;
					var element = ElementLocator.LocateElement(project, fileEnums, node, out usageDate);
					if (element == null)
						continue;
					// One UpperCaseLettersCache is shared by all wrappers built for this project
					// during the read.
					var wrapper = new ElementWrapper(cache, element, false, 0, false, false, string.Empty);
					RegisterElement(wrapper, usageDate);
				}
			}

			static bool IsProjectNode(XmlNode node)
			{
				if (node == null)
					return false;
				return (String.Compare(node.Name, "ProjectGroup") == 0);
			}

			public ElementWrapper FindElement(ElementWrapper wrapper)
			{
				foreach (var element in _RecentElements)
				{
					if (element == null)
						continue;
					if ((wrapper == element) || element.IsEqual(wrapper))
						return element;
				}
				return null;
			}

			public void RegisterElement(ElementWrapper wrapper, DateTime usageDate)
			{
				// Removing an earlier entry for the same element keeps each element in the list
				// once, so registering it again just moves it to the front with the new date.
				var current = FindElement(wrapper);
				if (current != null)
					_RecentElements.Remove(current);

				var count = _RecentElements.Count;
				if ((count > 0) && (count > _StoredElementsCount))
					_RecentElements.RemoveAt(count - 1);

				wrapper.UsageDate = usageDate;
				_RecentElements.Insert(0, wrapper);
			}

			public void Write(XmlDocument document, XmlElement root)
			{
				var projectNode = document.CreateElement("ProjectGroup");
				var projectAttr = document.CreateAttribute("Project");
				projectAttr.Value = ProjectName;
				projectNode.Attributes.Append(projectAttr);

				foreach (var element in _RecentElements)
				{
					var node = document.CreateElement("RecentElement");

					var filePath = document.CreateAttribute("FilePath");
					filePath.Value = element.Path;
					node.Attributes.Append(filePath);

					var elementType = document.CreateAttribute("ElementType");
					elementType.Value = element.ElementType.ToString();
					node.Attributes.Append(elementType);

					var elementName = document.CreateAttribute("ElementName");
					elementName.Value = element.Name;
					node.Attributes.Append(elementName);

					var range = document.CreateAttribute("Range");
					var sourceRange = element.Range;
					// An element with an empty range is not written at all, because the node built
					// so far is never appended.
					if (sourceRange.IsEmpty)
						continue;
					range.Value = String.Format("{0},{1},{2},{3}", sourceRange.Start.Line, sourceRange.Start.Offset, sourceRange.End.Line, sourceRange.End.Offset);
					node.Attributes.Append(range);

					var usageDate = document.CreateAttribute("UsageDate");
					// The date is written with the invariant "G" pattern that LocateElement parses
					// with TryParseExact, so the two formats must stay in step.
					usageDate.Value = element.UsageDate.ToString("G", CultureInfo.InvariantCulture);
					node.Attributes.Append(usageDate);

					projectNode.AppendChild(node);
				}
				root.AppendChild(projectNode);
			}

			static string GetProjectName(XmlNode projectNode)
			{
				if (!IsProjectNode(projectNode))
					return String.Empty;
				var attr = projectNode.Attributes["Project"];
				if (attr == null)
					return String.Empty;
				return attr.Value;
			}

			/// <summary>
			/// Returns null when there is no solution, the node is not a ProjectGroup, it has no
			/// Project name, or the solution has no project by that name.
			/// </summary>
			public static ProjectGroup FromNode(SolutionElement solution, XmlNode projectNode, Dictionary<string, IEnumerable<IElement>> fileEnums)
			{
				if ((solution == null) || !IsProjectNode(projectNode))
					return null;
				string projectName = GetProjectName(projectNode);
				if (string.IsNullOrEmpty(projectName))
					return null;
				var project = solution.GetProject(projectName);
				if (project == null)
					return null;

				var projectGroup = new ProjectGroup(projectName);
				projectGroup.Read(project, projectNode, fileEnums);
				return projectGroup;
			}

			public static bool ContainsProject(Dictionary<string, ProjectGroup> projects, XmlNode node)
			{
				var projectName = GetProjectName(node);
				if (string.IsNullOrEmpty(projectName))
					return false;
				return (projects != null) && projects.ContainsKey(projectName);
			}

			public string ProjectName { get; private set; }
			public IEnumerable<ElementWrapper> RecentElements { get { return _RecentElements; } }
		}

		public RecentItemsProcessor()
		{
			_Projects = new Dictionary<string, ProjectGroup>();
		}

		private ElementWrapper FindElement(ElementWrapper wrapper)
		{
			if (wrapper == null)
				return null;

			var projectName = wrapper.ProjectName;
			if (String.IsNullOrEmpty(projectName))
				return null;

			ProjectGroup group;
			if (!_Projects.TryGetValue(projectName, out group))
				return null;

			return group.FindElement(wrapper);
		}

		/// <summary>
		/// Groups are keyed by their Project attribute. Two resolving ProjectGroup nodes with the
		/// same name make Dictionary.Add throw, and the public Load does not catch that.
		/// </summary>
		private void Load(DecoupledStorage storage, SolutionElement solution, Dictionary<string, IEnumerable<IElement>> fileEnums)
		{
			_XmlRoot = storage.ReadXmlNode("RecentElements") as XmlElement;
			if (_XmlRoot == null)
				return;
			foreach (XmlNode node in _XmlRoot.ChildNodes)
			{
				var group = ProjectGroup.FromNode(solution, node, fileEnums);
				if (group != null)
					_Projects.Add(group.ProjectName, group);
			}
		}

		public void Clear()
		{
			_Projects.Clear();
		}

		/// <summary>
		/// Creates an empty group the first time an element from a project is registered; a wrapper
		/// without a project name gets no group and is ignored.
		/// </summary>
		ProjectGroup RegisterGroupIfNeeded(ElementWrapper wrapper)
		{
			if (wrapper == null)
				return null;

			var projectName = wrapper.ProjectName;
			if (String.IsNullOrEmpty(projectName))
				return null;

			ProjectGroup group;
			if (!_Projects.TryGetValue(projectName, out group))
			{
				group = new ProjectGroup(projectName);
				_Projects.Add(projectName, group);
			}
			return group;
		}

		public void RegisterElement(ElementWrapper wrapper, DateTime usageDate)
		{
			if (wrapper == null)
				return;

			var group = RegisterGroupIfNeeded(wrapper);
			if (group == null)
				return;

			group.RegisterElement(wrapper, usageDate);
		}

		/// <summary>
		/// Lazy iterator: elements come project by project in the solution's order, newest first
		/// within each. Registering into a listed project while enumerating changes the underlying
		/// List, which makes the enumeration throw.
		/// </summary>
		public IEnumerable<ElementWrapper> GetRecentElements(SolutionElement scope)
		{
			if (scope == null)
				yield break;
			foreach (var projectParent in scope.ProjectElements)
			{
				var project = projectParent as ProjectElement;
				if (project == null)
					continue;
				if (string.IsNullOrEmpty(project.Name))
					continue;
				ProjectGroup group;
				if (!_Projects.TryGetValue(project.Name, out group))
					continue;
				var elements = group.RecentElements;
				if (elements == null)
					continue;
				foreach (var element in elements)
					yield return element;
			}
		}

		public void Load(DecoupledStorage storage)
		{
			_Projects.Clear();
			if (storage == null)
				return;

			// Elements can only be resolved against the active solution, so without one nothing is
			// loaded.
			var solution = CodeRush.Source.ActiveSolution;
			if (solution == null)
				return;

			var fileEnums = new Dictionary<string, IEnumerable<IElement>>();
			try
			{
				Load(storage, solution, fileEnums);
			}
			finally
			{
				// The cache belongs to this load only and is emptied afterwards, whether or not
				// loading succeeded.
				fileEnums.Clear();
			}
		}

		public void Save(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			if (CodeRush.Source.ActiveSolution == null)
				return;

			XmlDocument storageDoc = new XmlDocument();
			var recentElementsNode = storageDoc.CreateElement("RecentElements");
			storageDoc.AppendChild(recentElementsNode);

			foreach (string version in _Projects.Keys)
			{
				ProjectGroup group = _Projects[version] as ProjectGroup;
				if (group == null)
					continue;
				group.Write(storageDoc, recentElementsNode);
			}
			// Loaded nodes for projects with no list in memory, such as projects outside the
			// active solution, are copied back unchanged so that their history survives the save.
			if (_XmlRoot != null)
				foreach (XmlNode node in _XmlRoot.ChildNodes)
				{
					if (ProjectGroup.ContainsProject(_Projects, node))
						continue;
					var importedNode = storageDoc.ImportNode(node, true);
					recentElementsNode.AppendChild(importedNode);
				}
			storage.WriteXmlNode("RecentElements", recentElementsNode);
		}

		public bool DrawNodeInfo { get; set; }
	}
}
