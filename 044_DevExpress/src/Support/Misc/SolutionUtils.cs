using System;
using EnvDTE;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Helpers for the IDE's solution and project objects.</summary>
	public static class SolutionUtils
	{
		/// <summary>
		/// The project's type GUIDs, ';'-separated as the project file lists them in
		/// ProjectTypeGuids; a project file that lists none gives the project's own kind.
		/// </summary>
		public static string GetProjectTypeGuids(Project project)
		{
			if (project == null)
				return null;
			string fileName = project.FullName;
			if (!string.IsNullOrEmpty(fileName) && System.IO.File.Exists(fileName))
			{
				System.Xml.XmlDocument document = new System.Xml.XmlDocument();
				document.Load(fileName);
				foreach (System.Xml.XmlNode node in document.GetElementsByTagName("ProjectTypeGuids"))
					if (!string.IsNullOrEmpty(node.InnerText))
						return node.InnerText.Trim();
			}
			return project.Kind;
		}
	}
}
