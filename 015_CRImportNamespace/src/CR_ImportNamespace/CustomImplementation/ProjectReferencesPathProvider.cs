/*
 * Gathers the file paths of assembly references from every project in the active solution, keeps
 * only files that exist, and yields each path once regardless of letter case.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace CR_ImportNamespace.CustomImplementation
{
	public class ProjectReferencesPathProvider : IAssemblyPathProvider
	{
		public IEnumerable<string> GetPaths()
		{
			Hashtable map = new Hashtable();
			foreach (ProjectElement project in CodeRush.Source.ActiveSolution.AllProjects)
				foreach (string path in GetReferencePaths(project))
					map[path.ToUpper().GetHashCode()] = path;

			// Hashtable values come back in no fixed order, not in project order.
			foreach (string path in map.Values)
				yield return path;
		}

		private IEnumerable<string> GetReferencePaths(IProjectElement project)
		{
			if (project == null)
				yield break;
			// Projects whose source model is not a ProjectSourceModelCache contribute no paths.
			ProjectSourceModelCache cache = project.SourceModel as ProjectSourceModelCache;
			if (cache == null)
				yield break;

			foreach (AssemblyReference assRef in cache.Assemblies)
			{
				string path = assRef.FilePath;
				if (!string.IsNullOrEmpty(path) && File.Exists(path))
					yield return path;
			}
		}
	}
}
