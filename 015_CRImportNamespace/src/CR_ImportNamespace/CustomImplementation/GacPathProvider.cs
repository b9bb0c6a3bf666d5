/*
 * Lazily lists every .dll under the GAC, GAC_32 and GAC_MSIL folders of both the classic and the
 * .NET 4 assembly roots, walking each folder tree depth-first.
 */
using System.IO;
using System.Collections.Generic;

namespace CR_ImportNamespace.CustomImplementation
{
	public class GacPathProvider : IAssemblyPathProvider
	{
		public IEnumerable<string> GetPaths()
		{
			foreach (string gacFolder in GetGacFolders())
				foreach (string path in GetAssembliesRecursive(gacFolder))
					yield return path;
		}
		private IEnumerable<string> GetGacFolders()
		{
			string[] baseFolders = 
			{ 
				FrameworkHelper.GetGacPathPart(), FrameworkHelper.GetGac40PathPart() 
			};
			string[] gacSubFolders = { "GAC", "GAC_32", "GAC_MSIL" };

			foreach (string baseFolder in baseFolders)
				foreach (string gacSubFolder in gacSubFolders)
				{
					string gacFolder = Path.Combine(baseFolder, gacSubFolder);
					// Missing folders are skipped so Directory.GetFiles is never called on a path
					// that does not exist.
					if (Directory.Exists(gacFolder))
						yield return gacFolder;
				}
		}
		private IEnumerable<string> GetAssembliesRecursive(string folder)
		{
			// A folder's own files are yielded before its subfolders are searched.
			string[] assemblies = Directory.GetFiles(folder, "*.dll");
			foreach (string str in assemblies)
				yield return str;
			
			string[] subFolders = Directory.GetDirectories(folder);
			foreach (string subFolder in subFolders)
				foreach (string str in GetAssembliesRecursive(subFolder))
					yield return str;
		}
	}
}
