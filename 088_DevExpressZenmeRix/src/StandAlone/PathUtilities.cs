/*
 * Joins a base directory and a relative path into a local path.
 */
using System;

namespace DevExpress.ZenmeRix.StandAlone {
	public sealed class PathUtilities {
		public static string GetPath(string basePath, string relative) {
			if(string.IsNullOrEmpty(basePath) || string.IsNullOrEmpty(relative))
				return string.Empty;
			if(!relative.StartsWith(".\\") && !relative.StartsWith("..\\"))
				relative = ".\\" + relative;
			// Appending "\\." makes basePath a directory, so relative resolves inside it.
			Uri source = new Uri(new Uri(basePath + "\\."), relative);
			return source.LocalPath;
		}
	}
}
